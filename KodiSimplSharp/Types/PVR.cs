// Kodi's PVR.* types: channel type, channel "properties", and the channel groups and channels
// Kodi answers with.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace KodiSimplSharp.PVR
{
    public static class Channel
    {
        [JsonConverter(typeof(KodiEnumConverter))]
        public enum ChannelType
        {
            TV,
            Radio
        }
    }
}

namespace KodiSimplSharp.PVR.Fields
{
    public class Channel : List<ChannelItem>
    {
    }

    [JsonConverter(typeof(KodiEnumConverter))]
    public enum ChannelItem
    {
        THUMBNAIL
    }
}

namespace KodiSimplSharp.PVR.Details
{
    public class ChannelGroup
    {
        public int channelgroupid;
        public string label;
    }

    public class Channel
    {
        public int channelid;
        public string label;
        public string thumbnail;
    }
}
