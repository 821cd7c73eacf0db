// Stand-in for the Crestron SDK (namespace Crestron.SimplSharp): only the members this project calls,
// built on .NET so the code runs on an ordinary machine.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;

namespace Crestron.SimplSharp
{
    public static class CrestronConsole
    {
        /// <summary>Writes one line; the text is formatted only when args are given.</summary>
        public static void PrintLine(string message, params object[] args)
        {
            Console.WriteLine(args != null && args.Length > 0 ? string.Format(message, args) : message);
        }

        /// <summary>Only "PING -n1 host" is known: answered from a real ping in the console's words.</summary>
        public static bool SendControlSystemCommand(string command, ref string response)
        {
            // Any command other than PING gets an empty response and false here, whereas
            // Crestron's console runs any control-system command. The host is taken as the last
            // word, so an option such as -n1 before it is skipped, and one echo is sent with a
            // 1000 ms wait.
            string[] words = command.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length < 2 || !words[0].Equals("PING", StringComparison.OrdinalIgnoreCase))
            {
                response = string.Empty;
                return false;
            }
            string host = words[words.Length - 1];
            try
            {
                using (var ping = new Ping())
                {
                    PingReply reply = ping.Send(host, 1000);
                    response = reply.Status == IPStatus.Success
                        ? string.Format("Reply from {0}: time={1}ms", reply.Address, reply.RoundtripTime)
                        : "Request timed out.";
                }
            }
            catch (PingException)
            {
                response = "Ping request could not find host " + host + ".";
            }
            return true;
        }
    }

    public static class ErrorLog
    {
        public static void Error(string message, params object[] args) { Write("Error", message, args); }
        public static void Warn(string message, params object[] args) { Write("Warning", message, args); }
        public static void Notice(string message, params object[] args) { Write("Notice", message, args); }

        /// <summary>
        /// Messages go to standard error with a level prefix here, where Crestron's ErrorLog writes
        /// them to the processor's error log.
        /// </summary>
        private static void Write(string level, string message, object[] args)
        {
            Console.Error.WriteLine("[" + level + "] " + (args != null && args.Length > 0 ? string.Format(message, args) : message));
        }
    }

    public static class CrestronEnvironment
    {
        public static void Sleep(int timeInMs) { Thread.Sleep(timeInMs); }
        public static string NewLine { get { return Environment.NewLine; } }
    }

    public delegate void CTimerCallbackFunction(object userSpecific);

    /// <summary>Timer on System.Threading.Timer; a live timer keeps itself referenced until it fires or is stopped.</summary>
    public class CTimer
    {
        private static readonly HashSet<CTimer> live = new HashSet<CTimer>();
        private readonly CTimerCallbackFunction callback;
        private readonly object userSpecific;
        private readonly long repeatPeriod;
        private readonly System.Threading.Timer timer;

        public CTimer(CTimerCallbackFunction callbackFunction, long dueTime)
            : this(callbackFunction, null, dueTime, Timeout.Infinite) { }

        public CTimer(CTimerCallbackFunction callbackFunction, object userSpecific, long dueTime, long repeatPeriod)
        {
            callback = callbackFunction;
            this.userSpecific = userSpecific;
            this.repeatPeriod = repeatPeriod;
            timer = new System.Threading.Timer(Fire, null, Timeout.Infinite, Timeout.Infinite);
            Reset(dueTime);
        }

        private void Fire(object state)
        {
            if (repeatPeriod == Timeout.Infinite)
                lock (live) live.Remove(this);
            callback(userSpecific);
        }

        public void Stop()
        {
            timer.Change(Timeout.Infinite, Timeout.Infinite);
            lock (live) live.Remove(this);
        }

        /// <summary>Re-arms the timer (also a one-shot that has already fired).</summary>
        public void Reset(long dueTime)
        {
            lock (live) live.Add(this);
            timer.Change(dueTime, repeatPeriod);
        }
    }

    public class CMutex
    {
        private readonly object sync = new object();
        public bool WaitForMutex() { Monitor.Enter(sync); return true; }
        public void ReleaseMutex() { Monitor.Exit(sync); }
    }

    /// <summary>Re-entrant lock (Monitor).</summary>
    public class CCriticalSection
    {
        private readonly object sync = new object();
        public void Enter() { Monitor.Enter(sync); }
        public void Leave() { Monitor.Exit(sync); }
    }

    public class IPAddress : System.Net.IPAddress
    {
        public static new readonly IPAddress None = new IPAddress(System.Net.IPAddress.None.GetAddressBytes());

        public IPAddress(byte[] address) : base(address) { }

        public static new IPAddress Parse(string ipString)
        {
            return new IPAddress(System.Net.IPAddress.Parse(ipString).GetAddressBytes());
        }
    }

    public class IPEndPoint : System.Net.IPEndPoint
    {
        public IPEndPoint(IPAddress address, int port) : base(address, port) { }
    }

    public class SimplSharpString
    {
        private readonly string value;
        public SimplSharpString(string value) { this.value = value; }
        public override string ToString() { return value; }
    }

    /// <summary>Adapter types; GetAdapterdIdForSpecifiedAdapterType gives the id of an adapter of a type.</summary>
    public enum EthernetAdapterType
    {
        EthernetUnknownAdapter = 0,
        EthernetLANAdapter = 1,
        EthernetCSAdapter = 2
    }

    public static class CrestronEthernetHelper
    {
        public enum ETHERNET_PARAMETER_TO_GET
        {
            GET_CURRENT_IP_ADDRESS
        }

        /// <summary>Adapter ids here: this machine's up, non-loopback interfaces in order, the LAN adapter first.</summary>
        public static short GetAdapterdIdForSpecifiedAdapterType(EthernetAdapterType adapterType)
        {
            return (short)(adapterType - EthernetAdapterType.EthernetLANAdapter);
        }

        /// <summary>The first IPv4 address of adapter #adapterId of this machine; "" if there is none.</summary>
        public static string GetEthernetParameter(ETHERNET_PARAMETER_TO_GET parameter, short adapterId)
        {
            NetworkInterface[] adapters = NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .ToArray();
            if (adapterId < 0 || adapterId >= adapters.Length)
                return string.Empty;
            var address = adapters[adapterId].GetIPProperties().UnicastAddresses
                .FirstOrDefault(a => a.Address.AddressFamily == AddressFamily.InterNetwork);
            return address == null ? string.Empty : address.Address.ToString();
        }
    }
}
