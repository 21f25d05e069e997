/*
 * Settings window bound to the SettingViewModel it receives. It closes when the view model runs
 * SaveEndHanle and unhooks the view model's language handler once closed. The file also holds a
 * one-way converter from language resource keys to display text.
 */
using LocalPlayerV2.ViewModel;
using Sylevex.Frame.Interface;
using Sylevex.MVVM.Common;
using Sylevex.UI;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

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
            // Replaces whatever SaveEndHanle held with a command that closes this window.
            settingViewModel.SaveEndHanle = new BaseCommand(a =>
            {
                this.Close();
            });
            // Removing the handler on Closed keeps language changes from reaching the view model
            // of a closed window.
            Closed += (s, e) => LanguageManager.LanguageChanged -= settingViewModel.LanguageManager_LanguageChanged;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void PathButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void AddKeyButton_Click(object sender, RoutedEventArgs e)
        {
            // The key editor receives the view model's KeyList and opens modally with this window
            // as owner.
            new AddKeyView(((SettingViewModel)DataContext).KeyList) { Owner = this }.ShowDialog();
        }
    }

    /// <summary>
    /// 显示语言资源键对应的文本
    /// </summary>
    public class ResourceKeyConverter : IValueConverter
    {
        /// <summary>
        /// A value that is not a string is passed on as null.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return StaticContext.GetShowName(value as string);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
