// Stand-in for the maker's native video kernel (Sylevex.AvkernelCsharp): playback. Nothing is decoded or drawn.
// A play handle keeps the files it plays, its position, speed, direction and pause state; a one-second timer moves
// the position by the speed (8, 4, 2, 1 times; -2 and -4 for 1/2 and 1/4) and raises FMsgCallbackHandle with
// AVK_NOTIFY_DATA and the FRAMEINFO JSON (Cursec, Time, TotalSec) as an ANSI string in pBuf, then AVK_NOTIFY_END at the end.
// Folder and disk: Cursec is the second of the day, TotalSec 86400. Single file: its name's times when it has them,
// else its last write time and one second per 256 KiB. Windows are numbered as the played channels are listed
// (VIDEOPROPERTY's Channel, Screenshot's window index). Screenshot writes a blank PNG of the channel's resolution.
using Newtonsoft.Json;
using Sylevex.Frame.Interface;
using Sylevex.Frame.Interface.Enum;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;

namespace Sylevex.AvkernelCsharp
{
    /// <summary>
    /// 回调消息类型
    /// </summary>
    public enum AVCallBackMsgEnum
    {
        AVK_NOTIFY_DATA = 1,
        AVK_NOTIFY_END = 2,
        AVK_NOTIFY_NEW_FRAME = 3,
        AVK_NOTIFY_RECV_GPS = 4,
    }

    public delegate int FMsgCallback(int nMsg, IntPtr pUserData, IntPtr pBuf, int nLen, int nParam);

    public interface ICsharpAvkernel
    {
        int Stop(IntPtr hPlay);
    }

    public interface IPlaybackCsharpAvkernel : ICsharpAvkernel
    {
        event FMsgCallback FMsgCallbackHandle;

        IntPtr Play(PlayDataSourceBase source, IntPtr[] hwnds);

        int Pause(IntPtr hPlay);

        int Replay(IntPtr hPlay);

        int Seek(IntPtr hPlay, int second);

        int SetSpeed(IntPtr hPlay, int speed);

        int SetVolume(int volume);

        int PlayLastFreame(IntPtr hPlay);

        int PlayNextFreame(IntPtr hPlay);

        int BackPlay(IntPtr hPlay);

        int Screenshot(IntPtr hPlay, int windowIndex, string path);

        int SetKey(List<KeyInfoModel> keyInfos);
    }

    public interface IDiskPlaybackCsharpAvkernel
    {
        (bool, IntPtr, string) OpenN9MDisk2(string path);
    }

    /// <summary>
    /// 播放句柄状态
    /// </summary>
    internal class PlayState
    {
        public List<Recording> Files { get; set; }

        /// <summary>
        /// 播放的通道，按窗口序号
        /// </summary>
        public List<int> Channels { get; set; }

        public DateTime Origin { get; set; }

        public double Position { get; set; }

        public double End { get; set; }

        public long TotalSec { get; set; }

        public double Speed { get; set; } = 1;

        public bool Paused { get; set; }

        public bool Backward { get; set; }

        public IntPtr UserData { get; set; }

        public Timer Timer { get; set; }

        public HashSet<int> NoneDecodeChannels { get; } = new HashSet<int>();
    }

    public class PlaybackFileCSharpAvkernel : IPlaybackCsharpAvkernel
    {
        public event FMsgCallback FMsgCallbackHandle;

        public int Volume { get; private set; } = 100;

        public IntPtr Play(PlayDataSourceBase source, IntPtr[] hwnds)
        {
            var state = new PlayState { UserData = source.UserData, TotalSec = 86400 };
            switch (source.PlayModel)
            {
                case PlayDialogModel dialog:
                    state.Channels = dialog.Channels;
                    state.Files = Recording.InDateFolder(dialog.DialogPath).Where(p => dialog.Channels.Contains(p.Channel)).ToList();
                    StartAt(state, dialog.StartTime);
                    break;
                case PlayDiskModel disk:
                    state.Channels = disk.Channels;
                    Recording.DateFolders(disk.DialogPath).TryGetValue(disk.Date.Date, out string datePath);
                    state.Files = datePath == null ? new List<Recording>() : Recording.InDateFolder(datePath).Where(p => disk.Channels.Contains(p.Channel)).ToList();
                    StartAt(state, disk.StartTime);
                    break;
                case PlayFileModel file:
                    var recording = Recording.FromName(file.FilePath);
                    if (recording == null && File.Exists(file.FilePath))
                    {
                        var info = new FileInfo(file.FilePath);
                        recording = new Recording { Path = file.FilePath, Channel = 1, StartTime = info.LastWriteTime, EndTime = info.LastWriteTime.AddSeconds(Math.Max(1, info.Length / 262144)), Width = 1920, Height = 1080 };
                    }
                    state.Files = recording == null ? new List<Recording>() : new List<Recording> { recording };
                    state.Channels = state.Files.Select(p => p.Channel).ToList();
                    state.Origin = recording?.StartTime ?? DateTime.Now;
                    state.TotalSec = recording == null ? 0 : (long)(recording.EndTime - recording.StartTime).TotalSeconds;
                    state.End = state.TotalSec;
                    break;
                default:
                    return IntPtr.Zero;
            }
            var handle = AvkernelInterport.NewHandle(state);
            foreach (var file in state.Files.GroupBy(p => p.Channel).Select(p => p.First()))
            {
                Notify(state, "VIDEOPROPERTY", new { Channel = state.Channels.IndexOf(file.Channel), file.Width, file.Height, FrameRate = 25 });
            }
            state.Timer = new Timer(_ => Tick(handle), null, 1000, 1000);
            return handle;
        }

