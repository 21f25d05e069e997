namespace Sylevex.Frame.Interface.Enum
{
    /// <summary>
    /// 播放状态
    /// </summary>
    public enum PlayStateEnum
    {
        Stop,
        Playing,
        Pause,
        Backing
    }

    /// <summary>
    /// 播放资源类型
    /// </summary>
    public enum PlaySourceType
    {
        DeviceDirectory,//设备目录
        Disk,//磁盘
        SingleFile,//单独文件
    }

    /// <summary>
    /// 文件类型
    /// </summary>
    public enum PlayFileTypeEnum
    {
        /// <summary>
        /// 实时-设备
        /// </summary>
        LiveDevice,

        /// <summary>
        /// 调度-文件夹
        /// </summary>
        Dialog,

        /// <summary>
        /// 单独-文件
        /// </summary>
        File,

        /// <summary>
        /// 硬盘-文件夹
        /// </summary>
        Disk,

        /// <summary>
        /// Marks a source with no file type.
        /// </summary>
        None,
    }

    /// <summary>
    /// 视频格式
    /// </summary>
    public enum FileTypeEnum
    {
        Mp4,
        H264,
        H265,
        Avi,
        Other
    }
}
