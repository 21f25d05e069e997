/*
 * Reads metadata for one video file through the native engine and maps the first entry of the
 * reply into a VideoInfo. The JSON comes back as Item3 of the tuple, under a ResponseMessage
 * envelope. Any failure returns null: a false flag, an empty reply, zero files, or an unparseable
 * time.
 */
using Newtonsoft.Json;
using Sylevex.AvkernelCsharp;
using Sylevex.Frame.Interface;
using Sylevex.Plugin.Contract;
using System;
using System.Globalization;

namespace Sylevex.Plugin.VideoClipPlugin
{
    public class PathResolver
    {
        public static VideoInfo GetVideoInfoFromFilePath(string file)
        {
            // Item1 is the success flag that the code tests, and Item3 carries the JSON text.
            var result = AvkernelInterport.GetFileInfo(new string[] { file });
            if (!result.Item1)
                return null;
            var response = JsonConvert.DeserializeObject<ResponseMessage<VideoFileInfos>>(result.Item3)?.Response;
            if (response == null)
                return null;
            if (response.FileCount == 0)
                return null;
            DateTime? startTime = null;
            // Times must be exactly 14 digits in year, month, day, hour, minute, second order; any
            // other form makes the method return null.
            if (DateTime.TryParseExact(response.StartTimes[0], "yyyyMMddHHmmss", null, DateTimeStyles.None, out DateTime parsedStartTime))
                startTime = parsedStartTime;
            else
                return null;

            DateTime? endTime = null;
            if (DateTime.TryParseExact(response.EndTimes[0], "yyyyMMddHHmmss", null, DateTimeStyles.None, out DateTime parsedEndTime))
                endTime = parsedEndTime;
            else
                return null;

            // Only index 0 of each array is used, matching the single file passed in.
            var channel = response.Channels[0];
            return new VideoInfo() {  VideoPath = file,Channel= channel,StartTime= startTime.Value , EndTime= endTime.Value };
        }
    }
}
