// Stand-in for the maker's native video kernel (Sylevex.AvkernelCsharp): its static entry points.
// Handles are numbers it hands out and keeps state for. Answers are JSON computed from the files (see Recordings.cs).
// Tamper check (it cannot verify a recorder's signature): RESULTCODE 2 for a type the recorder does not sign
// (not .264/.265/.png/.jpeg/.jpg/.rbb/.smr), 3 for an empty file, 1 when the file was last written before the
// end time its name claims (a recording is written to its end), else 0; an unreadable file answers false.
// Channels are 0-based in the answers of OpenDir and SearchDiskDay, 1-based (as named) in GetFileInfo.
// Clip: copies the files whose name times overlap the range (a file whose name has no times is copied whole),
// reporting the ClipProgress JSON (CURCOPYSIZE, CURFILE, CURFILESIZE, STATE, TOTALFILE) as it goes.
// MP4 conversion (it cannot transcode): each clipped recording becomes an .mp4 of the same name, its bytes unchanged.
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;

namespace Sylevex.AvkernelCsharp
{
    /// <summary>
    /// 密钥
    /// </summary>
    public class KeyInfoModel
    {
        public string Id { get; set; }

        public int Type { get; set; }

        public string Key { get; set; }

        public int KeyType { get; set; }
    }

    /// <summary>
    /// 句柄状态
    /// </summary>
    internal class HandleState
    {
        public string Path { get; set; }

        public Dictionary<DateTime, string> Days { get; set; }
    }

    public static class AvkernelInterport
    {
        private static long lastHandle;

        internal static readonly ConcurrentDictionary<IntPtr, object> Handles = new ConcurrentDictionary<IntPtr, object>();

        internal static readonly List<KeyInfoModel> Keys = new List<KeyInfoModel>();

        internal static IntPtr NewHandle(object state)
        {
            var handle = new IntPtr(Interlocked.Increment(ref lastHandle));
            Handles[handle] = state;
            return handle;
        }

        private static string Response(string key, object response)
        {
            return JsonConvert.SerializeObject(new Dictionary<string, object> { { "KEY", key }, { "RESPONSE", response } });
        }

        private static string FilesResponse(string key, List<Recording> files, int channelBase = 0)
        {
            return Response(key, new Dictionary<string, object>
            {
                { "FILECOUNT", files.Count },
                { "CHANNEL", files.Select(p => p.Channel - 1 + channelBase) },
                { "WIDTH", files.Select(p => p.Width) },
                { "HEIGHT", files.Select(p => p.Height) },
                { "STARTTIME", files.Select(p => p.StartTime.ToString("yyyyMMddHHmmss")) },
                { "ENDTIME", files.Select(p => p.EndTime.ToString("yyyyMMddHHmmss")) },
                { "FILENAME", files.Select(p => p.Path) },
            });
        }

        public static (bool, IntPtr, string) OpenDir(string path, bool recursive)
        {
            var files = Recording.InDateFolder(path);
            if (files.Count == 0)
            {
                return (false, IntPtr.Zero, null);
            }
            return (true, NewHandle(new HandleState { Path = path }), FilesResponse("OPENDIR", files));
        }

        public static (bool, IntPtr, string) OpenN9MDisk2(string path, int streamType, int diskType)
        {
            var days = Recording.DateFolders(path);
            if (days.Count == 0)
            {
                return (false, IntPtr.Zero, null);
            }
            var state = new HandleState { Path = path, Days = days };
            return (true, NewHandle(state), Response("OPENN9MDISK", DiskInfo(state)));
        }

        /// <summary>
        /// 磁盘设备信息（设备名与有录像的日期）
        /// </summary>
        public static (bool, string) GetDeviceInfo(IntPtr handle)
        {
            if (!Handles.TryGetValue(handle, out object state) || !(state is HandleState disk) || disk.Days == null)
            {
                return (false, null);
            }
            return (true, Response("DEVICEINFO", DiskInfo(disk)));
        }

        private static Dictionary<string, object> DiskInfo(HandleState disk)
        {
            return new Dictionary<string, object>
            {
                { "DEVICENAME", new DirectoryInfo(disk.Path.Length == 2 ? disk.Path + "\\" : disk.Path).Name },
                { "DAYS", disk.Days.Where(p => Recording.InDateFolder(p.Value).Count > 0).Select(p => p.Key).OrderBy(p => p).Select(p => p.ToString("yyyyMMdd")) },
            };
        }

        /// <summary>
        /// 查找磁盘某天（yyyyMMdd...）的录像，结果含该天的黑匣子文件 BLACKBOX
        /// </summary>
        public static (bool, int, string) SearchDiskDay(IntPtr handle, string day, string path, bool mainStream)
        {
            if (!Handles.ContainsKey(handle) || day == null || day.Length < 8
                || !DateTime.TryParseExact(day.Substring(0, 8), "yyyyMMdd", null, DateTimeStyles.None, out DateTime date)
                || !Recording.DateFolders(path).TryGetValue(date, out string datePath))
            {
                return (false, 0, null);
            }
            var files = Recording.InDateFolder(datePath);
            var json = Newtonsoft.Json.Linq.JObject.Parse(FilesResponse("SEARCHDISKDAY", files));
            json["RESPONSE"]["BLACKBOX"] = Newtonsoft.Json.Linq.JArray.FromObject(Recording.BlackBoxFiles(Path.Combine(datePath, "log")));
            return (files.Count > 0, files.Count, json.ToString(Formatting.None));
        }

