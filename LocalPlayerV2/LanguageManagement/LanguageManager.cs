/*
 * Manages the UI language by merging a XAML resource dictionary from the lang folder into
 * application resources and overriding its strings with values from a matching INI file.
 * LoadLanguage drives the flow: it swaps the dictionary, calls LoadLanguageIni, which also sets
 * the shared INI accessor, overwrites matching keys, then raises LanguageChanged. UpdateLanguage
 * writes edited table rows back to the INI files through that same accessor and reloads the
 * current language, so LoadLanguage or LoadLanguageIni must have run first.
 */
using Sylevex.MVVM.Common;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;

namespace LocalPlayerV2
{
    public class LanguageManager
    {
        /// <summary>
        /// 语言文件路径
        /// </summary>
        public static Uri languageUri { get; set; } = new Uri("/lang", UriKind.Relative);

        public static string Section = "UserLanguage";
        private static DataTable dataTables;
        public static string currentLanguageName = "en-us";
        /// <summary>
        /// One dictionary instance is reused for every load; its Source is reassigned and it is
        /// added again to the merged dictionaries.
        /// </summary>
        private static ResourceDictionary langRd = new ResourceDictionary();
        /// <summary>
        /// Created by LoadLanguageIni and reused by UpdateLanguage for writes; null until a
        /// language INI has been loaded.
        /// </summary>
        private static LanguageInI defaultlanauage;
        public static event EventHandler<string> LanguageChanged;
        /// <summary>
        /// 获取所有语言类型
        /// </summary>
        /// <returns></returns>
        public static IEnumerable<string> GetAllLanguages()
        {
            // languageUri is /lang, so this yields the folder lang under the application base
            // directory. Each .xaml file name without its extension counts as a language, e.g.
            // zh-cn.xaml gives zh-cn. A missing folder returns null, not an empty sequence.
            var path = Path.GetFileName(languageUri.OriginalString);
            string uri = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path);
            if (!Directory.Exists(uri))
            {
                return null;
            }

            var names = Directory.GetFiles(uri, "*.xaml");
            if (names == null)
            {
                return null;
            }
            return names.Select(p => Path.GetFileNameWithoutExtension(p));
        }

        /// <summary>
        /// 获取当前语言
        /// </summary>
        /// <param name="languageName"></param>
        /// <returns></returns>
        public static List<LanguageManagerKeyValue> GetLanguageManagerKeyValues(string languageName)
        {
            List<LanguageManagerKeyValue> languageManagerKeyValues = new List<LanguageManagerKeyValue>();
            ResourceDictionary _langRd = new ResourceDictionary();
            _langRd.Source = new Uri(languageUri.OriginalString + "/" + languageName + ".xaml", UriKind.Relative);
            // Pairs the nth key with the nth value, so the result depends on Keys and Values
            // enumerating in the same order.
            foreach (var key in _langRd.Keys)
            {
                LanguageManagerKeyValue languageManagerKeyValue = new LanguageManagerKeyValue()
                {
                    key = key.ToString(),
                };
                languageManagerKeyValues.Add(languageManagerKeyValue);
            }
            int count = 0;
            foreach(var value in _langRd.Values)
            {
                languageManagerKeyValues[count].value = value.ToString();
                count++;
            }
            return languageManagerKeyValues;
        }

        /// <summary>
        /// 加载iniLang文件
        /// </summary>
        /// <param name="languageName"></param>
        public static Dictionary<string, string> LoadLanguageIni(string languageName)
        {
            // Each call creates a new accessor that replaces the shared one; the path is relative,
            // so it resolves against the current working directory.
            defaultlanauage = new LanguageInI(languageName,new Dictionary<string, string>(),Guid.NewGuid().ToString());
            string path = Path.Combine("lang", languageName + ".ini");
            return defaultlanauage.FromPath(path);
        }

        /// <summary>
        /// 编码格式转换
        /// </summary>
        /// <param name="src">原始编码</param>
        /// <param name="dst">目标编码</param>
        /// <param name="text">欲转换文字</param>
        /// <returns></returns>
        public static string EncodingConvert(Encoding src, Encoding dst, string text)
        {
            byte[] sbuffer = src.GetBytes(text);

            sbuffer = Encoding.Convert(src, dst, sbuffer);

            return dst.GetString(sbuffer);
        }

        public static void UpdateLanguage(DataTable dataTable)
        {
            dataTables = dataTable;
            // Expects the key in column 0 plus one column per language name. Each language cell is
            // written to lang/<column>.ini as the value for the row's key, e.g. a zh-cn column
            // updates lang/zh-cn.ini.
            foreach (DataRow row in dataTable.Rows)
            {
                int j = 0;
                foreach (DataColumn column in row.Table.Columns)
                {
                    // j also advances past the key column, so row[j] stays aligned with the column
                    // being visited.
                    if (column.ColumnName == "key")
                    {
                        j++;
                    }
                    else
                    {
                        string path = Path.Combine("lang", column.ColumnName + ".ini");
                        defaultlanauage.Write(Section,row[0].ToString(),row[j].ToString(),path);
                        j++;
                    }
                }
            }
            // Reloading the current language reapplies the INI overrides, so the edited text shows
            // at once.
            LoadLanguage(currentLanguageName);
        }

