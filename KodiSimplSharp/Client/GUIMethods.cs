/*
 * Wraps GUI.ActivateWindow over the shared KodiRpc; a null parameters array is left out, so only
 * the window is sent.
 */
namespace KodiSimplSharp.Client
{
    /// <summary>Kodi's GUI.* methods.</summary>
    public class GUIMethods
    {
        private readonly KodiRpc rpc;

        internal GUIMethods(KodiRpc rpc)
        {
            this.rpc = rpc;
        }

        public string ActivateWindow(global::KodiSimplSharp.GUI.Window window, string[] parameters = null)
        {
            return rpc.Call<string>("GUI.ActivateWindow", new { window = window, parameters = parameters });
        }
    }
}
