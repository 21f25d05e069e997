/*
 * Holds one progress snapshot, filled from the upper-case JSON keys named in the attributes.
 * ClipTask.GetPercentProgress reads CurrentFile as a 1-based index, along with the copied and
 * total byte counts.
 */
using Newtonsoft.Json;

namespace Sylevex.Plugin.VideoClipPlugin
{
    public class ClipProgress
    {
        [JsonProperty("CURCOPYSIZE")]
        public long CurrentCopySize { get; set; }

        [JsonProperty("CURFILE")]
        public int CurrentFile { get; set; }

        [JsonProperty("CURFILESIZE")]
        public long CurrentFileSize { get; set; }

        [JsonProperty("STATE")]
        public int State { get; set; }

        [JsonProperty("TOTALFILE")]
        public int TotalFile { get; set; }
    }
}
