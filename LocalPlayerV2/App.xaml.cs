/*
 * Starts the WPF application: configures log4net from log4net.config beside the executable, loads
 * the saved settings into StaticContext, fills the language list and loads the saved language,
 * then creates and shows the main window.
 */
using System;
using System.IO;
using System.Windows;
using LocalPlayerV2.View;
using LocalPlayerV2.ViewModel;
using Sylevex.Frame.Interface;

namespace LocalPlayerV2
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            log4net.Config.XmlConfigurator.Configure(new FileInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log4net.config")));
            StaticContext.ApplicationContext = ApplicationContext.Load();
            StaticContext.ApplicationContext.CommonSettingInfo.LanguageList = LanguageManager.GetAllLanguages();
            // Runs after Load because it reads the Language stored in the loaded settings.
            LanguageManager.LoadLanguage(StaticContext.ApplicationContext.CommonSettingInfo.Language, true);
            LogHelper.InfoLog("LocalPlayerV2 start");

            var mainWindow = new MainWindow();
            MainWindow = mainWindow;
            mainWindow.Show();
        }
    }
}
