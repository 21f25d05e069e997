/*
 * Shows the clip tasks in ClipTaskManager.TaskQueue as a filterable list and handles the list's
 * commands. A 500 ms DispatcherTimer copies the queue into ClipTasks, adding a row for each unseen
 * Id and updating the progress and status of known rows. ClipTaskView wraps ClipTasks with a
 * status filter that TabSelectionChanged sets and that live filtering re-applies whenever Status
 * changes. Row commands act back on the queue (Cancel), the file system (OpenLocation) or the
 * injected IClipSourceService (Play), and CreatClipTask opens a ClipSettingWindow dialog.
 */
using Sylevex.MVVM.Common;
using Sylevex.Plugin.Contract;
using Sylevex.Plugin.VideoClipPlugin.View;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;

namespace Sylevex.Plugin.VideoClipPlugin.ViewModel
{
    public class ClipTaskWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// 进度定时器
        /// </summary>
        DispatcherTimer timer;

        /// <summary>
        /// 当前筛选的任务状态
        /// </summary>
        ClipTaskStatus? filterClipTaskStatus = null;

        /// <summary>
        /// Created on the first read of ClipTaskView and reused after that.
        /// </summary>
        private ICollectionView clipTaskView;
        public ICollectionView ClipTaskView
        {
            get
            {
                if (clipTaskView == null)
                {
                    // GetDefaultView returns the shared default view of ClipTasks, so the filter
                    // and live-shaping settings here affect every binding to that collection.
                    clipTaskView = CollectionViewSource.GetDefaultView(ClipTasks);
                    // Live filtering on Status re-runs Filter for a row whenever its Status
                    // changes, so rows leave or join the current tab without a Refresh call.
                    clipTaskView.Filter = Filter;
                    ((ICollectionViewLiveShaping)clipTaskView).IsLiveFiltering = true;
                    ((ICollectionViewLiveShaping)clipTaskView).LiveFilteringProperties.Add(nameof(ClipTaskViewModel.Status));
                }
                return clipTaskView;
            }
        }

        /// <summary>
        /// Never replaced, because ClipTaskView is built over this instance.
        /// </summary>
        public ObservableCollection<ClipTaskViewModel> ClipTasks { get; } = new ObservableCollection<ClipTaskViewModel>();

        /// <summary>
        /// 创建剪辑任务命令
        /// </summary>
        public ICommand CreatClipTaskCommand { get; set; }

        /// <summary>
        /// 标签选择改变命令
        /// </summary>
        public ICommand TabSelectionChangedCommand { get; }

        /// <summary>
        /// 视频源服务接口
        /// </summary>
        public IClipSourceService ClipSourceService { get; set; }

        /// <summary>
        /// 插件语言，新建任务窗口使用
        /// </summary>
        public string Language { get; set; }

        /// <summary>
        /// Chains to the main constructor with no clip source service; in that case Play does
        /// nothing until ClipSourceService is set.
        /// </summary>
        public ClipTaskWindowViewModel() : this(null)
        {

        }

        public ClipTaskWindowViewModel(IClipSourceService clipSourceService = null)
        {
            this.ClipSourceService = clipSourceService;

            TabSelectionChangedCommand = new BaseCommand(TabSelectionChanged);
            CreatClipTaskCommand = new BaseCommand(CreatClipTask);

            // Ticks on the dispatcher of the creating thread every 500 ms. The first sync runs
            // after the first interval, so a new window can show an empty list for up to half a
            // second.
            timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(500);
            timer.Tick += Timer_Tick;
            timer.Start();
        }

        /// <summary>
        /// 定时同步任务队列最新任务
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Timer_Tick(object sender, EventArgs e)
        {
            // Iterates a list copy of the queue, and rows are matched to tasks by Id.
            foreach (var task in ClipTaskManager.TaskQueue.ToList())
            {
                var item = ClipTasks.FirstOrDefault(p => p.Id == task.Id);

                // Progress stays 0 unless the task reports progress with a nonzero TotalFile and
                // CurrentFileSize, so GetPercentProgress is not called on empty counts.
                double progress = 0;
                if (task.Progress != null && task.Progress.TotalFile != 0 && task.Progress.CurrentFileSize != 0)
                {
                    progress = task.GetPercentProgress();
                }

                // Clamps the value to the range 0 to 100: a reported 130 becomes 100, and -5
                // becomes 0.
                if (progress > 100)
                    progress = 100;
                if (progress < 0)
                    progress = 0;

                if (item == null)
                {
                    // A new row copies the name, times, types and save directory once; later ticks
                    // never update these fields.
                    item = new ClipTaskViewModel
                    {
                        Id = task.Id,
                        CancelCommand = new BaseCommand(Cancel),
                        OpenLocationCommand = new BaseCommand(OpenLocation),
                        PlayCommand = new BaseCommand(Play),

                        EndTime = task.ClipSetting.EndTime,
                        FilePath = task.ClipSetting.SaveDirectory,
                        FileType = task.ClipSetting.TargetType,
                        SourceType = task.ClipSetting.SourceType,
                        Progress = progress,
                        StartTime = task.ClipSetting.StartTime,
                        Status = task.ClipTaskStatus,
                        TaskName = task.ClipSetting.VideoSourceDisplayName,
                    };
                    ClipTasks.Add(item);
                }
                else {
                    
                    // After creation, only progress and status follow the task; a Status change
                    // triggers live filtering.
                    item.Progress = progress;
                    item.Status = task.ClipTaskStatus;
                }
            }
        }

