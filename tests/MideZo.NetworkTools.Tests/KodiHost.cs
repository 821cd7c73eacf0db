/*
 * Holds the Kodi test host's address, ports and credentials, read once from environment variables
 * with defaults. Http builds an HttpClientWrapper for that host.
 */
using System;

namespace MideZo.NetworkTools.Tests
{
    /// <summary>Where the Kodi test host (tests/kodi-host/start.sh) listens; environment variables override the defaults.</summary>
    public static class KodiHost
    {
        public static readonly string Host = Get("KODI_HOST", "127.0.0.1");
        /// <summary>
        /// uint.Parse throws while the class initialises if a port variable is not a number.
        /// </summary>
        public static readonly uint HttpPort = uint.Parse(Get("KODI_HTTP_PORT", "8080"));
        public static readonly uint TcpPort = uint.Parse(Get("KODI_TCP_PORT", "9090"));
        public static readonly uint EsPort = uint.Parse(Get("KODI_ES_PORT", "9777"));
        public static readonly string User = Get("KODI_USER", "kodi");
        public static readonly string Pass = Get("KODI_PASS", "kodi");

        /// <summary>
        /// A null password uses Pass; any other value, such as "wrong", replaces it.
        /// </summary>
        public static HttpClientWrapper Http(string password = null)
        {
            return new HttpClientWrapper(Host, HttpPort, User, password ?? Pass);
        }

        /// <summary>
        /// An empty variable falls back to the default, as a missing one does.
        /// </summary>
        private static string Get(string name, string fallback)
        {
            string value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? fallback : value;
        }
    }
}
