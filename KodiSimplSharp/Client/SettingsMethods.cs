/*
 * Reads Kodi settings through the shared KodiRpc; an unknown setting id comes back as a thrown
 * KodiRpcException, not as an empty value.
 */
using KodiSimplSharp.Methods;

namespace KodiSimplSharp.Client
{
    /// <summary>Kodi's Settings.* methods.</summary>
    public class SettingsMethods
    {
        private readonly KodiRpc rpc;

        internal SettingsMethods(KodiRpc rpc)
        {
            this.rpc = rpc;
        }

        /// <summary>Settings.GetSettingValue, e.g. "lookandfeel.skin".</summary>
        public GetSettingValueResponse GetSettingValue(string setting)
        {
            return rpc.Call<GetSettingValueResponse>("Settings.GetSettingValue", new { setting = setting });
        }
    }
}
