/*
 * Playback control bar. It exposes playback time, speed and clip state as dependency properties
 * bound by its own XAML, and turns button, slider and list events into ICommand calls that the
 * owning code supplies for play control, seek, volume, speed and capture. Every property setter
 * goes through Dispath, so a player thread can write them directly. The player reports progress
 * through TimeCallBack, which feeds CurrentSecond; while the user drags, that feed is detached so
 * the slider is not pulled back. Volume is read from setting.ini at startup, written back on each
 * slider release, and decides which speaker icon the volume button shows.
 */
using Sylevex.MVVM.Common;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace LocalPlayerV2.View
{
    /// <summary>
    /// PlayControlViewV2.xaml 的交互逻辑
    /// </summary>
    public partial class PlayControlViewV2 : UserControl
    {
        /// <summary>
        /// Registered without a default, so TotalSecond reads as 0 until it is set.
        /// </summary>
        public static readonly DependencyProperty TotalSecondProperty = DependencyProperty.Register(nameof(TotalSecond), typeof(long), typeof(PlayControlViewV2),
            new PropertyMetadata());
        /// <summary>
        /// 录像视频文件总时长，单位秒
        /// </summary>
        public long TotalSecond
        {
            get { return (long)GetValue(TotalSecondProperty); }
            set { Dispath(TotalSecondProperty, value); }
        }

        /// <summary>
        /// Registered under the name IsVideoClipEnable, which is the name XAML bindings must use.
        /// </summary>
        public static readonly DependencyProperty FirtLastProperty = DependencyProperty.Register("IsVideoClipEnable", typeof(bool), typeof(PlayControlViewV2),
            new PropertyMetadata());
        public bool IsVideoClipEnable
        {
            get { return (bool)GetValue(FirtLastProperty); }
            set { Dispath(FirtLastProperty, value); }
        }

        public static readonly DependencyProperty CurrentSecondProperty = DependencyProperty.Register(nameof(CurrentSecond), typeof(long), typeof(PlayControlViewV2),
            new PropertyMetadata());
        public long CurrentSecond
        {
            get { return (long)GetValue(CurrentSecondProperty); }
            set { Dispath(CurrentSecondProperty, value); }
        }

        /// <summary>
        /// 时间轴显示控制，默认收起
        /// </summary>
        public static readonly DependencyProperty TimeLineVisibilityProperty = DependencyProperty.Register(nameof(TimeLineVisibility), typeof(Visibility), typeof(PlayControlViewV2),
            new PropertyMetadata(Visibility.Collapsed));
        public Visibility TimeLineVisibility
        {
            get { return (Visibility)GetValue(TimeLineVisibilityProperty); }
            set { Dispath(TimeLineVisibilityProperty, value); }
        }

        public static readonly DependencyProperty SpeedListProperty = DependencyProperty.Register(nameof(SpeedList), typeof(List<KeyValuePair<string, int>>), typeof(PlayControlViewV2),
            new PropertyMetadata());
        public List<KeyValuePair<string, int>> SpeedList
        {
            get { return (List<KeyValuePair<string, int>>)GetValue(SpeedListProperty); }
            set { Dispath(SpeedListProperty, value); }
        }

        public static readonly DependencyProperty SpeedValueProperty = DependencyProperty.Register("SpeedValue", typeof(KeyValuePair<string, int>), typeof(PlayControlViewV2),
                    new PropertyMetadata());

        public KeyValuePair<string, int> SpeedValue
        {
            get { return (KeyValuePair<string, int>)GetValue(SpeedValueProperty); }
            set { Dispath(SpeedValueProperty, value); }
        }

        /// <summary>
        /// 播放控制命令
        /// </summary>
        public ICommand ControlAction { get; set; }
        /// <summary>
        /// 拖动进度后的跳转命令
        /// </summary>
        public ICommand SeekAction { get; set; }
        /// <summary>
        /// 音量修改
        /// </summary>
        public ICommand SetVolumnAction { get; set; }
        /// <summary>
        /// 点击快放按钮
        /// </summary>
        public ICommand SetPlaySpeed { get; set; }
        /// <summary>
        /// 快放功能选项
        /// </summary>
        public ICommand SetPlaySpeedAction { get; set; }

        public ICommand CaptureCommand { get; set; }

        /// <summary>
        /// Progress sink for the player. UpdateCurrentTime is subscribed in the constructor, and
        /// IsMouseDown removes it while the slider is held.
        /// </summary>
        public Action<long> TimeCallBack { get; set; }

        /// <summary>
        /// Set when a drag ends so that the next progress tick is dropped.
        /// </summary>
        private bool m_isNewSeek;

        int volumnValue;
        public int VolumnValue
        {
            get { return volumnValue; }
            set { volumnValue = value; }
        }
        ImageBrush imageBrush = new ImageBrush();
        ImageBrush imageMuteBrush = new ImageBrush();
        ImageBrush imageMouseoverBrush = new ImageBrush();
        ImageBrush imageMouseoverMuteBrush = new ImageBrush();
        public PlayControlViewV2()
        {
            InitializeComponent();

            imageBrush.ImageSource = new BitmapImage(new Uri("Resource/music_speaker.png", UriKind.Relative));
            imageMuteBrush.ImageSource = new BitmapImage(new Uri("Resource/music_mute.png", UriKind.Relative));
            imageMouseoverBrush.ImageSource = new BitmapImage(new Uri("Resource/music_mouseover.png", UriKind.Relative));
            imageMouseoverMuteBrush.ImageSource = new BitmapImage(new Uri("Resource/music_mutemouseover.png", UriKind.Relative));

            // Slower rates use negative values (-2 for 0.5X, -4 for 0.25X). SetPlaySpeedAction
            // receives that integer, not the label.
            SpeedList = new List<KeyValuePair<string, int>>() {
                    new KeyValuePair<string, int>("8X",8),
                    new KeyValuePair<string, int>("4X",4),
                    new KeyValuePair<string, int>("2X",2),
                    new KeyValuePair<string, int>("1X",1),
                    new KeyValuePair<string, int>("0.5X",-2),
                    new KeyValuePair<string, int>("0.25X",-4),
                };
            // Index 3 is the 1X entry.
            SpeedValue = SpeedList[3];

            // Binds the XAML to this control's own properties rather than to an outside view
            // model.
            this.DataContext = this;

            this.TimeCallBack += UpdateCurrentTime;

            SetPlaySpeed = new BaseCommand(SetPlaySpeedFunc);

            // Reading the volume also creates iniAccess, which WritePlayVolumn needs later.
            int volumn = ReadVolumn();
            this.VolumnValue = volumn;
            SetVolumnAction?.Execute(volumn);

            // Leave picks the speaker or mute icon from the restored volume; for example, a saved
            // 0 shows the mute icon.
            Leave();
            vollumnBtn.PathData = null;
        }

        IniAccess iniAccess;

        int ReadVolumn()
        {
            var iniFile = System.AppDomain.CurrentDomain.BaseDirectory + "\\" + "setting.ini";
            iniAccess = new IniAccess(iniFile);
            // Falls back to 100 when the Volumn/SliderValue key is absent.
            return iniAccess.ReadValue("Volumn", "SliderValue", 100);
        }

        void WritePlayVolumn(int volumnValue)
        {
            this.VolumnValue = volumnValue;
            iniAccess.WriteValue("Volumn", "SliderValue", volumnValue);
        }

        /// <summary>
        /// Invoke runs synchronously on the UI thread. A setter called from another thread blocks
        /// until the value is applied, and a call made on the UI thread runs inline.
        /// </summary>
        private void Dispath(DependencyProperty dependencyProperty, object value)
        {
            this.Dispatcher.Invoke(() =>
            {
                this.SetValue(dependencyProperty, value);
            });
        }

        private void UpdateCurrentTime(long time)
        {
            // The first tick after a drag is skipped, because it can carry a time from before the
            // seek and would move the slider back to the old position.
            if (m_isNewSeek)
            {
                m_isNewSeek = false;
                return;
            }
            CurrentSecond = time;
        }

        private void SetPlaySpeedFunc(object speed)
        {
            // The fast-play toggle is cleared before the type check, so it is cleared even when
            // the selection is not a speed entry.
            fastPlayBtn.IsChecked = false;
            if (!(speed is KeyValuePair<string, int> keyValue))
                return;
            SetPlaySpeedAction?.Execute(keyValue.Value);
        }

        private void ControlButton_Click(object sender, RoutedEventArgs e)
        {
            // Each control button carries its action in Tag, which is passed unchanged as the
            // command parameter.
            ControlAction?.Execute(((FrameworkElement)sender).Tag);
        }

        private void CaptureButton_Click(object sender, RoutedEventArgs e)
        {
            CaptureCommand?.Execute(null);
        }

        private void listBoxSpeed_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetPlaySpeed?.Execute(listBoxSpeed.SelectedItem);
        }

        private void progressSlider_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Seeks to whatever CurrentSecond holds when the button is released.
            SeekAction?.Execute(CurrentSecond);
        }

        private void IsMouseDown(bool isMouseDown)
        {
            // While the button is pressed, progress updates are detached so they don't overwrite
            // the position being dragged to. On release the callback is reattached and the next
            // tick is flagged to be skipped.
            if (isMouseDown)
                TimeCallBack -= UpdateCurrentTime;
            else
            {
                m_isNewSeek = true;
                TimeCallBack += UpdateCurrentTime;
            }
        }

        private void Slider_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (sender is Slider slider)
            {
                // The slider value is truncated before it is stored, shown and sent; for example,
                // 37.8 becomes 37.
                var volume = (int)slider.Value;
                WritePlayVolumn(volume);
                // A volume of zero or below shows the mute icon.
                if (volume <= 0)
                {
                    vollumnBtn.Background = imageMuteBrush;
                }
                else
                {
                    vollumnBtn.Background = imageBrush;
                }
                SetVolumnAction?.Execute((int)slider.Value);
            }
        }

        private void vollumnBtn_Click(object sender, RoutedEventArgs e)
        {
            volumPopup.IsOpen = true;
        }

        private void progressSlider_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            SeekAction?.Execute(CurrentSecond);
        }

        private void volumnSlider_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            // Same handling as Slider_MouseLeftButtonUp, for a release that ends a thumb drag.
            if (sender is Slider slider)
            {
                var volume = (int)slider.Value;
                WritePlayVolumn(volume);
                if (volume <= 0)
                {
                    vollumnBtn.Background = imageMuteBrush;
                }
                else
                {
                    vollumnBtn.Background = imageBrush;
                }
                SetVolumnAction?.Execute((int)slider.Value);
            }
        }

        private void vollumnBtn_MouseMove(object sender, MouseEventArgs e)
        {
            Move();
        }

        private void vollumnBtn_MouseLeave(object sender, MouseEventArgs e)
        {
            Leave();
        }

        /// <summary>
        /// Chooses the hover version of the speaker or mute icon from the last saved VolumnValue.
        /// </summary>
        private void Move()
        {
            if (VolumnValue > 0)
            {
                vollumnBtn.Background = imageMouseoverBrush;
            }
            else
            {
                vollumnBtn.Background = imageMouseoverMuteBrush;
            }
        }

        /// <summary>
        /// Restores the non-hover icon, chosen the same way as in Move.
        /// </summary>
        private void Leave()
        {
            if (VolumnValue > 0)
            {
                vollumnBtn.Background = imageBrush;
            }
            else
            {
                vollumnBtn.Background = imageMuteBrush;
            }
        }
    }
}
