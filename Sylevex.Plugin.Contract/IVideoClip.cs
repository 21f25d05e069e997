/*
 * Declares the video clip plugin contract, which adds settings and task windows and task listing
 * to IPlugin, and the enums that its settings and tasks use.
 */
using System.Collections.Generic;
using System.Windows;

namespace Sylevex.Plugin.Contract
{
    /// <summary>
    /// 视频剪辑接口
    /// </summary>
    public interface IVideoClip : IPlugin
    {
        /// <summary>
        /// The host service parameter is optional and defaults to null, so callers may open the
        /// window without passing one.
        /// </summary>
        void ShowClipSettingWindow(Window owner, ClipSetting clipSetting, IClipSourceService clipSourceService = null);

        void ShowClipTaskWindow(Window owner, IClipSourceService clipSourceService = null);

        /// <summary>
        /// Lists the plugin's clip tasks, each reporting its state through ClipTaskStatus.
        /// </summary>
        IEnumerable<IClipTask> GetAllClipTasks();
    }
	#region 枚举
    /// <summary>
    /// Enum members take the values 0 upward in declaration order, so inserting a member shifts the
    /// numeric value of every member after it.
    /// </summary>
    public enum ClipSourceType
    {
        LiveDevice,
        Dialog,
        File,
        Disk,
        Unknow
    }

    public enum ClipTaskStatus
    {
        /// <summary>
        /// 等待执行
        /// </summary>
        Waiting,
        /// <summary>
        /// 正在执行
        /// </summary>
        Executing,
        /// <summary>
        /// 执行成功
        /// </summary>
        Finish,
        /// <summary>
        /// 执行失败
        /// </summary>
        Fail,
        /// <summary>
        /// 取消执行
        /// </summary>
        Cancel
    }

    public enum ClipVideoFormat
    {
        Other,
        H264,
        H265,
        MP4,
        Avi
    }

    public enum ClipTargetType
    {
        Standard,
        MP4
    }
	#endregion
}
