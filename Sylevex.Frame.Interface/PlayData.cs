/*
 * Describes what a player should open. PlayDataSourceBase holds the source kind, the video format,
 * two native handles and one PlayModelBase subclass with the details. Device models hold network
 * login and stream settings. Dialog and disk models hold a folder path, a channel list that
 * GetChannel packs into a bit mask, and a BlackBoxList of file names. File models work out their
 * format from the path's extension. Constructors fill in defaults, and callers change the settable
 * properties afterwards.
 */
using Sylevex.Frame.Interface.Enum;
using System.Collections.Generic;
using System;

namespace Sylevex.Frame.Interface
{
    /// <summary>
    /// 播放数据源
    /// </summary>
    public class PlayDataSourceBase
    {
        /// <summary>
        /// 文件类型
        /// </summary>
        public PlayFileTypeEnum SourceType { get; set; }

        /// <summary>
        /// 视频格式
        /// </summary>
        public FileTypeEnum FileType { get; set; }

        /// <summary>
        /// //子模型
        /// </summary>
        public PlayModelBase PlayModel { get; set; }

        /// <summary>
        /// 当前控件以及播放句柄(外部)
        /// </summary>
        public IntPtr UserData { get; set; }

        /// <summary>
        /// 播放句柄(内部)
        /// </summary>
        public IntPtr HPlay { get; set; }
    }

    /// <summary>
    /// 播放文件子模型
    /// </summary>
    public abstract class PlayModelBase
    {
        protected PlayModelBase()
        {
        }
    }

    /// <summary>
    /// 设备播放-模型
    /// </summary>
    public class PlayDeviceModel : PlayModelBase
    {
        /// <summary>
        /// IP地址
        /// </summary>
        public string IP { get; set; }

        /// <summary>
        /// Port
        /// </summary>
        public int Port { get; set; }

        /// <summary>
        /// 账号
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// 密码
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// 播放通道
        /// </summary>
        public int Channel { get; set; }

        /// <summary>
        /// 码流类型
        /// </summary>
        public int StreamType { get; set; }

        /// <summary>
        /// 播放模式
        /// </summary>
        public int PlayType { get; set; }
        
        /// <summary>
        /// Defaults apply until the caller overrides them; IP, UserName, Password and PlayType
        /// start unset.
        /// </summary>
        public PlayDeviceModel()
        {
            Channel = 0;
            StreamType = 1;
            Port = 9006;
        }
    }

    /// <summary>
    /// 调度播放-模型
    /// </summary>
    public class PlayDialogModel : PlayModelBase
    {
        public PlayDialogModel(string dialogPath)
        {
            DialogPath = dialogPath;
            // Starts with the single channel 11, so GetChannel returns 1024 until Channels is
            // replaced.
            Channels = new List<int>() { 11 };
            StreamType = 1;
            StartTime = "20210906122412";
        }

        /// <summary>
        /// 文件夹路径
        /// </summary>
        public string DialogPath { get; private set; }

        /// <summary>
        /// 播放通道
        /// </summary>
        public List<int> Channels { get; set; }

        /// <summary>
        /// 码流类型
        /// </summary>
        public int StreamType { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        public string StartTime { get; set; }

        /// <summary>
        /// Read on each access, so it tracks later changes to Channels and throws if Channels is
        /// set to null.
        /// </summary>
        public int VideoCount { get { return Channels.Count; } }

        /// <summary>
        /// 角标文件
        /// </summary>
        public IEnumerable<string> BlackBoxList { get; set; }

        /// <summary>
        /// 获取通道
        /// </summary>
        /// <returns></returns>
        public uint GetChannel()
        {
            // Turns 1-based channel numbers into a mask where channel n sets bit n-1: channels {1,
            // 3} give 1 + 4 = 5.
            uint chnMask = 0;
            for (int i = 0; i < Channels.Count; i++)
            {
                // Channel 0 gives 2^-1 = 0.5, which the uint cast truncates to 0, so it adds
                // nothing to the mask.
                chnMask += (uint)Math.Pow(2, Channels[i] - 1);
            }
            return chnMask;
        }
    }

    /// <summary>
    /// 硬盘播放-模型
    /// </summary>
    public class PlayDiskModel : PlayModelBase
    {
        public PlayDiskModel(string diskPath)
        {
            DialogPath = diskPath;
            // Starts with channel 1 only, so GetChannel returns 1 until Channels is replaced.
            Channels = new List<int>() { 1 };
            StreamType = 0;
            StartTime = "20220104000000";

        }


        /// <summary>
        /// 文件夹路径
        /// </summary>
        public string DialogPath { get; private set; }

        /// <summary>
        /// 播放通道
        /// </summary>
        public List<int> Channels { get; set; }

        /// <summary>
        /// 码流类型
        /// </summary>
        public int StreamType { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        public string StartTime { get; set; }

        public int VideoCount { get { return Channels.Count; } }

        /// <summary>
        /// 角标文件
        /// </summary>
        public IEnumerable<string> BlackBoxList { get; set; }

        public DateTime Date { get; set; }

        /// <summary>
        /// Set only by callers; nothing in this class reads it.
        /// </summary>
        public string BlackBoxFileTempPath { get; set; }

        /// <summary>
        /// 获取通道
        /// </summary>
        /// <returns></returns>
        public uint GetChannel()
        {
            // Same packing as PlayDialogModel.GetChannel: channel n adds 2^(n-1), so {1, 2} gives
            // 3.
            uint chnMask = 0;
            for (int i = 0; i < Channels.Count; i++)
            {
                chnMask += (uint)Math.Pow(2, Channels[i] - 1);
            }
            return chnMask;
        }
    }

    /// <summary>
    /// 文件播放-模型
    /// </summary>
    public class PlayFileModel : PlayModelBase
    {
        public PlayFileModel(string filePath)
        {
            FilePath = filePath;
            // The format is fixed here from the path and cannot be changed later, because its
            // setter is private.
            FileType = GetFileType(filePath);
        }

        private FileTypeEnum GetFileType(string filePath)
        {
            try
            {
                // Takes the text after the last dot and upper-cases it: "clip.mp4" gives "MP4".
                // With no dot, LastIndexOf returns -1, so the whole path is compared instead.
                switch (filePath.Substring(filePath.LastIndexOf(".") + 1, filePath.Length - filePath.LastIndexOf(".") - 1).ToUpper())
                {
                    case "MP4":
                        return FileTypeEnum.Mp4;
                    case "264":
                        return FileTypeEnum.H264;
                    case "265":
                        return FileTypeEnum.H265;
                    case "AVI":
                        return FileTypeEnum.Avi;
                    default:
                        // Any unknown extension is treated as H264, so this method never returns
                        // Other.
                        return FileTypeEnum.H264;
                }
            }
            catch (Exception)
            {
                // A null path throws inside the switch and ends up here, which also yields H264.
                return FileTypeEnum.H264;
            }
        }

        /// <summary>
        /// 文件路径
        /// </summary>
        public string FilePath { get; private set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        public string StartTime { get; private set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        public string EndTime { get; private set; }

        /// <summary>
        /// 播放通道
        /// </summary>
        public int Channel { get; private set; }

        /// <summary>
        /// 码流类型
        /// </summary>
        public int StreamType { get; private set; }

        /// <summary>
        /// 文件类型
        /// </summary>
        public FileTypeEnum FileType { get; private set; }
    }
}
