/*
 * About dialog that shows a version string read from setting.ini next to the executable, and
 * closes from either button.
 */
using Sylevex.MVVM.Common;
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;

namespace LocalPlayerV2
{
    /// <summary>
    /// AboutWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AboutWindow : Window
    {
        public string Message
        {
            get { return (string)GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
        }

        // Using a DependencyProperty as the backing store for Message.This enables animation, styling, binding, etc...
        public static readonly DependencyProperty MessageProperty =
            DependencyProperty.Register("Message", typeof(string), typeof(AboutWindow), new PropertyMetadata(null));

        public AboutWindow()
        {
            InitializeComponent();
            DataContext = this;

            var iniAccess = new IniAccess(System.IO.Path.Combine(new string[] { AppDomain.CurrentDomain.BaseDirectory }) + "\\setting.ini");
            Message = iniAccess.ReadValue("system", "version", "2.0.2.0");
        }

        private void PathButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Lets the window be dragged by its border; DragMove needs the left button held down,
            // as it is in this handler.
            DragMove();
        }
    }
}
