/*
 * Represents a recorder disk opened through the playback kernel: CreatFromPath opens it and keeps
 * the handle with the days that hold recordings, and the static helpers take that handle to read
 * the device name, one day's channels and recordings, or copy that day's black-box files. Kernel
 * answers are JSON whose data sits under RESPONSE.
 */
using Newtonsoft.Json.Linq;
using Sylevex.AvkernelCsharp;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace LocalPlayerV2.Models
{
    /// <summary>
    /// 录像机硬盘播放源（通过播放内核读取）
    /// </summary>
    public class DiskPlaySource : PlaySource
    {
        /// <summary>
        /// 打开硬盘的句柄
        /// </summary>
        public IntPtr HPlay { get; set; }

        /// <summary>
        /// 有录像的日期
        /// </summary>
        public IEnumerable<DeviceDateInfo> DateInfos { get; set; }

        /// <summary>
        /// 打开硬盘，不是录像机硬盘时返回 null
        /// </summary>
        public static DiskPlaySource CreatFromPath(string path)
        {
            var ret = AvkernelInterport.OpenN9MDisk2(path, 1, 7);
            if (!ret.Item1)
            {
                // Callers must check for null before using the result.
                return null;
            }
            // Each DAYS entry must be an eight-digit yyyyMMdd string and becomes midnight of that
            // day; another format makes ParseExact throw. Every date keeps the disk path as
            // DatePath.
            var days = JObject.Parse(ret.Item3)["RESPONSE"]["DAYS"].Select(p => DateTime.ParseExact((string)p, "yyyyMMdd", CultureInfo.InvariantCulture));
            return new DiskPlaySource
            {
                SourcePath = path,
                HPlay = ret.Item2,
                DateInfos = days.Select(p => new DeviceDateInfo { Date = p, DatePath = path }).ToList()
            };
        }

        /// <summary>
        /// 设备名称
        /// </summary>
        public static string GetDeviceInfo(IntPtr hPlay)
        {
            var ret = AvkernelInterport.GetDeviceInfo(hPlay);
            return ret.Item1 ? (string)JObject.Parse(ret.Item2)["RESPONSE"]["DEVICENAME"] : null;
        }

        /// <summary>
        /// 某天的通道与录像
        /// </summary>
        public static IEnumerable<ChannelInfo> GetChannelInfos(IntPtr hPlay, DateTime date, string path)
        {
            var response = SearchDay(hPlay, date, path);
            if (response == null)
            {
                return null;
            }
            // The arrays in the answer are parallel: entry i of FILENAME, CHANNEL, STARTTIME and
            // ENDTIME describe one file. Kernel channels count from 0 and are shifted to start at
            // 1.
            var videoInfos = response["FILENAME"].Select((p, i) => new VideoInfo
            {
                Path = (string)p,
                Channel = (int)response["CHANNEL"][i] + 1,
                StartTime = DateTime.ParseExact((string)response["STARTTIME"][i], "yyyyMMddHHmmss", CultureInfo.InvariantCulture),
                EndTime = DateTime.ParseExact((string)response["ENDTIME"][i], "yyyyMMddHHmmss", CultureInfo.InvariantCulture)
            });
            // Null means the day search failed; otherwise there is one entry per channel in
            // ascending order.
            return videoInfos.GroupBy(p => p.Channel).OrderBy(p => p.Key).Select(p => new ChannelInfo { Channel = p.Key, VideoInfos = p.ToList() }).ToList();
        }

        /// <summary>
        /// 把某天的黑匣子文件导出到临时目录
        /// </summary>
        public static IEnumerable<BlackBoxFileInfo> GetBlackBoxFileInfos(IntPtr hPlay, DateTime date, string path, string tempPath)
        {
            var response = SearchDay(hPlay, date, path);
            var result = new List<BlackBoxFileInfo>();
            // A failed search or a missing BLACKBOX list gives an empty list, not null.
            if (response?["BLACKBOX"] == null)
            {
                return result;
            }
            Directory.CreateDirectory(tempPath);
            int index = 0;
            foreach (var file in response["BLACKBOX"].Select(p => (string)p))
            {
                // The running prefix keeps copies apart when two files share a name, as 0_x.log
                // and 1_x.log; an existing target is overwritten.
                var target = Path.Combine(tempPath, $"{index++}_{Path.GetFileName(file)}");
                File.Copy(file, target, true);
                result.Add(new BlackBoxFileInfo { Path = target });
            }
            return result;
        }

        private static JToken SearchDay(IntPtr hPlay, DateTime date, string path)
        {
            // The day is sent as yyyyMMddHHmmss; a null answer gives null, otherwise its RESPONSE
            // object.
            var ret = AvkernelInterport.SearchDiskDay(hPlay, date.ToString("yyyyMMddHHmmss"), path, true);
            return ret.Item3 == null ? null : JObject.Parse(ret.Item3)["RESPONSE"];
        }
    }
}
