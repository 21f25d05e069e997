namespace LocalPlayerV2.Models
{
    /// <summary>
    /// 播放源
    /// </summary>
    public class PlaySource
    {
        /// <summary>
        /// 播放源路径
        /// </summary>
        public string SourcePath { get; set; }
    }
}
