/*
 * Finds and swaps per-language XAML resource dictionaries. The static constructor points
 * languageUri at "/<assembly name>;component/lang". GetAllLanguages lists the language names from
 * a "lang" folder on disk next to the application. LoadLanguage replaces any merged dictionary
 * loaded from the same folder with the requested one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

namespace Sylevex.Plugin.VideoClipPlugin
{
    public class LanguageManager
    {
        public static Uri languageUri { get; set; } = new Uri("/lang", UriKind.Relative);
        static LanguageManager()
        {
            // ScopeName is the module file name, so stripping ".dll" leaves the assembly name that
            // the component URI needs.
            var pluginName = typeof(LanguageManager).Assembly.ManifestModule.ScopeName.Replace(".dll","");
            languageUri = new Uri("/"+ pluginName+";component/lang", UriKind.Relative);
        }

        public static IEnumerable<string> GetAllLanguages()
        {
            // Only the last path segment, "lang", is kept, so the search happens on disk under the
            // base directory and not inside the assembly resources.
            var name = Path.GetFileName(languageUri.OriginalString);
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name);
            // Returns null, not an empty sequence, when the folder is missing.
            if (!Directory.Exists(path))
                return null;
            var files = Directory.GetFiles(path, "*.xaml");
            return files?.Select(p => Path.GetFileNameWithoutExtension(p));
        }

        public static void LoadLanguage(string languageName, FrameworkElement window = null)
        {
            ResourceDictionary languageDictionary = new ResourceDictionary();
            // Setting Source loads the dictionary at once. If loading throws, the zh-cn dictionary
            // is used instead.
            try
            {
                languageDictionary.Source = new Uri(languageUri.OriginalString + "/" + languageName + ".xaml", UriKind.Relative);
            }
            catch (Exception)
            {
                languageDictionary.Source = new Uri(languageUri.OriginalString + "/zh-cn.xaml", UriKind.Relative);
            }
            if (languageDictionary != null)
            {
                // Both this directory and the existing ones go through GetDirectoryName, so
                // separators match. Dictionaries without a Source give null and are kept.
                var directory = Path.GetDirectoryName(languageDictionary.Source.OriginalString);
                var dictionaries = window == null ? Application.Current.Resources.MergedDictionaries : window.Resources.MergedDictionaries;
                for (var i = 0; i < dictionaries.Count; i++)
                {
                    var value = Path.GetDirectoryName(dictionaries[i].Source?.OriginalString);
                    if (string.Compare(directory, value, true) == 0)
                    {
                        dictionaries.RemoveAt(i);
                        // Steps back after RemoveAt so the element shifted into slot i is not
                        // skipped.
                        i--;
                    }
                }
                // The new dictionary is appended last, so its keys win over earlier merged
                // dictionaries.
                dictionaries.Add(languageDictionary);
            }
        }
    }
}
