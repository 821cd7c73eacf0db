/*
 * Wraps Kodi's PVR channel calls over the shared KodiRpc; a typical path is GetChannelGroups for a
 * channel type, then GetChannels with one of the returned group ids.
 */
using KodiSimplSharp.Methods.PVR;

namespace KodiSimplSharp.Client
{
    /// <summary>Kodi's PVR.* methods.</summary>
    public class PVRMethods
    {
        private readonly KodiRpc rpc;

        internal PVRMethods(KodiRpc rpc)
        {
            this.rpc = rpc;
        }

        public GetChannelGroupsResponse GetChannelGroups(global::KodiSimplSharp.PVR.Channel.ChannelType channeltype)
        {
            return rpc.Call<GetChannelGroupsResponse>("PVR.GetChannelGroups", new { channeltype = channeltype });
        }

        /// <summary>
        /// The two GetChannels overloads differ only in the JSON type of channelgroupid: here a
        /// number, a group id taken from GetChannelGroups.
        /// </summary>
        public GetChannelsResponse GetChannels(int channelgroupid, global::KodiSimplSharp.PVR.Fields.Channel properties)
        {
            return rpc.Call<GetChannelsResponse>("PVR.GetChannels", new { channelgroupid = channelgroupid, properties = properties });
        }

        /// <summary>PVR.GetChannels of "alltv" or "allradio".</summary>
        public GetChannelsResponse GetChannels(string channelgroupid, global::KodiSimplSharp.PVR.Fields.Channel properties)
        {
            // Here channelgroupid is sent as a JSON string rather than a number.
            return rpc.Call<GetChannelsResponse>("PVR.GetChannels", new { channelgroupid = channelgroupid, properties = properties });
        }
    }
}
