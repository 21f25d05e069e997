using Newtonsoft.Json;
using System;

namespace LocalPlayerV2.View
{
    /// <summary>
    /// Key模型
    /// </summary>
    public class KeyModel
    {
        /// <summary>
        /// 摄像头ID
        /// </summary>
        [JsonProperty("ID")]
        public string KeyIndex { get; set; }

        /// <summary>
        /// 最后时间
        /// </summary>
        [JsonProperty("LastTime")]
        public string LastTime { get; set; }

        /// <summary>
        /// Key
        /// </summary>
        [JsonProperty("KeyData")]
        public string KeyData { get; set; }

        /// <summary>
        /// 0单路, 1 ID
        /// </summary>
        [JsonProperty("Type")]
        public int Type { get; set; }

        /// <summary>
        /// 预留
        /// </summary>
        [JsonProperty("Reserve")]
        public string Reserve { get; set; }
    }
}

namespace LocalPlayerV2.View
{
    /// <summary>
    /// 密钥信息
    /// </summary>
    public class KeyInfo
    {
        /// <summary>
        /// Plain holder with no JSON attributes, unlike KeyModel. Nothing here fills it or ties
        /// KeyType to IsSingleKey, so whoever builds an instance must set both consistently.
        /// </summary>
        public string KeyName { get; set; }

        public string KeyData { get; set; }

        public string KeyId { get; set; }

        public int KeyType { get; set; }

        /// <summary>
        /// 单路key
        /// </summary>
        public bool IsSingleKey { get; set; }
    }
}