        /// <summary>
        /// 标签切换命令回调
        /// </summary>
        /// <param name="obj"></param>
        private void TabSelectionChanged(object obj)
        {
            // Any parameter that is not a boxed ClipTaskStatus, including null, gives null here,
            // which Filter treats as showing all tasks.
            filterClipTaskStatus = obj as ClipTaskStatus?;
            // Refresh re-runs Filter on every row for the newly selected tab.
            this.ClipTaskView.Refresh();
        }

        /// <summary>
        /// 创建任务
        /// </summary>
        /// <param name="obj"></param>
        private void CreatClipTask(object obj)
        {
            // The dialog gets null as its first argument, plus the shared clip source service. The
            // language is loaded into it before ShowDialog, which blocks until the dialog closes.
            var wnd = new ClipSettingWindow(null, this.ClipSourceService);
            Sylevex.Plugin.LanguageManager.LoadLanguage(Language, typeof(VideoClipPlugin), wnd);
            wnd.ShowDialog();
        }

        /// <summary>
        /// 筛选
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        bool Filter(object obj)
        {
            // Items that are not a ClipTaskViewModel are hidden.
            var item = obj as ClipTaskViewModel;
            if (item == null)
                return false;

            if (filterClipTaskStatus == null)
                return true;

            return item.Status == filterClipTaskStatus.Value;
        }

        /// <summary>
        /// 取消任务
        /// </summary>
        /// <param name="obj"></param>
        private void Cancel(object obj)
        {
            var vm = obj as ClipTaskViewModel;
            if (vm == null)
                return;

            // Looks up the queued task by the row's Id; a row whose task has left the queue is
            // ignored.
            var task = ClipTaskManager.TaskQueue.FirstOrDefault(p => p.Id == vm.Id);

            if(task == null)
                return;

            // Only a task that is still Waiting is switched to Cancel; tasks in any other status
            // are left unchanged. The row shows Cancel after the next timer tick copies the
            // status.
            if (task.ClipTaskStatus == ClipTaskStatus.Waiting)
            {
                task.ClipTaskStatus = ClipTaskStatus.Cancel;
            }
        }

        /// <summary>
        /// 定位文件
        /// </summary>
        /// <param name="obj"></param>
        private void OpenLocation(object obj)
        {
            var vm = obj as ClipTaskViewModel;
            if (vm == null)
                return;

            var path = vm.FilePath;
            // Does nothing unless the path exists as a file or a directory.
            if (!File.Exists(path) && !Directory.Exists(path))
                return;

            using Process p = new Process();
            p.StartInfo.UseShellExecute = true;
            // The shell opens the parent of FilePath: for a save directory C:\a\b it opens C:\a.
            p.StartInfo.FileName = Path.GetDirectoryName(path);
            p.Start();
        }

        /// <summary>
        /// 播放
        /// </summary>
        /// <param name="array"></param>
        private void Play(object array)
        {
            // The command parameter must be an object array holding the row first and its window
            // second; a null, non-array or shorter parameter is ignored.
            var values = array as object[];
            if (values == null || values.Length < 2)
                return;
            var vm = values[0] as ClipTaskViewModel;
            // Plays only finished tasks, and only when a clip source service is present.
            if (vm == null || vm.Status != ClipTaskStatus.Finish || ClipSourceService == null)
                return;
            var wnd = values[1] as Window;

            var path = vm.FilePath;
            // Dialog sources keep their output in a record subfolder, and the first file found
            // there is played, or the folder itself when it is empty. File sources play FilePath
            // as it is, and every other source type plays its parent directory.
            if (vm.SourceType == ClipSourceType.Dialog)
            {
                path = Path.Combine(path, "record");
                var files = Directory.GetFiles(path);
                if (files.Length > 0)
                    path = files[0];
            }
            else if (vm.SourceType != ClipSourceType.File)
            {
                path = Path.GetDirectoryName(path);
            }

            // The window, if one was passed, closes before playback starts.
            wnd?.Close();

            this.ClipSourceService.Play(path);
        }
    }
}