        /// <summary>
        /// Copies column 1 for en-us or column 2 for zh-cn into matching keys of the merged
        /// dictionary in the same folder. Any other language name changes nothing, and
        /// LanguageChanged fires only when that language is current.
        /// </summary>
        private static void update(DataTable dataTable, string languageName)
        {
            ResourceDictionary _langRd = new ResourceDictionary();
            try
            {
                _langRd.Source = new Uri(languageUri.OriginalString + "/" + languageName + ".xaml", UriKind.Relative);
            }
            catch (Exception)
            {
            }

            if (_langRd is not null)
            {
                string newLangPath = Path.GetDirectoryName(_langRd.Source.OriginalString);
                var mergedDicts = App.Current.Resources.MergedDictionaries;

                for (var i = 0; i < mergedDicts.Count; i++)
                {
                    string path = Path.GetDirectoryName(mergedDicts[i].Source.OriginalString);

                    if (string.Compare(newLangPath, path, true) == 0)
                    {
                        foreach (var row in dataTable.Rows)
                        {
                            foreach (var key in mergedDicts[i].Keys)
                            {
                                if (key.ToString() == (row as DataRow).ItemArray[0].ToString())
                                {
                                    switch (languageName)
                                    {
                                        case "en-us":
                                            mergedDicts[i][key] = (row as DataRow).ItemArray[1].ToString();
                                            break;

                                        case "zh-cn":
                                            mergedDicts[i][key] = (row as DataRow).ItemArray[2].ToString();
                                            break;
                                    }
                                }
                            }
                        }
                    }
                }

                if (currentLanguageName == languageName)
                {
                    LanguageChanged?.Invoke(null, languageName);
                }
            }
        }

        /// <summary>
        /// 加载语言
        /// </summary>
        /// <param name="languageName">语言缩写名称</param>
        public static void LoadLanguage(string languageName, bool isFirst = false)
        {
            try
            {
                // A missing or invalid dictionary throws here; the fallback loads en-us and also
                // stores en-us in the application's language setting.
                langRd.Source = new Uri(languageUri.OriginalString + "/" + languageName + ".xaml", UriKind.Relative);
                currentLanguageName = languageName;
            }
            catch (Exception)
            {
                langRd.Source = new Uri(languageUri.OriginalString + "/en-us" + ".xaml", UriKind.Relative);
                StaticContext.ApplicationContext.CommonSettingInfo.Language = "en-us";
                currentLanguageName = "en-us";
                languageName = "en-us";
            }

            if (langRd is not null)
            {
                string newLangPath = Path.GetDirectoryName(langRd.Source.OriginalString);
                var mergedDicts = Application.Current.Resources.MergedDictionaries;

                //加载ini
                Dictionary<string, string> dictLanguage = new Dictionary<string, string>();

                //移除旧的语言资源字典
                for (var i = 0; i < mergedDicts.Count; i++)
                {
                    // Removes each merged dictionary from the same folder as the new one, that is
                    // the earlier language; i-- keeps the loop from skipping the item that shifts
                    // into the freed slot. A dictionary without a Source yields a null directory
                    // and is kept.
                    string path = Path.GetDirectoryName(mergedDicts[i].Source?.OriginalString);
                    if (string.Compare(newLangPath, path, true) == 0)
                    {
                        mergedDicts.RemoveAt(i);
                        i--;
                    }
                }

                mergedDicts.Add(langRd);
                //加载ini文件
                dictLanguage = LoadLanguageIni(languageName);

                //替换当前的资源中的属性
                for (var j = 0; j < mergedDicts.Count; j++)
                {
                    // Overrides apply to each merged dictionary whose Source contains the language
                    // name; the keys are copied to a list first so the dictionary can be written
                    // during the loop.
                    if (mergedDicts[j].Source?.OriginalString.Contains(languageName) == true)
                    {
                        foreach (var key in mergedDicts[j].Keys.Cast<object>().ToList())
                        {
                            if (dictLanguage.ContainsKey(key.ToString()))
                            {
                                mergedDicts[j][key] = dictLanguage[key.ToString()];
                            }
                        }
                    }
                }

                //更新事件
                LanguageChanged?.Invoke(null, languageName);
            }
        }
    }
    public class LanguageManagerKeyValue
    {
        public string key { get; set; }
        public string value { get; set; }
    }
}
