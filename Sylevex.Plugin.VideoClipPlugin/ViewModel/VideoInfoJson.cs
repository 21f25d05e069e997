/*
 * Maps JSON that has a PARAM array whose entries each carry a CHANNEL number and a FILENAME
 * string.
 */
using Newtonsoft.Json;

namespace Sylevex.Plugin.VideoClipPlugin.ViewModel
{
    public class VideoInfoJson
    {
        [JsonProperty("PARAM")] public ChannelInfoJson[] ChannelInfos { get; set; }
    }

    public class ChannelInfoJson
    {
        [JsonProperty("CHANNEL")] public int Channel { get; set; }
        [JsonProperty("FILENAME")] public string FileName { get; set; }
    }
}