        private static void StartAt(PlayState state, string startTime)
        {
            state.Origin = state.Files.Count > 0 ? state.Files.Min(p => p.StartTime).Date : DateTime.Today;
            state.End = state.Files.Count > 0 ? (state.Files.Max(p => p.EndTime) - state.Origin).TotalSeconds : 0;
            if (DateTime.TryParseExact(startTime, "yyyyMMddHHmmss", null, System.Globalization.DateTimeStyles.None, out DateTime start))
            {
                state.Position = (start - state.Origin).TotalSeconds;
            }
        }

        private void Tick(IntPtr handle)
        {
            if (!TryGet(handle, out PlayState state) || state.Paused)
            {
                return;
            }
            state.Position += state.Backward ? -state.Speed : state.Speed;
            if (state.Position <= 0)
            {
                state.Position = 0;
                state.Paused = true;
            }
            if (state.Position >= state.End)
            {
                state.Position = state.End;
                SendFrameInfo(state);
                Notify(state, (int)AVCallBackMsgEnum.AVK_NOTIFY_END, "");
                state.Timer?.Dispose();
                return;
            }
            SendFrameInfo(state);
        }

        private void SendFrameInfo(PlayState state)
        {
            Notify(state, "FRAMEINFO", new
            {
                Cursec = (long)state.Position,
                Time = state.Origin.AddSeconds((long)state.Position).ToString("yyyyMMddHHmmss"),
                TotalSec = state.TotalSec
            });
        }

        private void Notify(PlayState state, string key, object param)
        {
            Notify(state, (int)AVCallBackMsgEnum.AVK_NOTIFY_DATA, JsonConvert.SerializeObject(new { Key = key, Param = param }));
        }

        private void Notify(PlayState state, int msg, string json)
        {
            var pBuf = Marshal.StringToHGlobalAnsi(json);
            try
            {
                FMsgCallbackHandle?.Invoke(msg, state.UserData, pBuf, json.Length, 0);
            }
            finally
            {
                Marshal.FreeHGlobal(pBuf);
            }
        }

        private static bool TryGet(IntPtr handle, out PlayState state)
        {
            AvkernelInterport.Handles.TryGetValue(handle, out object value);
            state = value as PlayState;
            return state != null;
        }

        private static int Change(IntPtr hPlay, Action<PlayState> change)
        {
            if (!TryGet(hPlay, out PlayState state))
            {
                return -1;
            }
            change(state);
            return 0;
        }

        public int Stop(IntPtr hPlay)
        {
            if (TryGet(hPlay, out PlayState state))
            {
                state.Timer?.Dispose();
            }
            return AvkernelInterport.NAV_Close(hPlay);
        }

        public int Pause(IntPtr hPlay)
        {
            return Change(hPlay, p => p.Paused = true);
        }

        public int Replay(IntPtr hPlay)
        {
            return Change(hPlay, p => { p.Paused = false; p.Backward = false; });
        }

        public int Seek(IntPtr hPlay, int second)
        {
            return Change(hPlay, p => { p.Position = Math.Max(0, Math.Min(second, p.End)); SendFrameInfo(p); });
        }

        public int SetSpeed(IntPtr hPlay, int speed)
        {
            return Change(hPlay, p => p.Speed = speed < 0 ? -1.0 / speed : speed);
        }

        public int SetVolume(int volume)
        {
            Volume = volume;
            return 0;
        }

        public int PlayLastFreame(IntPtr hPlay)
        {
            return Change(hPlay, p => { p.Paused = true; p.Position = Math.Max(0, p.Position - 0.04); SendFrameInfo(p); });
        }

        public int PlayNextFreame(IntPtr hPlay)
        {
            return Change(hPlay, p => { p.Paused = true; p.Position = Math.Min(p.End, p.Position + 0.04); SendFrameInfo(p); });
        }

        public int BackPlay(IntPtr hPlay)
        {
            return Change(hPlay, p => { p.Paused = false; p.Backward = true; });
        }

        public int Screenshot(IntPtr hPlay, int windowIndex, string path)
        {
            if (!TryGet(hPlay, out PlayState state))
            {
                return -1;
            }
            var file = state.Files.FirstOrDefault(p => p.Channel == state.Channels.ElementAtOrDefault(windowIndex)) ?? state.Files.FirstOrDefault();
            int width = file?.Width ?? 704;
            int height = file?.Height ?? 576;
            var bitmap = System.Windows.Media.Imaging.BitmapSource.Create(width, height, 96, 96, System.Windows.Media.PixelFormats.Gray8, null, new byte[width * height], width);
            var encoder = new System.Windows.Media.Imaging.PngBitmapEncoder();
            encoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(bitmap));
            using (var stream = File.Create(path))
            {
                encoder.Save(stream);
            }
            return 0;
        }

        public int SetKey(List<KeyInfoModel> keyInfos)
        {
            return AvkernelInterport.SetKey(keyInfos);
        }
    }

    public class DiskPlaybackCSharpAvkernel : PlaybackFileCSharpAvkernel, IDiskPlaybackCsharpAvkernel
    {
        public (bool, IntPtr, string) OpenN9MDisk2(string path)
        {
            return AvkernelInterport.OpenN9MDisk2(path, 1, 7);
        }
    }
}
