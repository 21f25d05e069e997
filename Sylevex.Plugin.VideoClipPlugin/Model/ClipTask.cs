/*
 * Describes one queued clip job: its cold Task, its cancellation source, the settings, the status,
 * and the latest ClipProgress. ClipTaskManager reads the status and starts the Task.
 * GetPercentProgress turns the progress snapshot into an overall 0–100 value.
 */
using Sylevex.Frame.Interface;
using Sylevex.Plugin.Contract;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Sylevex.Plugin.VideoClipPlugin
{
    public class ClipTask : IClipTask
    {
        public Task<bool> Task { get; set; }

        public CancellationTokenSource Cancellation { get; set; }

        public string Id { get; } = Guid.NewGuid().ToString();

        public ClipSetting ClipSetting { get; set; }

        public ClipTaskStatus ClipTaskStatus { get; set; }

        public ClipProgress Progress { get; set; }

        /// <summary>
        /// Nothing in this file reads HasConvertToMP4. IsConvertToMP4 adds one extra share for the
        /// conversion step.
        /// </summary>
        public bool HasConvertToMP4 { get; set; } = false;

        public bool IsConvertToMP4 { get; set; } = false;

        public double PercentProgress
        {
            get   //前端显示百分比  TotalFile个文件所占百分比  % 为单位 范围 0-100
            {
                return GetPercentProgress();
            }
        }

        /// <summary>
        /// Each file gets an equal share of 100, and the current file adds its copied fraction of
        /// its share. For example, with TotalFile 4 and no conversion, the share is 0.25; on file 2
        /// with 50 of 100 bytes copied, the result is 12.5 + 25 = 37.5. With conversion the share
        /// is 1/5, giving 10 + 20 = 30.
        /// </summary>
        public double GetPercentProgress()
        {
            // With no snapshot yet, the task reports 0.
            if (Progress == null)
                return 0;
            
            double totalFile = 0;
            if (IsConvertToMP4) //把转换MP4的步骤也当作一步操作  
                totalFile = (Progress.TotalFile + 1);
            else
                totalFile = (Progress.TotalFile);

            double fileShare = 1.0/ totalFile;   
            LogHelper.InfoLog("每个文件占比 " + fileShare.ToString());
            double currPercent = (100.0 * Progress.CurrentCopySize / Progress.CurrentFileSize) * fileShare + fileShare * (Progress.CurrentFile-1)* 100;
            LogHelper.InfoLog("当前文件进度 " + Progress.CurrentCopySize.ToString() + "  当前文件总长度  " + Progress.CurrentFileSize.ToString() +"    当前文件个数  " + Progress.CurrentFile.ToString()) ;
            LogHelper.InfoLog("总进度 " + fileShare.ToString());
            // A zero copied size over a zero file size gives NaN, which becomes 0.
            if (double.IsNaN(currPercent))
                currPercent = 0;
            // A positive copied size over a zero file size gives infinity, which this clamp turns
            // into 100.
            if (currPercent > 100)        // 文件大小信息不准确时可能大于百分之百
                currPercent = 100;
            return currPercent;
        }

        public nint ClipIntPtr { get; set; }
    }
}
