/*
 * Sends Kodi's Playlist requests and re-raises its playlist notifications as events. The events
 * are not fed by the requests here: KodiClient parses its notification stream and calls the Raise
 * methods from its receive handler, inside the lock on its splitter. Handlers therefore run on
 * that thread, one at a time, and an exception they throw is caught and printed by KodiClient.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using KodiSimplSharp.Methods.Playlist;

namespace KodiSimplSharp.Client
{
    /// <summary>Kodi's Playlist.* methods and notifications.</summary>
    public class PlaylistMethods
    {
        private readonly KodiRpc rpc;

        /// <summary>Notification Playlist.OnClear (sender, data).</summary>
        public event Action<string, OnCleardataType> OnClear;

        /// <summary>Notification Playlist.OnAdd (sender, data).</summary>
        public event Action<string, OnAdddataType> OnAdd;

        /// <summary>Notification Playlist.OnRemove (sender, data).</summary>
        public event Action<string, OnRemoveFromPlaylistDataType> OnRemove;

        internal PlaylistMethods(KodiRpc rpc)
        {
            this.rpc = rpc;
        }

        public string Add(int playlistid, global::KodiSimplSharp.Playlist.Item item)
        {
            return rpc.Call<string>("Playlist.Add", new { playlistid = playlistid, item = item });
        }

        public string Add(int playlistid, IEnumerable<global::KodiSimplSharp.Playlist.Item> items)
        {
            // The sequence is turned into an array so that all items go as one JSON array in a
            // single Playlist.Add, instead of one request per item.
            return rpc.Call<string>("Playlist.Add", new { playlistid = playlistid, item = items.ToArray() });
        }

        /// <summary>Playlist.Clear; returns Kodi's "OK".</summary>
        public string Clear(int playlistid)
        {
            return rpc.Call<string>("Playlist.Clear", new { playlistid = playlistid });
        }

        public GetItemsResponse GetItems(int playlistid)
        {
            return rpc.Call<GetItemsResponse>("Playlist.GetItems", new { playlistid = playlistid });
        }

        internal void RaiseOnClear(string sender, OnCleardataType data)
        {
            // Copying the delegate to a local first means an unsubscribe between the null check
            // and the call cannot turn it null.
            var handler = OnClear;
            if (handler != null) handler(sender, data);
        }

        internal void RaiseOnAdd(string sender, OnAdddataType data)
        {
            var handler = OnAdd;
            if (handler != null) handler(sender, data);
        }

        internal void RaiseOnRemove(string sender, OnRemoveFromPlaylistDataType data)
        {
            var handler = OnRemove;
            if (handler != null) handler(sender, data);
        }
    }
}
