
/*
 * Turns simple control calls into remote-control input for a Kodi client. Connect gets an
 * ActionExecutor from the AppHost singleton for an address and port and stores it in _kodi, which
 * every other command then uses, so Connect must run before any command. Directional and volume
 * commands come as separate press and release calls that send only a down or an up event for a
 * named button. Digit, guide and keyboard buttons send a full down-then-up pair in one call.
 * Built-in functions and action IDs go through SendAction instead.
 */
namespace KodiMediaPlayerNS
{
	public class KodiKeypressClient
    {
        /// <summary>
        /// Client set by Connect and shared by every command; null until Connect first runs.
        /// </summary>
        private ActionExecutor _kodi;
        
		/// <summary>
		/// 1 if connected, 0 if disconnected
		/// </summary>
        public int Connected
        {
            // Checks for a missing client first, so reading this before Connect gives 0 instead of
            // touching a null client.
            get
            {
                if (null == _kodi)
                    return 0;

                if (!_kodi.IsConnected())
                {
                    return 0;
                }

                return 1;
            }
        }

        public void Connect(string IPAddress, ushort Port)
        {
            // Replaces any client held from an earlier call with the one AppHost returns for this
            // address and port, then opens its connection with default settings.
            _kodi = AppHost.Instance().GetClient(IPAddress, Port);
            _kodi.ConnectDefault();
        }

        public void Disconnect()
        {
            _kodi.Disconnect ();
        }

        public void Up_Press()
        {
            // Sends only the down event; Up_Release must follow to send the matching up event for
            // the same button and device map.
            _kodi.SendNamedButtonDefault("up", "R1", ButtonFlagsType.BTN_DOWN);
        }

        public void Up_Release()
        {
            _kodi.SendNamedButtonDefault("up", "R1", ButtonFlagsType.BTN_UP);
        }

        public void Down_Press()
        {
            _kodi.SendNamedButtonDefault("down", "R1", ButtonFlagsType.BTN_DOWN);
        }

        public void Down_Release()
        {
            _kodi.SendNamedButtonDefault("down", "R1", ButtonFlagsType.BTN_UP);
        }

        public void Left_Press()
        {
            _kodi.SendNamedButtonDefault("left", "R1", ButtonFlagsType.BTN_DOWN);
        }

        public void Left_Release()
        {
            _kodi.SendNamedButtonDefault("left", "R1", ButtonFlagsType.BTN_UP);
        }

        public void Right_Press()
        {
            _kodi.SendNamedButtonDefault("right", "R1", ButtonFlagsType.BTN_DOWN);
        }

        public void Right_Release()
        {
            _kodi.SendNamedButtonDefault("right", "R1", ButtonFlagsType.BTN_UP);
        }

        public void VolumeUp_Press()
        {
            _kodi.SendNamedButtonDefault("volumeplus", "R1", ButtonFlagsType.BTN_DOWN);
        }

        public void VolumeUp_Release()
        {
            // Blocks the calling thread for 50 ms before the up event is sent.
            Crestron.SimplSharp.CrestronEnvironment.Sleep(50);
            _kodi.SendNamedButtonDefault("volumeplus", "R1", ButtonFlagsType.BTN_UP);
        }

        public void VolumeDown_Press()
        {
            _kodi.SendNamedButtonDefault("volumeminus", "R1", ButtonFlagsType.BTN_DOWN);
        }

        public void VolumeDown_Release()
        {
            Crestron.SimplSharp.CrestronEnvironment.Sleep(50);
            _kodi.SendNamedButtonDefault("volumeminus", "R1", ButtonFlagsType.BTN_UP);
        }

        public void Minimize()
        {
            // Minimize runs as a Kodi built-in command, not as a named button.
            _kodi.SendAction(ActionType.ACTION_EXECBUILTIN, "Minimize");
        }

        public void Button_Zero()
        {
            // Each digit and the guide button send a complete press through SendButtonPress with
            // the R1 device map.
            SendButtonPress("zero");
        }

        public void Button_One()
        {
            SendButtonPress("one");
        }

        public void Button_Two()
        {
            SendButtonPress("two");
        }
        public void Button_Three()
        {
            SendButtonPress("three");
        }

        public void Button_Four()
        {
            SendButtonPress("four");
        }

        public void Button_Five()
        {
            SendButtonPress("five");
        }

        public void Button_Six()
        {
            SendButtonPress("six");
        }

        public void Button_Seven()
        {
            SendButtonPress("seven");
        }

        public void Button_Eight()
        {
            SendButtonPress("eight");
        }

        public void Button_Nine()
        {
            SendButtonPress("nine");
        }

        public void Button_Guide()
        {
            SendButtonPress("guide");
        }

        public void CloseFavourites()
        {
            _kodi.SendAction(ActionType.ACTION_EXECBUILTIN, "Dialog.Close(favourites)");
        }

        public void CloseAllDialogs()
        {
            _kodi.SendAction(ActionType.ACTION_EXECBUILTIN, "Dialog.Close(all)");
        }

        private void SendButtonPress(string buttonName)
        {
            // Defaults the device map to R1; SendButton passes KB instead.
            SendButtonPress(buttonName, "R1");
        }

        private void SendButtonPress(string buttonName, string deviceMap)
        {
            // Both events carry BTN_NO_REPEAT, and the 50 ms sleep between them blocks the caller,
            // so each call takes at least 50 ms.
            _kodi.SendNamedButtonDefault(buttonName, deviceMap, ButtonFlagsType.BTN_DOWN | ButtonFlagsType.BTN_NO_REPEAT);
            Crestron.SimplSharp.CrestronEnvironment.Sleep(50);
            _kodi.SendNamedButtonDefault(buttonName, deviceMap, ButtonFlagsType.BTN_UP | ButtonFlagsType.BTN_NO_REPEAT);
        }

        public void BuiltInFunction(string command)
        {
            // The command text goes through unchanged, for example Dialog.Close(all) as
            // CloseAllDialogs sends.
            _kodi.SendAction(ActionType.ACTION_EXECBUILTIN, command);
        }

		public void SendActionID(string actionID)
		{
			// The ID is sent as a string with ACTION_BUTTON, not ACTION_EXECBUILTIN.
			_kodi.SendAction(ActionType.ACTION_BUTTON, actionID);
		}

		public void SendButton(string buttonName)
		{
			SendButtonPress(buttonName, "KB");
		}
    }
}
