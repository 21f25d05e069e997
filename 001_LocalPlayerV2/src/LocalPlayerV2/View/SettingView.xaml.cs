using LocalPlayerV2.ViewModel;
using Sylevex.Frame.Interface;
using Sylevex.MVVM.Common;
using Sylevex.UI;
using System.Windows;

namespace LocalPlayerV2.View
{
    /// <summary>
    /// SettingView.xaml 的交互逻辑
    /// </summary>
    public partial class SettingView : Window
    {
        public SettingView(SettingViewModel settingViewModel)
        {
            InitializeComponent();
            this.DataContext = settingViewModel;
            settingViewModel.SaveEndHanle = new BaseCommand(a =>
            {
                this.Close();
            });
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void PathButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
