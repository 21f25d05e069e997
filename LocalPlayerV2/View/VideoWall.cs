/*
 * Holds the displayed state of one video tile: the current frame image, its opacity, tip and
 * message text, the channel it shows, and a snapshot's file path, preview image and display flag.
 * Most properties write through the base class's SetValue. The channel is fixed at construction,
 * opacity starts at 1, and Dispose only drops the frame image.
 */
using Sylevex.MVVM.Common;
using System;
using System.Windows.Media;

namespace LocalPlayerV2.View
{
    public class VideoWall : ViewModelBase, IDisposable
    {
        private ImageSource _imageSource;
        private double _showOpcity;
        private string wallTips;

        public ImageSource ImageSource
        {
            get { return _imageSource; }
            set { SetValue(ref _imageSource, value); }
        }


        public double ShowOpacity
        {
            get
            {
                    return _showOpcity;
            }
            set
            {
                SetValue(ref _showOpcity, value);
            }
        }


        public string WallTips
        {
            get
            {
                return this.wallTips;
            }
            set
            {
                SetValue(ref wallTips, value);
            }
        }

        private string _message;
        public string Message
        {
            get
            {
                return _message;
            }
            set
            {
                SetValue(ref _message, value);
            }
        }


        /// <summary>
        /// -1 is the default when no channel is passed to the constructor; the setter is private,
        /// so the channel can only be chosen at construction.
        /// </summary>
        private int channel = -1;
        /// <summary>
        /// 通道
        /// </summary>
        public int Channel
        {
            get
            {
                return this.channel;
            }
            private set
            {
                SetValue(ref channel, value);
            }
        }

        private string cuttedImagePath;

        /// <summary>
        /// 截图文件路径
        /// </summary>
        public string CuttedImagePath
        {
            get { return cuttedImagePath; }
            set
            {
                SetValue(ref cuttedImagePath, value);
            }
        }

        /// <summary>
        /// 截图路径
        /// </summary>
        public string CutImagePath
        {
            // Alias that reads and writes CuttedImagePath, so both names share one value.
            get { return CuttedImagePath; }
            set { CuttedImagePath = value; }
        }

        private ImageSource cuttedImage;

        /// <summary>
        /// 截图预览
        /// </summary>
        public ImageSource CuttedImage
        {
            get { return cuttedImage; }
            set { SetValue(ref cuttedImage, value); }
        }

        /// <summary>
        /// 播放内核的窗口序号
        /// </summary>
        public int WindowsIndex { get; set; }

        private bool showCuttedImage;

        /// <summary>
        /// 显示截图
        /// </summary>
        public bool ShowCuttedImage
        {
            get { return showCuttedImage; }
            set
            {
                SetValue(ref showCuttedImage, value);
            }
        }

        public DateTime? LastRenderTime
        {
            get;
            private set;
        }

        public VideoWall(int channel = -1)
        {
            Channel = channel;
            // Assigns the field directly, skipping the SetValue path that the ShowOpacity setter
            // uses.
            _showOpcity = 1;

            LastRenderTime = null;
        }

        private bool _IsShow=true;

        /// <summary>
        /// Unlike the other properties, this is a plain field with no SetValue call.
        /// </summary>
        public bool IsShow
        {
            get { return _IsShow; }
            set { _IsShow = value; }
        }


        /// <summary>
        /// 显示截图，先设置为false再设置为true
        /// </summary>
        public void ShowCutImage()
        {
            // When the flag is already true, setting it false and then true produces a real
            // false-to-true transition instead of writing the same value again; when it is false,
            // a single write is enough.
            if(ShowCuttedImage)
            {
                ShowCuttedImage = false;
                ShowCuttedImage = true;
            }
            else
            {
                ShowCuttedImage = true;
            }
        }

        public void Dispose()
        {
            // Only the frame image is released; the snapshot preview, texts and paths are left as
            // they are.
            this.ImageSource = null;
        }
    }
}
