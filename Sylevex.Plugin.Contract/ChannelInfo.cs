/*
 * Groups one channel's recorded VideoInfo segments with a display name and a check flag.
 */
using System.Collections.Generic;

namespace Sylevex.Plugin.Contract
{
    public class ChannelInfo
    {
        public int Channel { get; set; }

        public bool IsCheck { get; set; }

        public string DisplayName { get; set; }

        public IEnumerable<VideoInfo> VideoInfos { get; set; }
    }
}