        public static int NAV_Close(IntPtr handle)
        {
            return Handles.TryRemove(handle, out _) ? 0 : -1;
        }

        public static int SetNoneDecoder(IntPtr hPlay, int[] channels, int noneDecode)
        {
            if (!Handles.TryGetValue(hPlay, out object state) || !(state is PlayState play))
            {
                return -1;
            }
            foreach (var channel in channels)
            {
                if (noneDecode == 1)
                {
                    play.NoneDecodeChannels.Add(channel);
                }
                else
                {
                    play.NoneDecodeChannels.Remove(channel);
                }
            }
            return 0;
        }

        public static int ClearKey()
        {
            lock (Keys)
            {
                Keys.Clear();
            }
            return 0;
        }

        public static int SetKey(List<KeyInfoModel> keyInfos)
        {
            lock (Keys)
            {
                Keys.RemoveAll(p => keyInfos.Any(q => q.Id == p.Id));
                Keys.AddRange(keyInfos);
            }
            return 0;
        }

        public static (bool, int, string) GetFileInfo(string[] files)
        {
            var recordings = files.Select(Recording.FromName).Where(p => p != null).ToList();
            if (recordings.Count == 0)
            {
                return (false, 0, null);
            }
            return (true, recordings.Count, FilesResponse("GETFILEINFO", recordings, 1));
        }

        public static (bool, int, string, string) CheckTamperFile(string file)
        {
            if (!File.Exists(file))
            {
                return (false, 0, null, null);
            }
            var signed = new[] { ".264", ".265", ".png", ".jpeg", ".jpg", ".rbb", ".smr" };
            var info = new FileInfo(file);
            var recording = Recording.FromName(file);
            int resultCode = 0;
            if (!signed.Contains(info.Extension.ToLowerInvariant()))
            {
                resultCode = 2;
            }
            else if (info.Length == 0)
            {
                resultCode = 3;
            }
            else if (recording != null && info.LastWriteTime < recording.EndTime)
            {
                resultCode = 1;
            }
            return (true, recording?.Channel ?? 0, Response("CHECKTAMPERFILE", new Dictionary<string, object> { { "RESULTCODE", resultCode } }), null);
        }

        /// <summary>
        /// 剪辑：把与时间段相交的文件（{"PARAM":[{"CHANNEL","FILENAME"}]}）复制到目标目录
        /// </summary>
        public static bool ClipFiles(string fileJson, DateTime startTime, DateTime endTime, string targetDirectory, Action<string> progress, CancellationToken token)
        {
            var files = Newtonsoft.Json.Linq.JObject.Parse(fileJson)["PARAM"].Select(p => (string)p["FILENAME"]);
            var selected = files.Where(p =>
            {
                var recording = Recording.FromName(p);
                return File.Exists(p) && (recording == null || (recording.StartTime < endTime && recording.EndTime > startTime));
            }).ToList();
            if (selected.Count == 0)
            {
                return false;
            }
            Directory.CreateDirectory(targetDirectory);
            var buffer = new byte[1 << 20];
            for (int i = 0; i < selected.Count; i++)
            {
                using (var source = File.OpenRead(selected[i]))
                using (var target = File.Create(Path.Combine(targetDirectory, Path.GetFileName(selected[i]))))
                {
                    long copied = 0;
                    int read;
                    do
                    {
                        if (token.IsCancellationRequested)
                        {
                            return false;
                        }
                        read = source.Read(buffer, 0, buffer.Length);
                        target.Write(buffer, 0, read);
                        copied += read;
                        progress?.Invoke(JsonConvert.SerializeObject(new Dictionary<string, object>
                        {
                            { "CURCOPYSIZE", copied }, { "CURFILE", i + 1 }, { "CURFILESIZE", source.Length },
                            { "STATE", i + 1 == selected.Count && read == 0 ? 1 : 0 }, { "TOTALFILE", selected.Count },
                        }));
                    }
                    while (read > 0);
                }
            }
            return true;
        }

        /// <summary>
        /// 转换MP4：目录下的每个剪辑文件换成同名的 .mp4
        /// </summary>
        public static bool ConvertToMP4(string directory, CancellationToken token)
        {
            var files = Directory.Exists(directory) ? Directory.GetFiles(directory) : new string[0];
            foreach (var file in files.Where(p => !string.Equals(Path.GetExtension(p), ".mp4", StringComparison.OrdinalIgnoreCase)))
            {
                if (token.IsCancellationRequested)
                {
                    return false;
                }
                File.Move(file, Path.ChangeExtension(file, ".mp4"), true);
            }
            return files.Length > 0;
        }
    }
}
