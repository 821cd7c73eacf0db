namespace KodiSimplSharp.Client
{
    /// <summary>Kodi's Player.* methods.</summary>
    public class PlayerMethods
    {
        private readonly KodiRpc rpc;

        internal PlayerMethods(KodiRpc rpc)
        {
            this.rpc = rpc;
        }

        /// <summary>Player.GetActivePlayers: playerid 0 = audio, 1 = video, 2 = picture.</summary>
        public global::KodiSimplSharp.Player.ActivePlayer[] GetActivePlayers()
        {
            return rpc.Call<global::KodiSimplSharp.Player.ActivePlayer[]>("Player.GetActivePlayers", null);
        }

        /// <summary>Player.Open. item is a playlist position, a playlist item (a TvShowItem goes as its library folder), a party mode, or an object such as { channelid }; the data types carry their JSON shape.</summary>
        public string Open(object item)
        {
            return Open(item, null);
        }

        public string Open(object item, global::KodiSimplSharp.Methods.Player.OptionsType options)
        {
            return rpc.Call<string>("Player.Open", new { item = item, options = options });
        }
    }
}
