/*
 * Runs the control system's PING console command once against a host and reports true when its
 * output contains "Reply".
 */
using System;
using System.Linq;
using Crestron.SimplSharp;

namespace MideZo.NetworkTools
{
    public class PingClient
    {
        public static bool Ping(string IPAddress)
        {
            if (string.IsNullOrEmpty(IPAddress))
                return false;

            // Rejects any character besides letters, digits, '.', '-' and ':' before the host goes
            // into the command.
            foreach (char c in IPAddress)
            {
                if (!char.IsLetterOrDigit(c) && c != '.' && c != '-' && c != ':')
                    return false;
            }

            string response = string.Empty;
            string cmd = @"PING -n1 " + IPAddress;

            CrestronConsole.SendControlSystemCommand(cmd, ref response);

            if (response.Contains("Reply"))
            {
                return true;
            }

            return false;
        }
    }
}
