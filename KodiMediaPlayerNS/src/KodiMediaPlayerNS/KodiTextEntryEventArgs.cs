/*
 * Carries the state of a text-entry prompt to event handlers: State holds the bool as 1 or 0,
 * along with an optional title and captions for the action and cancel buttons.
 */
using System;

namespace KodiMediaPlayerNS
{
    public class KodiTextEntryEventArgs : EventArgs
    {
        int m_State;
        string m_Title_Text;
        string m_Action_Button_Text;
        string m_Cancel_Button_Text;

        public KodiTextEntryEventArgs(bool state)
        {
            // This overload leaves the title and both button texts null.
            State = state ? 1 : 0;
        }

        public KodiTextEntryEventArgs(bool state, string title_text, string action_button_text, string cancel_button_text)
        {
            // True becomes 1 and false 0; the three texts are stored as passed, null included.
            State = state ? 1 : 0;
            Title_Text = title_text;
            Action_Button_Text = action_button_text;
            Cancel_Button_Text = cancel_button_text;
        }

        public int State { get { return m_State; } set { m_State = value; } }
        public string Title_Text { get { return m_Title_Text; } set { m_Title_Text = value; } }
        public string Action_Button_Text { get { return m_Action_Button_Text; } set { m_Action_Button_Text = value; } }
        public string Cancel_Button_Text { get { return m_Cancel_Button_Text; } set { m_Cancel_Button_Text = value; } }
    }

}
