/*
 * A generic envelope for the engine's JSON replies; PathResolver unwraps RESPONSE as
 * VideoFileInfos.
 */
using Newtonsoft.Json;

namespace Sylevex.Plugin.VideoClipPlugin
{
    public class ResponseMessage<T>
    {
        [JsonProperty("KEY")]
        public string Key { get; set; }

        [JsonProperty("RESPONSE")]
        public T Response { get; set; }
    }
}
