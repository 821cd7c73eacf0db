using System;

namespace KodiSimplSharp.Client
{
    /// <summary>Kodi's Input.* notifications.</summary>
    public class InputMethods
    {
        /// <summary>Notification Input.OnInputFinished (sender); Kodi sends no data.</summary>
        public event Action<string> OnInputFinished;

        internal InputMethods()
        {
        }

        internal void RaiseOnInputFinished(string sender)
        {
            var handler = OnInputFinished;
            if (handler != null) handler(sender);
        }
    }
}
