using KodiSimplSharp.Client;

namespace KodiSimplSharp.Methods
{
    /// <summary>Kodi's Addons.* methods (the client's Addons sub-object).</summary>
    public class Addons
    {
        private readonly KodiRpc rpc;

        internal Addons(KodiRpc rpc)
        {
            this.rpc = rpc;
        }

        public string ExecuteAddon(string addonid)
        {
            return rpc.Call<string>("Addons.ExecuteAddon", new { addonid = addonid });
        }

        /// <summary>Addons.ExecuteAddon with parameters such as "action=browse_main"; wait makes Kodi answer only when the add-on has finished.</summary>
        public string ExecuteAddon(string addonid, string[] parameters, bool wait)
        {
            return rpc.Call<string>("Addons.ExecuteAddon", new { addonid = addonid, @params = parameters, wait = wait });
        }

        public GetAddonDetailsResponse GetAddonDetails(string addonid, string[] properties)
        {
            return rpc.Call<GetAddonDetailsResponse>("Addons.GetAddonDetails", new { addonid = addonid, properties = properties });
        }
    }
}
