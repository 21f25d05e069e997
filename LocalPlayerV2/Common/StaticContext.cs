/*
 * Keeps process-wide state in static properties so windows and views share one application
 * context, main window, clip, panels and play source list, and adds helpers over it. Text lookups
 * read Application.Current.Resources, so they follow whatever language dictionary is merged in.
 * SetKey needs ApplicationContext assigned first, because it reads the key settings from it.
 */
using Sylevex.AvkernelCsharp;
using Sylevex.Plugin.Contract;
using LocalPlayerV2.ViewModel;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using LocalPlayerV2.View;
using LocalPlayerV2.View.UIView;

namespace LocalPlayerV2
{
    public static class StaticContext
    {
        public static ApplicationContext ApplicationContext { get; set; }
        public static Window MainWindow { get; set; }

        public static IVideoClip VideoClip { get; set; }
        public static EnviromentCurvePanel EnviromentCurvePanel { get; set; }
        public static BlackBoxView BlackBoxView { get; set; }
        public static IList<PlaySourceViewModel> PlaySorceList { get; set; }

        public static ServiceLocator ServiceLocator { get; } = new ServiceLocator();
        /// <summary>
        /// Returns the resource's ToString() when the key exists, otherwise defaultName; the
        /// overload below returns the key itself instead.
        /// </summary>
        public static string GetShowName(string key, string defaultName)
        {
            if (Application.Current.Resources.Contains(key))
            {
                return Application.Current.Resources[key].ToString();
            }
            else
            {
                return defaultName;
            }  
        }

        public static string GetShowName(string key)
        {
            if (Application.Current.Resources.Contains(key))
            {
                return Application.Current.Resources[key].ToString();
            }
            else
            {
                return key;
            }
        }

        /// <summary>
        /// Copies each configured key into a KeyInfoModel with KeyType fixed at 0, then clears the
        /// kernel's keys before passing it the new list.
        /// </summary>
        public static void SetKey()
        {
            List<KeyInfoModel> keyInfos = new List<KeyInfoModel>();
            foreach(var mKeyInfo in ApplicationContext.KeySettingInfo.KeyInfos)
            {
                keyInfos.Add(new KeyInfoModel()
                {
                    Id = mKeyInfo.KeyId,
                    Type = mKeyInfo.KeyType,
                    Key = mKeyInfo.KeyData,
                    KeyType = 0
                });
            }
            AvkernelInterport.ClearKey();
            AvkernelInterport.SetKey(keyInfos);
        }
        public static void LoadLanguage()
        {
            var info = CultureInfo.CurrentCulture;
            ResourceDictionary _langRd = null;
            try
            {
                // Culture names are lower-cased to match the file names, e.g. zh-CN loads
                // Lang\zh-cn.xaml; a load failure falls back to en-us.
                _langRd = Application.LoadComponent(new Uri(@"Lang\" + info.Name.ToLower() + ".xaml", UriKind.Relative)) as ResourceDictionary;
            }
            catch
            {
                _langRd = Application.LoadComponent(new Uri(@"Lang\en-us.xaml", UriKind.Relative)) as ResourceDictionary;
            }
            if (_langRd is not null)
            {
                // All merged dictionaries are dropped, not just an older language, so the new
                // language dictionary becomes the only one.
                if (Application.Current.Resources.MergedDictionaries.Count > 0)
                {
                    Application.Current.Resources.MergedDictionaries.Clear();
                }
                Application.Current.Resources.MergedDictionaries.Add(_langRd);
            }
        }

        public static BitmapImage FilePathConverterToBitmapImage(string filePath)
        {
            BitmapImage bitmapImage = new BitmapImage();
            // FileShare.ReadWrite allows opening a file that another process has open for writing;
            // copying the bytes into a MemoryStream lets the file close when the using block ends
            // while the image keeps its data.
            using (BinaryReader binaryReader = new BinaryReader(File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                FileInfo fileInfo = new FileInfo(filePath);
                byte[] bytes = binaryReader.ReadBytes((int)fileInfo.Length);
                bitmapImage.BeginInit();
                bitmapImage.StreamSource = new MemoryStream(bytes);
                bitmapImage.EndInit();
            }

            return bitmapImage;
        }
    }
}
