/*
 * Scans a device folder on disk and builds a play source from it. CreatFromPath takes each
 * date-named subfolder and collects the recording files found in its record folder, falling back
 * to record-sub. It also collects the log files under its log folder. Recording files are accepted
 * only when their name parses in one of two dash-separated layouts, GetStandarFormat or
 * GetYunweibaoFormat, with a channel in range. They are then grouped by channel. Listing log files
 * can also copy a file inside the log folder, so building a source may write to disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace LocalPlayerV2.Models
{
    /// <summary>
    /// 读取packet层的目录播放源
    /// </summary>
    public class DeviceDirectoryPlaySource : PlaySource
    {
        /// <summary>
        /// Inclusive channel range checked by both name parsers. For example, hex "20" gives 32 and
        /// is kept, while "21" gives 33 and the file is dropped.
        /// </summary>
        private static int CHANNEL_MAX = 32;
        private static int CHANNEL_MIN = 1;

        /// <summary>
        /// 一套设备下的所有日期文件信息
        /// </summary>
        public IEnumerable<DeviceDateInfo> DateInfos { get; set; }

        /// <summary>
        /// Returns null only when the path is not an existing directory. Otherwise it returns a
        /// source, whose DateInfos may be empty.
        /// </summary>
        public static DeviceDirectoryPlaySource CreatFromPath(String path)
        {
            if (!Directory.Exists(path))
            {
                return null;
            }
            var dateDirs = Directory.GetDirectories(path); //日期文件夹
            var result = new DeviceDirectoryPlaySource();
            result.SourcePath = path;
            var dateList = new List<DeviceDateInfo>();
            foreach (var item in dateDirs)
            {
                DateTime date;
                // Only immediate subfolders whose name exactly matches yyyy-MM-dd are used. A name
                // with a one-digit month fails the exact parse and the folder is skipped.
                if (!DateTime.TryParseExact(Path.GetFileName(item), "yyyy-MM-dd", null, System.Globalization.DateTimeStyles.None, out date))
                {
                    continue;
                }
                var channelInfos = GetChannelInfos(Path.Combine(item, "record"));

                // record-sub is read only when record yields nothing, so channels from the two
                // folders are never merged. ChannelInfos can still end up null.
                if (channelInfos == null || channelInfos.Count() == 0)
                {
                    channelInfos = GetChannelInfos(Path.Combine(item, "record-sub"));
                }

                // This may be null when there is no log folder. The call can also copy a file into
                // the log folder before listing it.
                var blackBoxs = GetBlackBoxFileInfos(Path.Combine(item, "log"));
                var dateInfo = new DeviceDateInfo()
                {
                    ChannelInfos = channelInfos,
                    Date = date,
                    DatePath = item,
                    BlackBoxFileInfos = blackBoxs
                };
                dateList.Add(dateInfo);
            }
            result.DateInfos = dateList;
            return result;
        }

        /// <summary>
        /// 获取通道信息
        /// </summary>
        /// <param name="recordPath"></param>
        /// <returns></returns>
        public static IEnumerable<ChannelInfo> GetChannelInfos(string recordPath)
        {
            // Reads only files directly in the folder. The result is null, not empty, when the
            // folder is missing or when no file name parses, so callers must check for null.
            if (!Directory.Exists(recordPath))
            {
                return null;
            }
            var allFilePaths = Directory.GetFiles(recordPath);
            if (allFilePaths == null)
            {
                return null;
            }

            var allVideoInfos = new List<VideoInfo>();
            foreach (var item in allFilePaths)
            {
                var videoInfo = GetVideoInfo(item);
                if (videoInfo != null)
                {
                    allVideoInfos.Add(videoInfo);
                }
            }
            if (allVideoInfos.Count == 0)
            {
                return null;
            }
            // Groups are sorted by ascending channel number. Within a channel, files keep the
            // order GetFiles returned them in.
            var channels = allVideoInfos.GroupBy(p => p.Channel).OrderBy(p => p.Key).Select(p => new ChannelInfo()
            {
                Channel = p.Key,
                VideoInfos = p.ToList()
            }).ToList();

            return channels;
        }

        /// <summary>
        /// The layout is chosen by how many dash-separated parts the name has once the extension is
        /// removed. Five parts uses the standard layout and four uses the other one. Any other
        /// count, or an unparsed name, is ignored, and the extension itself is never checked.
        /// </summary>
        private static VideoInfo GetVideoInfo(string filePath)
        {
            //普通标准格式
            var fileNameNoExtend = Path.GetFileNameWithoutExtension(filePath);
            var strs = fileNameNoExtend.Split('-');

            if (strs.Length == 5)
            {
                return GetStandarFormat(filePath, strs);
            }
            //运维宝格式 D01-20190711-062207-062457
            else if (strs.Length == 4)
            {
                return GetYunweibaoFormat(filePath, strs);
            }
            return null;
        }

        /// <summary>
        /// A six-character date part gets "20" put in front, so a yyMMdd date becomes yyyyMMdd
        /// before parsing.
        /// </summary>
        private static VideoInfo GetYunweibaoFormat(string filePath, string[] strs)
        {
            //运维宝格式 D01-20190711-062207-062457
            if (6 == strs[1].Length)
            {
                //运维宝，190321，需要特殊处理
                strs[1] = "20" + strs[1];
            }
            // Start and end both reuse the same date part with their own time part, so both fall
            // on one calendar day.
            DateTime startTime;
            if (!DateTime.TryParseExact(strs[1] + strs[2], "yyyyMMddHHmmss", null, System.Globalization.DateTimeStyles.None, out startTime))
            {
                return null;
            }
            DateTime endTime;
            if (!DateTime.TryParseExact(strs[1] + strs[3], "yyyyMMddHHmmss", null, System.Globalization.DateTimeStyles.None, out endTime))
            {
                return null;
            }
            // The channel is read as hex from every character after index 1 of the first part. For
            // example, "D01" gives 1, "D0A" gives 10 and "D020" gives 32.
            if (strs[0].Length != 3 && strs[0].Length != 4)
            {
                return null;
            }
            int channel;
            if (!int.TryParse(strs[0].Substring(2), System.Globalization.NumberStyles.HexNumber, null, out channel))
            {
                return null;
            }
            if (channel < CHANNEL_MIN || channel > CHANNEL_MAX)
            {
                return null;
            }
            return new VideoInfo()
            {
                Path = filePath,
                Channel = channel,
                StartTime = startTime,
                EndTime = endTime
            };
        }

        /// <summary>
        /// Standard layout: the date part uses a two-digit year (yyMMdd). Start and end times share
        /// that date. The first part is not checked at all.
        /// </summary>
        private static VideoInfo GetStandarFormat(string filePath, string[] strs)
        {
            DateTime startTime;
            if (!DateTime.TryParseExact(strs[1] + strs[2], "yyMMddHHmmss", null, System.Globalization.DateTimeStyles.None, out startTime))
            {
                return null;
            }
            DateTime endTime;
            if (!DateTime.TryParseExact(strs[1] + strs[3], "yyMMddHHmmss", null, System.Globalization.DateTimeStyles.None, out endTime))
            {
                return null;
            }
            // The last part must be exactly 12 characters. The channel is the hex pair at indexes
            // 4–5, so a pair "1F" gives 31.
            if (strs[4].Length != 12)
            {
                return null;
            }
            int channel;
            if (!int.TryParse(strs[4].Substring(4, 2), System.Globalization.NumberStyles.HexNumber, null, out channel))
            {
                return null;
            }
            if (channel < CHANNEL_MIN || channel > CHANNEL_MAX)
            {
                return null;
            }
            return new VideoInfo()
            {
                Path = filePath,
                Channel = channel,
                StartTime = startTime,
                EndTime = endTime
            };
        }

        /// <summary>
        /// Returns null when the folder is missing. Otherwise it returns a list of .rbb, .smr and
        /// .dat files, matched case-insensitively, from this folder and, through recursion, every
        /// subfolder at any depth.
        /// </summary>
        public static IEnumerable<BlackBoxFileInfo> GetBlackBoxFileInfos(string logPath)
        {
            if (!Directory.Exists(logPath))
            {
                return null;
            }

            // The copy runs before the listing. That way a newly copied n9m.smr at this folder's
            // level is already present and, being .smr, gets picked up below.
            GetYunweibaoBlackBox(logPath);

            var result = new List<BlackBoxFileInfo>();
            var files = Directory.GetFiles(logPath);

            if (files != null)
            {
                foreach (var item in files)
                {
                    var ext = Path.GetExtension(item);
                    if (string.Compare(ext, ".rbb", true) == 0 || string.Compare(ext, ".smr", true) == 0 || string.Compare(ext, ".dat", true) == 0)
                    {
                        var fileInfo = new BlackBoxFileInfo()
                        {
                            Path = item,
                        };
                        result.Add(fileInfo);
                    }
                }
            }

            var subDirectories = Directory.GetDirectories(logPath);
            if (subDirectories == null)
            {
                return result;
            }
            foreach (var item in subDirectories)
            {
                // Each subfolder existed when it was listed, so the recursive call returns a list.
                // That call also repeats the copy step for the subfolder.
                var fileInfos = GetBlackBoxFileInfos(item);
                result.AddRange(fileInfos);
            }
            return result;
        }

        private static void GetYunweibaoBlackBox(string logPath)
        {
            GetYunweibaoBlackbox(logPath, "blackbox", "rmbbkv2", "n9m.smr");
        }


        /// <summary>
        /// Copies blackbox/rmbbkv2 to logPath/n9m.smr. It does nothing when the blackbox folder or
        /// the source file is missing, and it never replaces a target that already exists.
        /// </summary>
        private static void GetYunweibaoBlackbox(string logPath, string firstDirectory, string yunweibaoBlackboxName, string targetName)
        {
            string blackboxPath = Path.Combine(logPath, firstDirectory);
            if (!Directory.Exists(blackboxPath))
            {
                return;
            }
            string yunweibaoBlackbox = Path.Combine(blackboxPath, yunweibaoBlackboxName);
            if (!File.Exists(yunweibaoBlackbox))
            {
                return;
            }
            //如果转换到相同的文件，可能会转换出错，所以做下判断
            string oldBlackbox = Path.Combine(logPath, targetName);
            if (File.Exists(oldBlackbox))
            {
                return;
            }
            File.Copy(yunweibaoBlackbox, oldBlackbox, true);
        }

    }
}
