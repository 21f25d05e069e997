/*
 * Extends log4net's rolling file appender so that, when its options are activated, log files next
 * to the configured file are deleted once they are older than a set number of days. DeleteStyle
 * picks which file timestamp is compared. Cleanup runs only at activation, not on each roll.
 */
using log4net.Appender;
using System;
using System.IO;

namespace Sylevex.Frame.Interface
{
    public class RollingFileAppenderSelf : RollingFileAppender
    {
        /// <summary>
        /// 最大文件数量
        /// </summary>
        public int MaximumFileCount { get; set; }

        /// <summary>
        /// 保存天数，用来清除超过这个天数的文件如果想永久保存请不要指定这个
        /// </summary>
        public int OutDateDays { get; set; }

        /// <summary>
        /// 删除文件选择依据，那个最小取那个
        /// </summary>
        public DeleteMode DeleteStyle { get; set; } = DeleteMode.LastWriteTime;
        /// <summary>
        /// 删除模式，选择删除哪个时间
        /// </summary>
        public enum DeleteMode
        {
            /// <summary>
            /// 最后修改时间
            /// </summary>
            LastWriteTime,

            /// <summary>
            /// 创建时间
            /// </summary>
            CreateTime,

            /// <summary>
            /// 最后访问时间
            /// </summary>
            LastAccessTime,
        }

        public override void ActivateOptions()
        {
            // The base call runs first, so the appender is fully set up before any old files are
            // removed.
            base.ActivateOptions();
            DeleteLogFilesForOutDate();
        }

        /// <summary>
        /// 删除超时日志文件
        /// </summary>

        public void DeleteLogFilesForOutDate()
        {
            try
            {
                // Matches files in the log's directory whose names start with the log file's name
                // without its extension: for "logs\error.log" the pattern is "error*". This can
                // include the current log file, which is deleted only if its chosen timestamp is
                // old enough.
                foreach (var file in Directory.GetFiles(Path.GetDirectoryName(File), Path.GetFileNameWithoutExtension(File) + "*"))
                {
                    DeleteLogFiles(file, DeleteStyle);
                }
            }
            catch (Exception)
            {
                // Errors while listing the directory are rethrown to the caller of
                // ActivateOptions, while errors for a single file are logged in DeleteLogFiles.
                throw;
            }
        }

        private void DeleteLogFiles(string file, DeleteMode mode = DeleteMode.LastWriteTime)
        {
            try
            {
                int outDateDays = OutDateDays;

                // OutDateDays defaults to 0, so no file is deleted unless a positive value is
                // configured.
                if (outDateDays <= 0)
                {
                    return;
                }

                if (string.IsNullOrWhiteSpace(file))
                {
                    return;
                }

                if (!System.IO.File.Exists(file))
                {
                    return;
                }

                var fileInfo = new FileInfo(file);

                // With OutDateDays = 7, the cutoff is now minus seven days; a file last written
                // eight days ago is deleted and one written six days ago is kept.
                DateTime outDateDateTime = DateTime.Now.AddDays(-outDateDays);

                var modifyTime = fileInfo.LastWriteTime;

                switch (mode)
                {
                    case DeleteMode.CreateTime:
                        modifyTime = fileInfo.CreationTime;
                        break;

                    case DeleteMode.LastAccessTime:
                        modifyTime = fileInfo.LastAccessTime;
                        break;

                    case DeleteMode.LastWriteTime:
                    default:
                        modifyTime = fileInfo.LastWriteTime;
                        break;
                }

                // The comparison is strict, so a file whose timestamp equals the cutoff is kept.
                if (modifyTime < outDateDateTime)
                {
                    System.IO.File.Delete(file);
                }
            }
            catch (Exception ex)
            {
                // The error is logged and swallowed, so the loop in DeleteLogFilesForOutDate goes
                // on with the next file.
                LogHelper.ErrorLog(ex, MessageDirector.Exception);
            }
        }


    }
}
