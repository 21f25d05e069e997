/*
 * Deserialized from the engine's file-info reply. The arrays hold one entry per file, and
 * FileCount gives how many.
 */
using Newtonsoft.Json;

namespace Sylevex.Plugin.VideoClipPlugin
{
    public class VideoFileInfos
    {
        /// <summary>
        /// AT and CN are mapped as they stand; nothing in these files reads them.
        /// </summary>
        [JsonProperty("AT")]
        public int[] AT { get; set; }

        [JsonProperty("CHANNEL")]
        public int[] Channels { get; set; }

        [JsonProperty("CN")]
        public string CN { get; set; }


        [JsonProperty("ENDTIME")]
        public string[] EndTimes { get; set; }

        [JsonProperty("STARTTIME")]
        public string[] StartTimes { get; set; }

        [JsonProperty("FILENAME")]
        public string[] FileNames { get; set; }

        /// <summary>
        /// PathResolver returns null when this is 0, before it indexes the arrays.
        /// </summary>
        [JsonProperty("FILECOUNT")]
        public int FileCount { get; set; }
    }
}
