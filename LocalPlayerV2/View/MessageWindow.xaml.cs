using System;

namespace LocalPlayerV2.View
{
    using System;
    using System.Windows;

    /// <summary>
    /// MessageWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MessageWindow : Window
    {
        /// <summary>
        /// Gets or sets the message box text.
        /// </summary>
        /// <value>The message box text.</value>
        public string MessageBoxText { get; set; } = "消息体";

        /// <summary>
        /// All buttons start hidden and Show turns on the set asked for. Result stays None when the
        /// window closes without a result button.
        /// </summary>
        public MessageWindow()
        {
            InitializeComponent();
            this.OkButtonVisibility = Visibility.Collapsed;
            this.CancelButtonVisibility = Visibility.Collapsed;
            this.YesButtonVisibility = Visibility.Collapsed;
            this.NoButtonVisibility = Visibility.Collapsed;
            this.Result = MessageWindowResult.None;
        }

        /// <summary>
        /// 获取或设置图片路径
        /// Gets or sets the image path.
        /// </summary>
        /// <value>The image path.</value>
        public string ImagePath
        {
            get;
            set;
        }

        /// <summary>
        /// 获取或设置OK按钮的可见性
        /// Gets or sets the ok button visibility.
        /// </summary>
        /// <value>The ok button visibility.</value>
        public Visibility OkButtonVisibility
        {
            get;
            set;
        }

        /// <summary>
        /// 获取或设置取消按钮的可见性
        /// Gets or sets the cancel button visibility.
        /// </summary>
        /// <value>The cancel button visibility.</value>
        public Visibility CancelButtonVisibility
        {
            get;
            set;
        }

        /// <summary>
        /// 获取或设置是否按钮的可见性
        /// Gets or sets the yes button visibility.
        /// </summary>
        /// <value>The yes button visibility.</value>
        public Visibility YesButtonVisibility
        {
            get;
            set;
        }

        /// <summary>
        /// 获取或设置“否”按钮的可见性
        /// Gets or sets the no button visibility.
        /// </summary>
        /// <value>The no button visibility.</value>
        public Visibility NoButtonVisibility
        {
            get;
            set;
        }

        /// <summary>
        /// 获取消息框的返回值
        /// Gets the message box result.
        /// </summary>
        /// <value>The message box result.</value>
        public MessageWindowResult Result
        {
            get;
            private set;
        }

        /// <summary>
        /// Each button records its result before closing; Show returns it after ShowDialog ends.
        /// </summary>
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            this.Result = MessageWindowResult.OK;
            this.Close();
        }

        private void YesButton_Click(object sender, RoutedEventArgs e)
        {
            this.Result = MessageWindowResult.Yes;
            this.Close();
        }

        private void NoButton_Click(object sender, RoutedEventArgs e)
        {
            this.Result = MessageWindowResult.No;
            this.Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Result = MessageWindowResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Shows the specified message BOX text.
        /// </summary>
        /// <param name="messageBoxText">The message BOX text.</param>
        /// <param name="title">The title.</param>
        /// <param name="messageBoxButton">The message BOX button.</param>
        /// <param name="messageBoxImage">The message BOX image.</param>
        /// <returns>MessageWindowResult.</returns>
        public static MessageWindowResult Show(string messageBoxText, string title, MessageWindowButton messageBoxButton = MessageWindowButton.OK, MessageWindowIcon messageBoxImage = MessageWindowIcon.Information, bool isShowExten = false)
        {
            // Modal box owned by the application's main window. Callers pass names such as
            // "MainWindow_Remind"; the text shown is what StaticContext.GetShowName returns for
            // them.
            MessageWindow window = new MessageWindow();
            window.Owner = App.Current.MainWindow;
            // isShowExten picks which of the two text elements is visible; the other is collapsed.
            if (isShowExten)
            {
                window.MessageInfoExten.Visibility = Visibility.Visible;
                window.MessageInfo.Visibility = Visibility.Collapsed;
            }
            else
            {
                window.MessageInfoExten.Visibility = Visibility.Collapsed;
                window.MessageInfo.Visibility = Visibility.Visible;
            }

            window.MessageBoxText = StaticContext.GetShowName(messageBoxText);
            window.Title = StaticContext.GetShowName(title);
            switch (messageBoxImage)
            {
                case MessageWindowIcon.Error:
                case MessageWindowIcon.Information:

                    break;

                case MessageWindowIcon.Question:

                    break;

                case MessageWindowIcon.Warning:

                    break;
            }

            switch (messageBoxButton)
            {
                case MessageWindowButton.OK:
                    window.OkButtonVisibility = Visibility.Visible;
                    break;
                case MessageWindowButton.OKCancel:
                    window.OkButtonVisibility = Visibility.Visible;
                    window.CancelButtonVisibility = Visibility.Visible;
                    break;
                case MessageWindowButton.YesNo:
                    window.YesButtonVisibility = Visibility.Visible;
                    window.NoButtonVisibility = Visibility.Visible;
                    break;
                case MessageWindowButton.YesNoCancel:
                    window.YesButtonVisibility = Visibility.Visible;
                    window.NoButtonVisibility = Visibility.Visible;
                    window.CancelButtonVisibility = Visibility.Visible;
                    break;
                // Any other button value falls back to OK alone.
                default:
                    window.OkButtonVisibility = Visibility.Visible;
                    break;
            }

            // Assigned only after every property is set: these properties raise no change
            // notification, so bindings see just the values present at this point.
            window.DataContext = window;
            // Blocks until a button or the window's own close ends the dialog.
            window.ShowDialog();
            return window.Result;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Closes without setting Result, so Show returns None.
        /// </summary>
        private void PathButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Border_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Lets the window be dragged by its border; DragMove returns once the left button is
            // released.
            DragMove();
            e.Handled = false;
        }
    }
}
