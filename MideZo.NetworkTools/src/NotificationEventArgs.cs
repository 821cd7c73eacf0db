/*
 * Wraps a text payload for events; TcpClientWrapper fills Data with each decoded chunk it
 * receives.
 */
using System;

namespace MideZo.NetworkTools
{
    public class NotificationEventArgs : EventArgs
    {
        /// <summary>Data received from the remote host</summary>
        public string Data { get; set; }

        public NotificationEventArgs() {}

        public NotificationEventArgs(string Data)
        {
            this.Data = Data;
        }
    }
}
