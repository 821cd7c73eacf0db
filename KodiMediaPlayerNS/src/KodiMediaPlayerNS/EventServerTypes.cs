/*
 * Codes for the action and button packets of Kodi's event server. ButtonFlagsType is a bit set
 * that is combined with OR; for example, BTN_DOWN | BTN_NO_REPEAT is 0x22.
 */
using Crestron.SimplSharp;
using Crestron.CRPC.MediaPlayer;
using System;

namespace KodiMediaPlayerNS
{
    public enum ActionType
    {
        ACTION_EXECBUILTIN = 1,
        ACTION_BUTTON = 2
    }

    [Flags]
    public enum ButtonFlagsType
    {
        BTN_USE_NAME = 0x01,
        BTN_DOWN = 0x02,
        BTN_UP = 0x04,
        BTN_USE_AMOUNT = 0x08,
        BTN_QUEUE = 0x10,
        BTN_NO_REPEAT = 0x20,
        BTN_VKEY = 0x40,
        BTN_AXIS = 0x80
    };
}
