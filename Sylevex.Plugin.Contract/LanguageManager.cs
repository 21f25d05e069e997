/*
 * Finds and loads a plugin's XAML language dictionaries, keyed on the assembly name taken from the
 * type's manifest module. GetAllLanguages lists language names by scanning a lang folder under the
 * application base directory on disk. LoadLanguage and GetResourceDirectory instead build relative
 * URIs of the form "/Name;component/lang/xx.xaml" into the assembly's resources. The first
 * LoadLanguage overload removes every merged dictionary from the same lang directory and appends
 * the new one. The second overload retargets the Source of an existing dictionary in place.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

namespace Sylevex.Plugin
{
    /// <summary>
    /// 语言资源类
    /// </summary>
    public class LanguageManager
    {
        #region 构造函数
        static LanguageManager() { }

        #endregion

        #region 方法成员

        /// <summary>
        /// 获取语言资源集合(依赖于特定文件夹，不存在时返回null)
        /// </summary>
        /// <param name="type">插件类型</param>
        /// <returns>语言名字集合</returns>
        /// <example>三种语言：zh-cn.xaml、en-us.xaml以及en-uk.xaml</example>
        public static IEnumerable<string> GetAllLanguages(Type type)
        {
            #region 获取插件dll的名称

            // ScopeName is the module file name, e.g. Foo.Plugin.dll gives Foo.Plugin; Replace is
            // case-sensitive and removes every ".dll" occurrence, not only a trailing one.
            string dllFileName = type.Assembly.ManifestModule.ScopeName.Replace(".dll", "");

            #endregion

            #region 获取资源文件所在的路径

            Uri rootFilePath = new Uri(String.Format("/{0};component/lang", dllFileName), UriKind.Relative);
            #endregion

            #region 获取语言文件夹路径

            // GetFileName of "/Name;component/lang" yields just "lang", so the folder scanned is
            // BaseDirectory\lang whatever type is passed.
            String fileName = System.IO.Path.GetFileName(rootFilePath.OriginalString);
            String path = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);

            #endregion

            #region 获取语言资源集合

            // A missing folder gives null rather than an empty sequence, so callers must check for
            // null.
            if (!System.IO.Directory.Exists(path))
            {
                return null;
            }

            string[] languageSource = System.IO.Directory.GetFiles(path, "*.xaml");

            if (languageSource == null)
            {
                return null;
            }
            // The projection is lazy and strips the extension, e.g. lang\en-us.xaml gives en-us.
            return languageSource.Select(p => { return System.IO.Path.GetFileNameWithoutExtension(p); });
            #endregion
        }

        /// <summary>
        /// 加载语言资源
        /// </summary>
        /// <param name="languageName">语言名字(如：zh-cn、en-us以及en-uk)</param>
        /// <param name="type">插件类型</param>
        /// <param name="window">目标元素(为空时加载到应用程序资源)</param>
        public static void LoadLanguage(string languageName, Type type, FrameworkElement window = null)
        {
            string dllFileName = type.Assembly.ManifestModule.ScopeName.Replace(".dll", "");
            Uri rootFilePath = new Uri(String.Format("/{0};component/lang", dllFileName), UriKind.Relative);
            var resourceDictionary = new ResourceDictionary();
            try
            {
                // Setting Source loads the dictionary at once, so an unknown language throws here
                // and falls back to en-us.xaml.
                resourceDictionary.Source = new Uri(rootFilePath.OriginalString + "/" + languageName + ".xaml", UriKind.Relative);
            }
            catch (Exception)
            {
                // If en-us.xaml also fails to load, the exception escapes to the caller.
                resourceDictionary.Source = new Uri(rootFilePath.OriginalString + "/" + "en-us.xaml", UriKind.Relative);
            }

            if (resourceDictionary != null)
            {
                // GetDirectoryName turns "/Name;component/lang/en-us.xaml" into
                // "\Name;component\lang", the key for matching existing dictionaries.
                string dir = System.IO.Path.GetDirectoryName(resourceDictionary.Source.OriginalString);
                // Without a target element the dictionary goes into application-wide resources,
                // which requires Application.Current to exist.
                var collection = window == null ? Application.Current.Resources.MergedDictionaries : window.Resources.MergedDictionaries;
                for (int i = 0; i < collection.Count; i++)
                {
                    // Dictionaries without a Source give a null directory and never match.
                    string _dir = System.IO.Path.GetDirectoryName(collection[i].Source?.OriginalString);
                    if (string.Compare(dir, _dir, true) == 0)
                    {
                        collection.RemoveAt(i);
                        // Stepping back keeps the index on the element that shifted into the
                        // removed slot, so adjacent matches are all removed.
                        i--;
                    }
                }
                // Appended last, so its keys override those of earlier merged dictionaries.
                collection.Add(resourceDictionary);
            }
        }

        /// <summary>
        /// 加载语言资源
        /// </summary>
        /// <param name="collection">语言字典集合</param>
        /// <param name="type">插件类型</param>
        /// <param name="language">语言名字</param>
        public static void LoadLanguage(System.Collections.ObjectModel.Collection<ResourceDictionary> collection, Type type, string language)
        {
            try
            {
                string dllFileName = type.Assembly.ManifestModule.ScopeName.Replace(".dll", "");
                // The backslash form matches what GetDirectoryName returns for existing sources,
                // e.g. "\Name;component\lang", and the comparison ignores case.
                string path = @"\" + dllFileName + ";component\\lang";

                for (int i = 0; i < collection.Count; i++)
                {
                    ResourceDictionary resource = collection[i];
                    string dir = System.IO.Path.GetDirectoryName(resource.Source?.OriginalString);
                    if (string.Compare(path, dir, true) == 0)
                    {
                        // Only the first match is retargeted and reloaded; if nothing matches, the
                        // collection is left unchanged.
                        resource.Source = new Uri(path + @"/" + language + ".xaml", UriKind.Relative);
                        break;
                    }
                }
            }
            catch (Exception)
            {

                // Load errors, such as an unknown language, are rethrown unchanged.
                throw;
            }
        }

        /// <summary>
        /// 获取语言目录
        /// </summary>
        /// <param name="language">语言</param>
        /// <returns>语言目录</returns>
        public static ResourceDictionary GetResourceDirectory(Type type, string language)
        {
            var resourceDictionary = new ResourceDictionary();

            string dllFileName = type.Assembly.ManifestModule.ScopeName.Replace(".dll", "");
            Uri rootFilePath = new Uri(String.Format("/{0};component/lang", dllFileName), UriKind.Relative);
            try
            {
                resourceDictionary.Source = new Uri(rootFilePath.OriginalString + "/" + language + ".xaml", UriKind.Relative);
            }
            catch (Exception)
            {
                // Unlike LoadLanguage, this falls back to zh-cn.xaml.
                resourceDictionary.Source = new Uri(rootFilePath.OriginalString + "/" + "zh-cn.xaml", UriKind.Relative);
            }

            // The dictionary is returned unattached, so the caller must merge it.
            return resourceDictionary;
        }
        #endregion

    }
}
