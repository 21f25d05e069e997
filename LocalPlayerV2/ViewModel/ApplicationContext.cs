/*
 * Program settings saved as indented JSON beside the executable: Load reads the file or falls back
 * to defaults, Save writes the whole object back, and each settings group starts from default
 * values so sections missing from the file keep usable values.
 */
using LocalPlayerV2.View;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace LocalPlayerV2.ViewModel
{
    /// <summary>
    /// 程序设置（程序目录下的 ApplicationContext.json）
    /// </summary>
    public class ApplicationContext
    {
        public static string DefaultPath => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ApplicationContext.json");

        public CommonSettingInfo CommonSettingInfo { get; set; } = new CommonSettingInfo();

        public MapSettingInfo MapSettingInfo { get; set; } = new MapSettingInfo();

        public KeySettingInfo KeySettingInfo { get; set; } = new KeySettingInfo();

        /// <summary>
        /// 读取设置，文件不存在或无法读取时为默认值
        /// </summary>
        public static ApplicationContext Load(string path = null)
        {
            path = path ?? DefaultPath;
            try
            {
                if (File.Exists(path))
                {
                    // Replace makes lists from the file take the place of the default instances
                    // instead of being added to them; a file holding just null also gives
                    // defaults.
                    return JsonConvert.DeserializeObject<ApplicationContext>(File.ReadAllText(path), new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace }) ?? new ApplicationContext();
                }
            }
            catch (Exception ex)
            {
                // A read or parse error is only logged; the defaults returned are what the next
                // Save writes over the file.
                Sylevex.Frame.Interface.LogHelper.ErrorLog(ex);
            }
            return new ApplicationContext();
        }

        public void Save(string path = null)
        {
            File.WriteAllText(path ?? DefaultPath, JsonConvert.SerializeObject(this, Formatting.Indented));
        }
    }

    public class CommonSettingInfo
    {
        /// <summary>
        /// Any Chinese UI culture, such as zh-TW, defaults to zh-cn; every other culture to en-us.
        /// </summary>
        public string Language { get; set; } = CultureInfo.CurrentUICulture.Name.StartsWith("zh", StringComparison.OrdinalIgnoreCase) ? "zh-cn" : "en-us";

        /// <summary>
        /// Filled at startup and never written to the file.
        /// </summary>
        [JsonIgnore]
        public IEnumerable<string> LanguageList { get; set; }

        public string CapturePath { get; set; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Capture");

        public string ClipPath { get; set; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Clip");

        /// <summary>
        /// 温度单位 0 °C，1 °F
        /// </summary>
        public int TemperatureMode { get; set; }

        public List<string> PlaySourceList { get; set; } = new List<string>();
    }

    public class MapSettingInfo
    {
        /// <summary>
        /// 访问模式 0 在线，1 在线和缓存，2 缓存
        /// </summary>
        public int MapModel { get; set; }

        /// <summary>
        /// 地图类型 0高德 ，1谷歌， 2OsmMap
        /// </summary>
        public int MapType { get; set; }
    }

    public class KeySettingInfo
    {
        public List<KeyInfo> KeyInfos { get; set; } = new List<KeyInfo>();
    }
}
