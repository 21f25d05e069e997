/*
 * Title-bar menu control that serves as its own DataContext. It builds a checkable language list
 * from the common settings and opens the settings, about, tools and clip-task windows. File and
 * folder opening are handed to the main window. A language click goes through UpdateLanguage,
 * which stores the choice, loads the language, saves the settings and refreshes the alarm view.
 */
using LocalPlayerV2.ViewModel;
using Sylevex.MVVM.Common;
using Sylevex.Plugin.VideoClipPlugin;
using Sylevex.UI;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LocalPlayerV2.View
{
    /// <summary>
    /// TitleMenuView.xaml 的交互逻辑
    /// </summary>
    public partial class TitleMenuView : UserControl
    {
        public ICommand ControlAction { get; set; }

        public static readonly DependencyProperty IsMaxWindowProperty =
            DependencyProperty.Register(
            nameof(IsMaxWindow),
            typeof(bool),
            typeof(TitleMenuView),
            new PropertyMetadata(false));
        public bool IsMaxWindow
        {
            get { return (bool)GetValue(IsMaxWindowProperty); }
            set { SetValue(IsMaxWindowProperty, value); }
        }

        public TitleMenuView()
        {
            InitializeComponent();
            // Being its own DataContext lets the XAML bind directly to LanguageNames and
            // IsMaxWindow.
            this.DataContext = this;
            var languages = StaticContext.ApplicationContext.CommonSettingInfo.LanguageList;
            LanguageNames = new ObservableCollection<LanguageInfoViewModel>();
            foreach (var item in languages)
            {
                // Only the entry equal to the saved language starts checked, and every entry
                // shares the UpdateLanguage command.
                LanguageInfoViewModel languageInfoViewModel = new LanguageInfoViewModel()
                {
                    Check = item == StaticContext.ApplicationContext.CommonSettingInfo.Language,
                    Name = item,
                    ClickCommand = new BaseCommand(UpdateLanguage)
                };
                // Owner points back at the entry itself; UpdateLanguage expects a
                // LanguageInfoViewModel as its parameter.
                languageInfoViewModel.Owner = languageInfoViewModel;
                LanguageNames.Add(languageInfoViewModel);
            }
        }

        /// <summary>
        /// Makes the choice exclusive by unchecking every other entry. It then writes the language
        /// to settings before Save so that the new name is persisted, and finally calls
        /// UpdateAlarm.
        /// </summary>
        void UpdateLanguage(object obj)
        {
            var languageInfo = obj as LanguageInfoViewModel;
            if (languageInfo != null)
            {
                // A click that leaves the entry unchecked applies nothing.
                if (!languageInfo.Check)
                {
                    return;
                }
                foreach (var item in LanguageNames)
                {
                    if (item != languageInfo)
                    { 
                        item.Check = false;
                    }
                    else
                    {
                        item.Check = true;
                    }
                }
            }
            StaticContext.ApplicationContext.CommonSettingInfo.Language = languageInfo.Name;
            LanguageManager.LoadLanguage(languageInfo.Name);
            StaticContext.ApplicationContext.Save();
            StaticContext.BlackBoxView.UpdateAlarm();
        }

        public static readonly DependencyProperty LanguageNamesProperty =
            DependencyProperty.Register(
            nameof(LanguageNames),
            typeof(ObservableCollection<LanguageInfoViewModel>),
            typeof(TitleMenuView),
            new PropertyMetadata(null));
        public ObservableCollection<LanguageInfoViewModel> LanguageNames
        {
            get { return (ObservableCollection<LanguageInfoViewModel>)GetValue(LanguageNamesProperty); }
            set { SetValue(LanguageNamesProperty, value); }
        }

        /// <summary>
        /// Each time the submenu opens, the check marks are reset to the saved language, undoing
        /// any marks a click left behind.
        /// </summary>
        private void MenuItem_SubmenuOpened(object sender, RoutedEventArgs e)
        {
            foreach (var item in LanguageNames)
            {
                item.Check = item.Name == StaticContext.ApplicationContext.CommonSettingInfo.Language;
            }
        }

        /// <summary>
        /// Only menu items whose DataContext is a language entry become checkable and checked.
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            var menuItem = e.OriginalSource as MenuItem;
            if (menuItem == null)
            {
                return;
            }
            if (menuItem.DataContext is LanguageInfoViewModel)
            {
                menuItem.IsCheckable = true;
                menuItem.IsChecked = true;
            }
        }

        private void PathButton_Click(object sender, RoutedEventArgs e)
        {
            settingMenuItem.IsSubmenuOpen = true;
        }

        private void MenuItem_Click_1(object sender, RoutedEventArgs e)
        {
            // Each opening builds a new SettingViewModel over the shared application context and
            // shows it modally over the main window.
            SettingView settingView = new SettingView(new SettingViewModel(StaticContext.ApplicationContext));
            settingView.Owner = StaticContext.MainWindow;
            settingView.ShowDialog();
        }

        private void menuItemOpenFile_Click(object sender, RoutedEventArgs e)
        {
            // The file and folder handlers do nothing unless the main window is a MainWindow; both
            // pass null to the file tree.
            if (StaticContext.MainWindow is MainWindow)
            {
                var mainWindow = StaticContext.MainWindow as MainWindow;
                mainWindow.VideoGrid.FileTreeGrid.OpenFile(null);
            }
        }

        private void menuItemOpenDialog_Click(object sender, RoutedEventArgs e)
        {
            if (StaticContext.MainWindow is MainWindow)
            {
                var mainWindow = StaticContext.MainWindow as MainWindow;
                mainWindow.VideoGrid.FileTreeGrid.OpenFolder(null);
            }
        }

        private void Menu_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Marking the double-click handled stops it from bubbling past the menu.
            e.Handled = true;
        }

        private void MenuItem_Click_2(object sender, RoutedEventArgs e)
        {
            AboutWindow aboutWindow = new AboutWindow();
            aboutWindow.Owner = StaticContext.MainWindow;
            aboutWindow.ShowDialog();
        }

        private void menuItemTamper_Click(object sender, RoutedEventArgs e)
        {
            new ToolsWindow { Owner = StaticContext.MainWindow }.ShowDialog();
        }

        private void menuItemClipTasks_Click(object sender, RoutedEventArgs e)
        {
            // The clip plugin is created on first use and reused after that; its language is set
            // again before each show.
            StaticContext.VideoClip ??= new VideoClipPlugin();
            StaticContext.VideoClip.SetLanguage(StaticContext.ApplicationContext.CommonSettingInfo.Language);
            StaticContext.VideoClip.ShowClipTaskWindow(StaticContext.MainWindow, StaticContext.ServiceLocator.ClipSourceService);
        }
    }
}
