/*
 * Wraps Kodi's XBMC.GetInfoLabels call through the shared KodiRpc. GetInfoLabel sends a one-label
 * array through GetInfoLabelsDict, which posts {"labels": [...]} and returns Kodi's label-to-value
 * map.
 */
using System.Collections.Generic;

namespace KodiSimplSharp.Client
{
    /// <summary>Kodi's XBMC.* methods.</summary>
    public class XBMCMethods
    {
        private readonly KodiRpc rpc;

        internal XBMCMethods(KodiRpc rpc)
        {
            this.rpc = rpc;
        }

        /// <summary>The value of one info label, e.g. "Container.NumItems".</summary>
        public string GetInfoLabel(string label)
        {
            Dictionary<string, string> values = GetInfoLabelsDict(new[] { label });
            string value;
            // Gives null when the call returns no map or the map lacks the label, so a caller sees
            // both cases the same way.
            return values != null && values.TryGetValue(label, out value) ? value : null;
        }

        /// <summary>XBMC.GetInfoLabels: label name to value.</summary>
        public Dictionary<string, string> GetInfoLabelsDict(string[] labels)
        {
            return rpc.Call<Dictionary<string, string>>("XBMC.GetInfoLabels", new { labels = labels });
        }
    }
}
