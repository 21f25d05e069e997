/*
 * Hosts a multi-channel video wall that plays recorded sources through a playback kernel and
 * drives it from a shared control bar. Play resets any earlier playback, builds paging state for
 * the chosen channels, asks the kernel for a play handle and starts the current page. The handle
 * and the source it came from are kept in m_lastDataSource, and every later control (pause, seek,
 * speed, frame step, capture, stop) acts on that handle. Kernel messages arrive in Callback and
 * feed time, resolution and end-of-playback handling. Stopping goes through one Reset path that
 * releases the kernel handle off the UI thread, then frees the pinned user data and raises
 * VideoStopedCommand. Black box scans run as cancellable background tasks whose results are handed
 * to BlackBoxTaskCallback.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LocalPlayerV2.Models;
using Newtonsoft.Json;
using Sylevex.AvkernelCsharp;
using Sylevex.AvkernelCsharp.Implement;
using Sylevex.Frame.Interface;
using Sylevex.Frame.Interface.Enum;
using Sylevex.MVVM.Common;
using Sylevex.Plugin.Contract;
using Sylevex.Plugin.VideoClipPlugin;
using Sylevex.UI;
using static LocalPlayerV2.StaticContext;

#endregion

namespace LocalPlayerV2.View
{
    /// <summary>
    ///     PlayWallsViewV2.xaml 的交互逻辑
    /// </summary>
    public partial class PlayWallsViewV2 : UserControl
    {
        #region Video Stoped Event

        /// <summary>
        ///     子窗体暴露视频停止事件（X60新增）
        /// </summary>
        public static readonly DependencyProperty VideoStopedCommandProperty =
            DependencyProperty.Register("VideoStopedCommand", typeof(ICommand), typeof(PlayWallsViewV2),
                new PropertyMetadata(null));

        /// <summary>
        /// Executed on the UI thread with a null parameter once StopCallBack has disposed the wall
        /// data and freed the user-data handle, so listeners see a fully released playback.
        /// </summary>
        public ICommand VideoStopedCommand
        {
            // Unlike the Dispatcher-wrapped properties below, this accessor touches the dependency
            // property directly, so it has to be used from the UI thread.
            get => (ICommand)GetValue(VideoStopedCommandProperty);
            set => SetValue(VideoStopedCommandProperty, value);
        }

        #endregion

        #region Play File Type

        /// <summary>
        ///     播放类型
        /// </summary>
        public static readonly DependencyProperty PlayFileTypeProperty =
            DependencyProperty.Register("PlayFileType", typeof(PlayFileTypeEnum),
                typeof(PlayWallsViewV2),
                new PropertyMetadata(PlayFileTypeEnum.None));

        /// <summary>
        /// Kind of the current source, set by Play and cleared back to None by Reset only for File
        /// sources; read from kernel callback threads, hence the Dispatcher wrapping.
        /// </summary>
        public PlayFileTypeEnum PlayFileType
        {
            get
            {
                // The local starts as Dialog but is always overwritten, because Dispatcher.Invoke
                // runs the read synchronously before returning.
                var state = PlayFileTypeEnum.Dialog;
                Dispatcher.Invoke(new Action(() => { state = (PlayFileTypeEnum)GetValue(PlayFileTypeProperty); }));
                return state;
            }
            set { Dispatcher.Invoke(new Action(() => { SetValue(PlayFileTypeProperty, value); })); }
        }

        #endregion

        #region File Type

        /// <summary>
        ///     播放类型
        /// </summary>
        public static readonly DependencyProperty FileTypeProperty =
            DependencyProperty.Register("FileType", typeof(FileTypeEnum), typeof(PlayWallsViewV2),
                new PropertyMetadata(FileTypeEnum.Mp4));

        /// <summary>
        /// Only assigned in Play for File sources, so for Dialog or Disk playback it keeps whatever
        /// value it had before.
        /// </summary>
        public FileTypeEnum FileType
        {
            get
            {
                var state = FileTypeEnum.Mp4;
                Dispatcher.Invoke(new Action(() => { state = (FileTypeEnum)GetValue(FileTypeProperty); }));
                return state;
            }
            set { Dispatcher.Invoke(new Action(() => { SetValue(FileTypeProperty, value); })); }
        }

        #endregion

        #region 播放状态

        public static readonly DependencyProperty PlayStateProperty = DependencyProperty.Register(
            "PlayState", typeof(PlayStateEnum), typeof(PlayWallsViewV2), new PropertyMetadata(PlayStateEnum.Stop));

        /// <summary>
        /// Setting this property also swaps the grid content, so it doubles as the switch between
        /// the placeholder view and the live video wall.
        /// </summary>
        public PlayStateEnum PlayState
        {
            get
            {
                var state = PlayStateEnum.Stop;
                Dispatcher.Invoke(new Action(() => { state = (PlayStateEnum)GetValue(PlayStateProperty); }));
                return state;
            }
            set
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    // Leaving an active state for Stop puts the placeholder back in place of the
                    // wall.
                    if (PlayState is PlayStateEnum.Playing or PlayStateEnum.Pause)
                    {
                        if (value == PlayStateEnum.Stop)
                        {
                            VideoWallGrid.Children.Clear();
                            VideoWallGrid.Children.Add(defaultView);
                        }
                    }

                    // Entering Playing or Pause from Stop mounts the wall; this is why PlayVideo
                    // sets Playing before asking the wall for its window handles. Transitions such
                    // as Playing to Pause change nothing visual.
                    if (PlayState == PlayStateEnum.Stop)
                    {
                        if (value is PlayStateEnum.Playing or PlayStateEnum.Pause)
                        {
                            VideoWallGrid.Children.Clear();
                            VideoWallGrid.Children.Add(localVideoWall);
                        }
                    }

                    // The stored value is written last so the checks above compare against the
                    // previous state.
                    SetValue(PlayStateProperty, value);
                }));
            }
        }

        #endregion

        #region 是否最后一页

        public static readonly DependencyProperty IsLastPageProperty = DependencyProperty.Register(
            "IsLastPage", typeof(bool), typeof(PlayWallsViewV2), new PropertyMetadata(true));

        /// <summary>
        /// Holds the negation of the cache's last-page flag (see UpdatePageBtnStatus), so true here
        /// means the cache is not on its last page.
        /// </summary>
        public bool IsLastPage
        {
            get => (bool)GetValue(IsLastPageProperty);
            set => SetValue(IsLastPageProperty, value);
        }

        #endregion

        #region 是否第一页

        public static readonly DependencyProperty IsFirstPageProperty = DependencyProperty.Register(
            "IsFirstPage", typeof(bool), typeof(PlayWallsViewV2), new PropertyMetadata(true));

        /// <summary>
        /// Like IsLastPage, this holds the negated cache flag: true means the cache is not on its
        /// first page.
        /// </summary>
        public bool IsFirstPage
        {
            get => (bool)GetValue(IsFirstPageProperty);
            set => SetValue(IsFirstPageProperty, value);
        }

        #endregion

        /// <summary>
        /// Receives the new full-screen state as a bool after FullScreenFunc flips it.
        /// </summary>
        public ICommand FullScreenAction { get; set; }

        /// <summary>
        /// Leaves full screen only; when the view is not in full screen the command does nothing.
        /// </summary>
        public ICommand ExistScreenAction { get; private set; }

        /// <summary>
        /// Raised from the kernel callback for each FRAMEINFO message with the frame's CurrentTime.
        /// </summary>
        public event EventHandler<DateTime> CurrentTimeChanged;

        /// <summary>
        /// Receives the state code and the BlackBox instance after a scan finishes; it is invoked
        /// from the scanning task, not marshalled to the UI thread here.
        /// </summary>
        public Action<int, BlackBox> BlackBoxTaskCallback { get; set; }

        #region 是否需要翻页按钮

        public static readonly DependencyProperty NeedMorePageProperty = DependencyProperty.Register(
            "NeedMorePage", typeof(Visibility), typeof(PlayWallsViewV2), new PropertyMetadata(Visibility.Collapsed));

        /// <summary>
        /// Visible only when the play cache reports more than one page; Reset collapses it again.
        /// </summary>
        public Visibility NeedMorePage
        {
            get
            {
                var state = Visibility.Collapsed;
                Dispatcher.Invoke(new Action(() => { state = (Visibility)GetValue(NeedMorePageProperty); }));
                return state;
            }
            set { Dispatcher.Invoke(new Action(() => { SetValue(NeedMorePageProperty, value); })); }
        }

        #endregion

        #region 总页数

        public static readonly DependencyProperty TotalPageProperty = DependencyProperty.Register(
            "TotalPage", typeof(int), typeof(PlayWallsViewV2), new PropertyMetadata(1));

        /// <summary>
        /// Copied from the play cache by UpdatePageBtnStatus.
        /// </summary>
        public int TotalPage
        {
            get
            {
                var state = 1;
                Dispatcher.Invoke(new Action(() => { state = (int)GetValue(TotalPageProperty); }));
                return state;
            }
            set { Dispatcher.Invoke(new Action(() => { SetValue(TotalPageProperty, value); })); }
        }

        #endregion

        #region 当前页数

        public static readonly DependencyProperty CurrentPageProperty = DependencyProperty.Register(
            "CurrentPage", typeof(int), typeof(PlayWallsViewV2), new PropertyMetadata(0));

        /// <summary>
        /// One-based page number for display; UpdatePageBtnStatus adds one to the cache's
        /// zero-based page, so cache page 0 shows as 1.
        /// </summary>
        public int CurrentPage
        {
            get
            {
                var state = 0;
                Dispatcher.Invoke(new Action(() => { state = (int)GetValue(CurrentPageProperty); }));
                return state;
            }
            set { Dispatcher.Invoke(new Action(() => { SetValue(CurrentPageProperty, value); })); }
        }

        #endregion

        #region Construction Function

        public PlayWallsViewV2()
        {
            InitializeComponent();
            // Binding to itself lets the XAML bind directly to the paging and state properties
            // declared here.
            DataContext = this;
            localVideoWall = new VideoWallView();
            defaultView = new DefaultView();
            // The placeholder is shown first because the initial state is Stop.
            VideoWallGrid.Children.Add(defaultView);

            m_csharpFileAvkernel = new PlaybackFileCSharpAvkernel();
            // All kernel notifications for every play handle go through Callback.
            m_csharpFileAvkernel.FMsgCallbackHandle += Callback;

            // Stop to Stop changes no grid content; it only fixes the starting state that
            // PlayVideo and Reset branch on.
            PlayState = PlayStateEnum.Stop;

            PlayControlGrid.ControlAction = new BaseCommand(ControlActionFunc);
            PlayControlGrid.SeekAction = new BaseCommand(SeekActionFunc);
            PlayControlGrid.SetVolumnAction = new BaseCommand(SetVolumnActionFunc);
            // Running the volume command once pushes the control bar's initial volume into the
            // kernel before anything plays.
            PlayControlGrid.SetVolumnAction.Execute(PlayControlGrid.VolumnValue);
            PlayControlGrid.SetPlaySpeedAction = new BaseCommand(SetSpeedActionFunc);
            PlayControlGrid.CaptureCommand = new BaseCommand(CaptureFunc);

            ExistScreenAction = new BaseCommand(ExistFullScreenFunc);
        }

        #endregion

        #region Play Function

        /// <summary>
        ///     播放文件统一入口
        /// </summary>
        /// <param name="playDataSourceBase"></param>
        public void Play(PlayDataSourceBase playDataSourceBase)
        {
            // Stops any black box scan from the previous source before a new one may be started
            // below.
            CancelBlackBoxTask();

            // A fresh user-data object per play; its GCHandle is handed to the kernel and freed
            // later in StopCallBack.
            videoWallUserData = new VideoWallUserData();
            videoWallUserData.PlayState = PlayStateEnum.Playing;
            videoWallUserData.VideoWallData = new Dictionary<int, VideoWall>();

            // Play relative hplay and user data
            var lastHplay = m_lastDataSource != null ? m_lastDataSource.HPlay : IntPtr.Zero;
            var lastUserData = m_lastDataSource != null ? m_lastDataSource.UserData : IntPtr.Zero;
            // Stops the previous playback, if any; after this returns PlayState is Stop, so
            // PlayVideo below takes its Stop branch and opens a new handle.
            Reset(lastHplay, lastUserData);

            // play info display
            PlayFileType = playDataSourceBase.SourceType;
            // Defaults to a single channel 1, which is what File sources use since they do not
            // supply a channel list.
            var channels = new List<int> { 1 };

            switch (playDataSourceBase.SourceType)
            {
                case PlayFileTypeEnum.Dialog:
                    var videoModel = (PlayDialogModel)playDataSourceBase.PlayModel;

                    channels = videoModel.Channels;
                    // Dialog sources start their black box scan here from the given file list;
                    // Disk sources start theirs after the play handle exists, because that scan
                    // needs the handle.
                    BlackboxManage(videoModel.BlackBoxList);
                    break;
                case PlayFileTypeEnum.File:
                    var playFileModel = (PlayFileModel)playDataSourceBase.PlayModel;
                    FileType = playFileModel.FileType;
                    break;
                case PlayFileTypeEnum.Disk:

                    var localDeviceModel = (PlayDiskModel)playDataSourceBase.PlayModel;

                    channels = localDeviceModel.Channels;
                    break;
            }

            // GCHandle.Alloc keeps the user-data object reachable while only the IntPtr is held by
            // the data source; the matching Free happens in StopCallBack.
            var hwnd = GCHandle.ToIntPtr(GCHandle.Alloc(videoWallUserData));
            playDataSourceBase.UserData = hwnd;

            // Clipping is allowed for Dialog and Disk sources, and for File sources only when the
            // data source's FileType is Mp4 or Avi; a None source leaves it false.
            var isVideoClipEnable = false;

            // 本地文件播放时可能开启视频下载服务
            if (PlayFileType == PlayFileTypeEnum.File)
            {
                // 本地存储含视频文件，可下载
                // 本地存储已打开黑盒子AVI文件，可下载
                // 本地存储已打开黑盒子Dat文件，可以下载
                if (playDataSourceBase.FileType is FileTypeEnum.Mp4 or FileTypeEnum.Avi)
                {
                    isVideoClipEnable = true;
                }
            }

            // 对话框模式下开启视频下载服务
            if (PlayFileType == PlayFileTypeEnum.Dialog)
            {
                isVideoClipEnable = true;
            }

            // 本地设备功能开启视频下载服务
            if (PlayFileType == PlayFileTypeEnum.Disk)
            {
                isVideoClipEnable = true;
            }

            PlayControlGrid.IsVideoClipEnable = isVideoClipEnable;

            // 加载缓存
            m_playCache = new PlayCache(playDataSourceBase);
            // The cache computes the pages from the data source before MorePage, PageChannels and
            // CurrentPage are read below.
            m_playCache.SetPage();

            NeedMorePage = m_playCache.MorePage ? Visibility.Visible : Visibility.Collapsed;

            // 设置画面上显示的通道
            localVideoWall.LoadChannel(m_playCache.PageChannels, m_playCache.CurrentPage);
            // 播放视频
            PlayVideo(playDataSourceBase, channels, m_playCache);

            // 设置默认速度倍速
            m_csharpFileAvkernel.SetSpeed(playDataSourceBase.HPlay, PlayControlGrid.SpeedValue.Value);

            // 处理黑盒子数据
            if (playDataSourceBase.SourceType == PlayFileTypeEnum.Disk)
            {
                BlackboxManage(playDataSourceBase.HPlay, (PlayDiskModel)playDataSourceBase.PlayModel);
            }

            // 播放页面中的视频
            m_playCache.PlayCurrentPage();
            // 处理翻页按钮状态
            UpdatePageBtnStatus();

            // Recorded last, so during this call m_lastDataSource still refers to the previous
            // source.
            m_lastDataSource = playDataSourceBase;
        }

        /// <summary>
        /// Acts as a toggle: Playing pauses, Pause resumes, and Stop opens a new kernel handle; the
        /// pause and resume branches use m_lastDataSource's handle rather than the given source.
        /// </summary>
        public void PlayVideo(PlayDataSourceBase playDataSourceBase, List<int> channels, PlayCache playCache)
        {
            if (PlayState == PlayStateEnum.Playing)
            {
                PlayState = PlayStateEnum.Pause;
                m_csharpFileAvkernel.Pause(m_lastDataSource.HPlay);
            }
            else if (PlayState == PlayStateEnum.Stop)
            {
                // Setting Playing first mounts the video wall, so its window handles exist when
                // GetHwds is called.
                PlayState = PlayStateEnum.Playing;

                // 这里需要设置一次key信息的播放密钥信息
                SetKey();

                if (localVideoWall != null)
                {
                    // The returned handle is stored on the data source; every later control call
                    // reads it back through m_lastDataSource.
                    playDataSourceBase.HPlay =
                        m_csharpFileAvkernel.Play(playDataSourceBase, localVideoWall.GetHwds(channels));
                    localVideoWall.HPlay = playDataSourceBase.HPlay;
                }
            }
            else
            {
                PlayState = PlayStateEnum.Playing;

                // Keys are pushed again before resuming, as in the Stop branch.
                SetKey();

                m_csharpFileAvkernel.Replay(m_lastDataSource.HPlay);
            }
        }

        /// <summary>
        ///     跳到指定时间点
        /// </summary>
        /// <param name="ticks"></param>
        public void SeekTime(long ticks)
        {
            if (PlayState != PlayStateEnum.Stop)
            {
                // The tick count is cast to int, so values outside the int range wrap before
                // reaching the kernel.
                m_csharpFileAvkernel?.Seek(m_lastDataSource.HPlay, (int)ticks);
            }
        }

        /// <summary>
        ///     停止播放
        /// </summary>
        public void Reset()
        {
            // Nothing has been played yet, so there is no handle to release.
            if (m_lastDataSource == null)
            {
                return;
            }

            // 可能存在文件被打开，这里预防文件没有被释放
            Reset(m_lastDataSource.HPlay, m_lastDataSource.UserData);
        }

        /// <summary>
        /// Copies every configured key into kernel models, always with KeyType 0, and replaces the
        /// kernel's key set; with no configured keys an empty list is passed.
        /// </summary>
        private void SetKey()
        {
            var keyInfos = new List<KeyInfoModel>();

            foreach (var keyInfo in ApplicationContext.KeySettingInfo.KeyInfos)
            {
                var keyInfoModel = new KeyInfoModel
                {
                    Id = keyInfo.KeyId, Type = keyInfo.KeyType, Key = keyInfo.KeyData, KeyType = 0
                };

                keyInfos.Add(keyInfoModel);
            }

            m_csharpFileAvkernel.SetKey(keyInfos);
        }

        /// <summary>
        /// Shared stop path used by Play, the stop button, end-of-file detection and the kernel end
        /// notification; only the caller that sees an active state does the release.
        /// </summary>
        private void Reset(IntPtr hplay, IntPtr userData)
        {
            CancelBlackBoxTask();

            // 在界面线程上一次判断并置为停止，停止按钮与内核结束回调不会都去停止
            var isPlaying = Dispatcher.Invoke(() =>
            {
                var playing = PlayState != PlayStateEnum.Stop;
                PlayState = PlayStateEnum.Stop;
                return playing;
            });

            // When playback was already stopped nothing else runs, so the kernel handle and the
            // GCHandle are not released twice.
            if (isPlaying)
            {
                // Only File sources fall back to None; Dialog and Disk keep their type after
                // stopping.
                if (PlayFileType == PlayFileTypeEnum.File)
                {
                    PlayFileType = PlayFileTypeEnum.None;
                }

                NeedMorePage = Visibility.Collapsed;

                localVideoWall.Dispose();

                void Release()
                {
                    // The background thread blocks until the UI thread runs this empty action
                    // before it stops the kernel handle.
                    Dispatcher.Invoke(new Action(() => { }));
                    m_csharpFileAvkernel.Stop(hplay);
                    Thread.Sleep(20);
                }

                // userData is passed as the task state so StopCallBack can read it back from
                // AsyncState and free the GCHandle after Stop has returned.
                Task.Factory.StartNew(_ => Release(), userData).ContinueWith(StopCallBack);
            }
        }

        /// <summary>
        /// Safe to call repeatedly; it cancels the last scan and disposes its task only if that
        /// task has finished, since Task.Dispose throws for a task that is still running.
        /// </summary>
        private void CancelBlackBoxTask()
        {
            if (m_cancellationTokenSource != null)
            {
                m_cancellationTokenSource.Cancel();
            }

            if (m_lastTask != null && m_lastTask.IsCompleted)
            {
                m_lastTask.Dispose();
            }
        }

        /// <summary>
        /// Runs as the continuation of the release task, on a pool thread, which is why the command
        /// is invoked through the Dispatcher.
        /// </summary>
        private void StopCallBack(IAsyncResult asyncResult)
        {
            if (asyncResult.IsCompleted)
            {
                var userData = (IntPtr)asyncResult.AsyncState;
                var userDataHandle = GCHandle.FromIntPtr(userData);
                var target = (VideoWallUserData)userDataHandle.Target;
                // Marks the user data stopped before its walls are disposed and the handle is
                // freed; after Free the pointer must not be used again.
                target.PlayState = PlayStateEnum.Stop;

                foreach (var pair in target.VideoWallData)
                {
                    pair.Value.Dispose();
                }

                userDataHandle.Free();

                Dispatcher.Invoke(new Action(() => { VideoStopedCommand?.Execute(null); }));

                Dispatcher.Invoke(new Action(() => { Thread.Sleep(1000); }));
            }
        }

        /// <summary>
        ///     扫描黑盒子文件
        /// </summary>
        private void BlackboxManage(IEnumerable<string> fileListPaths)
        {
            // A Dialog model without a black box list skips scanning entirely, leaving the
            // previous cancellation source in place.
            if (fileListPaths == null)
            {
                return;
            }

            m_cancellationTokenSource = new CancellationTokenSource();
            // The task is given the token, so a cancel that lands before the task starts leaves it
            // Canceled without running TaskMethod.
            m_lastTask = new Task(() => { TaskMethod(fileListPaths, m_cancellationTokenSource); },
                m_cancellationTokenSource.Token);

            m_lastTask.Start();
        }


        /// <summary>
        ///     扫描黑盒子文件
        /// </summary>
        private void BlackboxManage(IntPtr hplay, PlayDiskModel model)
        {
            // Unlike the list overload there is no null check; the model supplies the inputs for
            // finding the files on the disk through the play handle.
            m_cancellationTokenSource = new CancellationTokenSource();
            m_lastTask = new Task(() => { TaskMethod(hplay, model, m_cancellationTokenSource); },
                m_cancellationTokenSource.Token);

            m_lastTask.Start();
        }

        private void TaskMethod(IntPtr hplay, PlayDiskModel model, CancellationTokenSource cancellationToken)
        {
            var blackBox = new BlackBox();

            blackBox.UpdateCompleteCallback += BlackBoxCallbackFun;
            // Resolves the black box file entries for the model's date and paths through the play
            // handle, then scans only their paths.
            var blackBoxFileInfos =
                DiskPlaySource.GetBlackBoxFileInfos(hplay, model.Date, model.DialogPath, model.BlackBoxFileTempPath);
            blackBox.UpdateData(blackBoxFileInfos.Select(p => p.Path), cancellationToken);
        }

        private void TaskMethod(IEnumerable<string> fileListPaths, CancellationTokenSource cancellationToken)
        {
            // A new BlackBox per scan; results come back through BlackBoxCallbackFun when its
            // update completes.
            var blackBox = new BlackBox();

            blackBox.UpdateCompleteCallback += BlackBoxCallbackFun;
            blackBox.UpdateData(fileListPaths, cancellationToken);
        }

        /// <summary>
        ///     blackbox update complete callback
        /// </summary>
        /// <param name="state">0表示成功可见，-1 不可见</param>
        private void BlackBoxCallbackFun(int state, BlackBox blackBox)
        {
            // 转交给父容器处理结果
            BlackBoxTaskCallback?.Invoke(state, blackBox);
        }

        /// <summary>
        ///     接收回调数据,公开到外部需要处理跨线程问题
        /// </summary>
        /// <param name="nMsg"></param>
        /// <param name="pUserData"></param>
        /// <param name="pBuf"></param>
        /// <param name="nLen"></param>
        /// <param name="nParam"></param>
        /// <returns></returns>
        private int Callback(int nMsg, IntPtr pUserData, IntPtr pBuf, int nLen, int nParam)
        {
            // Every exception is logged and swallowed, and 0 is always returned, so no failure
            // propagates back into the kernel.
            try
            {
                switch (nMsg)
                {
                    case (int)AVCallBackMsgEnum.AVK_NOTIFY_DATA:
                        // AVK_NOTIFY_DATA carries an ANSI JSON string whose Key picks how Param is
                        // parsed again.
                        var strJson = Marshal.PtrToStringAnsi(pBuf);
                        var callBackBase = JsonConvert.DeserializeObject<CallBackBase>(strJson);

                        switch (callBackBase.Key)
                        {
                            case "VIDEOPROPERTY":
                                var videoPropertyParam =
                                    JsonConvert.DeserializeObject<VideoPropertyParam>(callBackBase.Param.ToString());

                                // Shows the channel's resolution as Width*Height text, for example
                                // 1920*1080.
                                localVideoWall.SetMessage(videoPropertyParam.Channel,
                                    $"{videoPropertyParam.Width}*{videoPropertyParam.Height}");

                                break;
                            case "FRAMEINFO":
                                var pframeConvertInfo =
                                    JsonConvert.DeserializeObject<FRAMEINFOParam>(callBackBase.Param.ToString());

                                // 时间更新UI发送变化
                                TimeCallbackFunc(pframeConvertInfo);

                                // 是文件且播放完成
                                if (m_lastDataSource.SourceType == PlayFileTypeEnum.File &&
                                    pframeConvertInfo.Cursec >= pframeConvertInfo.TotalSec)
                                {
                                    // A File source is treated as finished once the current second
                                    // reaches the total, and goes through the same stop path as
                                    // the stop button.
                                    Reset(m_lastDataSource.HPlay, m_lastDataSource.UserData);
                                }

                                break;
                        }

                        break;
                    case (int)AVCallBackMsgEnum.AVK_NOTIFY_END:
                        // 为解码类型的文件提供播放停止支持
                        Reset(m_lastDataSource.HPlay, m_lastDataSource.UserData);
                        break;
                    case (int)AVCallBackMsgEnum.AVK_NOTIFY_NEW_FRAME:
                        break;
                    case (int)AVCallBackMsgEnum.AVK_NOTIFY_RECV_GPS:
                        break;
                }
            }
            catch (Exception err)
            {
                LogHelper.ErrorLog(err);
            }

            return 0;
        }

        /// <summary>
        ///     时间回调的处理
        /// </summary>
        /// <param name="fRAMEINFOParam"></param>
        private void TimeCallbackFunc(FRAMEINFOParam fRAMEINFOParam)
        {
            // A total of zero is replaced by the fixed value 0x15180 so the progress range is
            // never zero.
            PlayControlGrid.TotalSecond = fRAMEINFOParam.TotalSec == 0 ? 0x15180 : fRAMEINFOParam.TotalSec;
            PlayControlGrid.TimeCallBack?.Invoke(fRAMEINFOParam.Cursec);
            CurrentTimeChanged?.Invoke(this, fRAMEINFOParam.CurrentTime);
        }

        /// <summary>
        ///     基础操作事件
        /// </summary>
        /// <param name="obj"></param>
        private void ControlActionFunc(object obj)
        {
            // The command parameter is parsed via its string form, so both int and numeric string
            // parameters work.
            var index = Convert.ToInt32(obj.ToString());

            // 未播放过任何源时，停止、逐帧和倒放无可操作的句柄
            if (m_lastDataSource == null && index is 2 or 3 or 4 or 12)
            {
                return;
            }

            switch (index)
            {
                // play
                case 0:
                    // The play button toggles between Pause and Playing; from Stop it starts the
                    // current source instead.
                    if (PlayState == PlayStateEnum.Pause)
                    {
                        m_csharpFileAvkernel.Replay(m_lastDataSource.HPlay);
                        PlayState = PlayStateEnum.Playing;
                    }
                    else if (PlayState == PlayStateEnum.Playing)
                    {
                        m_csharpFileAvkernel.Pause(m_lastDataSource.HPlay);
                        PlayState = PlayStateEnum.Pause;
                    }
                    else
                    {
                        // From Stop, replays the main view's current source: single files
                        // directly, other sources through the channel selection play command; with
                        // no source or an empty path, it opens the file dialog.
                        var localPlayerMainView = MainWindow.Instance.VideoGrid;
                        if (localPlayerMainView.CurrentPlaySource != null && localPlayerMainView.CurrentPlaySource.Path != "")
                        {
                            if (localPlayerMainView.CurrentPlaySource.SourceType == PlaySourceType.SingleFile)
                            {
                                localPlayerMainView.PlaySingleFile(localPlayerMainView.CurrentPlaySource);
                                break;
                            }

                            // 对话框文件
                            localPlayerMainView.ChannelSelectGrid.PlayCommand?.Execute(null);
                        }
                        else
                        {
                            // 文件菜单页面：打开按钮
                            localPlayerMainView.FileTreeGrid.OpenFileCommand?.Execute(null);
                        }
                    }

                    break;
                // stop
                case 2:
                    // Goes through the same guarded stop as kernel end notifications.
                    Reset(m_lastDataSource.HPlay, m_lastDataSource.UserData);
                    break;
                // frame back
                case 3:
                    // Frame stepping and reverse playback mark the view as paused so the next play
                    // press resumes through Replay.
                    PlayState = PlayStateEnum.Pause;
                    m_csharpFileAvkernel.PlayLastFreame(m_lastDataSource.HPlay);
                    break;
                // frame next
                case 4:
                    PlayState = PlayStateEnum.Pause;
                    m_csharpFileAvkernel.PlayNextFreame(m_lastDataSource.HPlay);
                    break;
                // full screen
                case 9:
                    FullScreenFunc();
                    break;
                // play back
                case 12:
                    PlayState = PlayStateEnum.Pause;
                    m_csharpFileAvkernel.BackPlay(m_lastDataSource.HPlay);
                    break;
                // page up
                case 13:
                    // Changes the cache page, refreshes the page indicators, then reloads the wall
                    // with that page's channels.
                    m_playCache.LastPage();
                    UpdatePageBtnStatus();
                    localVideoWall.LoadChannel(m_playCache.PageChannels, m_playCache.CurrentPage);
                    break;
                // page next
                case 14:
                    m_playCache.NextPage();
                    UpdatePageBtnStatus();
                    localVideoWall.LoadChannel(m_playCache.PageChannels, m_playCache.CurrentPage);
                    break;

                // 视频剪辑功能
                case 15:
                    // The clip plugin is created on first use and reused afterwards.
                    if (VideoClip == null)
                    {
                        VideoClip = new VideoClipPlugin();
                    }

                    var clipSourceService = StaticContext.ServiceLocator.ClipSourceService;
                    var clipSetting = clipSourceService?.GetClipSetting();

                    // Without a clip source setting, a warning is shown and nothing opens.
                    if (clipSetting == null)
                    {
                        MessageWindow.Show("PluginManagerWindow_NoClipSource", "MainWindow_Remind",
                            MessageWindowButton.OK,
                            MessageWindowIcon.Warning);
                        break;
                    }

                    // Only Avi and MP4 clip formats are accepted; any other format shows a
                    // warning.
                    if (clipSetting.VideoFormat != ClipVideoFormat.Avi &&
                        clipSetting.VideoFormat != ClipVideoFormat.MP4)
                    {
                        MessageWindow.Show("PluginManagerWindow_ClipVideoFormatLimit", "MainWindow_Remind",
                            MessageWindowButton.OK,
                            MessageWindowIcon.Warning);
                        break;
                    }

                    VideoClip.SetLanguage(ApplicationContext.CommonSettingInfo.Language);

                    // Always forces the standard target type before opening the settings window.
                    clipSetting.TargetType = ClipTargetType.Standard;
                    VideoClip.ShowClipSettingWindow(StaticContext.MainWindow, clipSetting, clipSourceService);
                    break;
            }
        }

        private void UpdatePageBtnStatus()
        {
            // Converts the cache's zero-based page to one-based, for example page index 2 of 5
            // gives CurrentPage 3 and TotalPage 5.
            CurrentPage = m_playCache.CurrentPage + 1;
            TotalPage = m_playCache.TotalPage;
            IsLastPage = !m_playCache.IsLastPage;
            IsFirstPage = !m_playCache.IsFirstPage;
        }

        #region 全屏功能

        private void ExistFullScreenFunc(object obj)
        {
            if (m_fullScreenState == false)
            {
                return;
            }

            FullScreenFunc();
        }

        /// <summary>
        ///     进入或者退出全屏模式
        /// </summary>
        private void FullScreenFunc()
        {
            // Toggles and passes the new state, for example false becomes true and
            // FullScreenAction receives true.
            m_fullScreenState = !m_fullScreenState;

            FullScreenAction?.Execute(m_fullScreenState);
        }

        #endregion

        /// <summary>
        ///     进度条控制函数
        /// </summary>
        /// <param name="obj"></param>
        private void SeekActionFunc(object obj)
        {
            if (m_lastDataSource == null)
            {
                return;
            }

            // The slider value is sent to the kernel as an int; before any play there is no handle
            // and the call is skipped.
            m_csharpFileAvkernel.Seek(m_lastDataSource.HPlay, Convert.ToInt32(obj.ToString()));
        }

        /// <summary>
        ///     声音控制函数
        /// </summary>
        /// <param name="obj"></param>
        private void SetVolumnActionFunc(object obj)
        {
            // Volume is applied without a play handle, so it can be set before anything plays, as
            // the constructor does.
            m_csharpFileAvkernel.SetVolume(Convert.ToInt16(obj.ToString()));
        }

        /// <summary>
        ///     速度控制函数
        /// </summary>
        /// <param name="obj"></param>
        private void SetSpeedActionFunc(object obj)
        {
            if (m_lastDataSource == null)
            {
                return;
            }

            // Speed is parsed as Int16; Play also applies the control bar's current speed after
            // opening a new handle.
            m_csharpFileAvkernel.SetSpeed(m_lastDataSource.HPlay, Convert.ToInt16(obj.ToString()));
        }

        /// <summary>
        ///     截图
        /// </summary>
        /// <param name="obj"></param>
        private void CaptureFunc(object obj)
        {
            // The first grid child is the video wall only while playing or paused, so a capture
            // while stopped does nothing.
            if (VideoWallGrid.Children[0] is VideoWallView wall)
            {
                var videoWall = wall.SelectedVideoWall;

                var filePath = StaticContext.ApplicationContext.CommonSettingInfo.CapturePath;

                if (!Directory.Exists(filePath))
                {
                    Directory.CreateDirectory(filePath);
                }

                // The timestamp format yields 20 digits down to millionths of a second, keeping
                // rapid captures from sharing a name.
                var imageName = Path.Combine(filePath, DateTime.Now.ToString("yyyyMMddHHmmssffffff") + ".png");

                // Captures the selected wall cell's window index on the current handle, then loads
                // the saved file and shows it in that cell.
                m_csharpFileAvkernel.Screenshot(m_lastDataSource.HPlay, videoWall.WindowsIndex, imageName);

                videoWall.CutImagePath = imageName;
                videoWall.CuttedImage = FilePathConverterToBitmapImage(imageName);

                videoWall.ShowCutImage();
            }
        }


        #endregion

        #region Member variables

        /// <summary>
        /// Shown while playing or paused; disposed in Reset and reused for the next Play.
        /// </summary>
        private VideoWallView localVideoWall;

        /// <summary>
        /// Placeholder shown while the state is Stop.
        /// </summary>
        private DefaultView defaultView;

        /// <summary>
        /// Last full-screen state passed to FullScreenAction; starts false.
        /// </summary>
        private bool m_fullScreenState;

        private IPlaybackCsharpAvkernel m_csharpFileAvkernel;

        /// <summary>
        /// Source of the latest Play; its HPlay and UserData are what every control and stop call
        /// use.
        /// </summary>
        private PlayDataSourceBase m_lastDataSource;

        /// <summary>
        /// Last black box scan task; disposed by CancelBlackBoxTask only once it has completed.
        /// </summary>
        private Task m_lastTask;

        /// <summary>
        /// Replaced on each scan start; cancelling it stops the scan currently tied to the view.
        /// </summary>
        private CancellationTokenSource m_cancellationTokenSource;

        /// <summary>
        /// Per-play state whose GCHandle pointer travels through the kernel and the stop task.
        /// </summary>
        private VideoWallUserData videoWallUserData;

        /// <summary>
        /// Paging state for the current source; null until the first Play.
        /// </summary>
        private PlayCache m_playCache;

        #endregion
    }
}
