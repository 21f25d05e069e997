/*
 * Splits the channels of a folder or disk recording into pages so that the player works on one
 * page at a time. SetPage opens the source through AvkernelInterport and reads the JSON list of
 * channels with their widths and heights. It keeps the requested channels and sizes each page from
 * their average pixel area, then fills m_pageChannelDic. PlayCurrentPage, NextPage and LastPage
 * read that map and call SetNoneDecoder on the player handle HPlay, so SetPage must run before any
 * of them. The classes at the end describe the JSON envelope and the open-path response, and a
 * holder for video-wall data.
 */
using LocalPlayerV2.ViewModel;
using Newtonsoft.Json;
using Sylevex.AvkernelCsharp;
using Sylevex.Frame.Interface;
using Sylevex.Frame.Interface.Enum;
using Sylevex.MVVM.Common;
using Sylevex.UI;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using DialogResult = System.Windows.Forms.DialogResult;
using Path = System.IO.Path;
using Point = System.Windows.Point;

namespace LocalPlayerV2.View
{
    /// <summary>
    /// 分页缓存类
    /// </summary>
    public class PlayCache
    {
        #region 数据
        /// <summary>
        /// 当前是否是最后一页
        /// </summary>
        public bool IsLastPage
        {
            get
            {
                // Before SetPage runs, m_totalPage is 1 and the page is 0, so a one-page cache
                // counts as both the first and the last page.
                return m_CurrentPage == m_totalPage - 1;
            }
        }

        /// <summary>
        /// 当前是否是第一页
        /// </summary>
        public bool IsFirstPage
        {
            get
            {
                return m_CurrentPage == 0;
            }
        }

        /// <summary>
        /// 是否有多页
        /// </summary>
        public bool MorePage
        {
            get
            {
                return m_totalPage > 1;
            }
        }

        /// <summary>
        /// 当前页
        /// </summary>
        public int CurrentPage
        {
            get
            {
                return m_CurrentPage;
            }
        }

        /// <summary>
        /// 总页数
        /// </summary>
        public int TotalPage
        {
            get
            {
                return m_totalPage;
            }
        }

        public int PageChannels
        {
            get
            {
                // File sources always report one channel per page, whatever the page map holds.
                if (m_playData.SourceType == PlayFileTypeEnum.File)
                {
                    return 1;
                }
                if (!MorePage)
                { 
                    // On a single page this is the number of channels actually stored, which can
                    // be below the page capacity: 3 channels with a capacity of 16 give 3. It
                    // gives 0 if SetPage has not filled page 0.
                    return m_pageChannelDic.TryGetValue(0, out var firstPage) ? firstPage.Count : 0;
                }
                return m_pageChannels;
            }
        }

        /// <summary>
        /// 播放数据源
        /// </summary>
        private PlayDataSourceBase m_playData;

        /// <summary>
        /// 总页数
        /// </summary>
        private int m_totalPage = 1;

        /// <summary>
        /// 每一页几个通道
        /// </summary>
        private int m_pageChannels = 1;

        /// <summary>
        /// 分页信息
        /// </summary>
        private Dictionary<int, List<int>> m_pageChannelDic;

        /// <summary>
        /// 当前页
        /// </summary>
        private int m_CurrentPage;
        #endregion

        /// <summary>
        /// Only stores the source; the page map stays empty and the page count and capacity stay at
        /// 1 until SetPage runs.
        /// </summary>
        public PlayCache(PlayDataSourceBase playDataSourceBase)
        {
            m_playData = playDataSourceBase;
            m_pageChannelDic = new Dictionary<int, List<int>>();
            m_CurrentPage = 0;
        }

        /// <summary>
        /// Only Dialog and Disk sources are paged; any other SourceType leaves the defaults. If the
        /// open or the search fails, the page state is left unchanged. The page map is filled with
        /// Dictionary.Add, so running this twice on one instance throws on the duplicate page 0
        /// key.
        /// </summary>
        public void SetPage()
        {
            switch (m_playData.SourceType)
            {
                case PlayFileTypeEnum.Dialog:
                    {
                        var ret = AvkernelInterport.OpenDir(((PlayDialogModel)m_playData.PlayModel).DialogPath, true);
                        if (ret.Item1)
                        {
                            // Item1 of the returned tuple is the success flag, Item2 the handle to
                            // close, and Item3 the JSON text holding the channel list and sizes.
                            var avapiResponseJsonBase = JsonConvert.DeserializeObject<AvapiResponseJsonBase<AvapiOpenPathResponseModel>>(ret.Item3);
                            var result = GetNeedPlayChannleInfo(avapiResponseJsonBase, ((PlayDialogModel)m_playData.PlayModel).Channels);
                            SetPage(result.Item1, result.Item2, result.Item3);
                            AvkernelInterport.NAV_Close(ret.Item2);
                        }
                        break;
                    }
                case PlayFileTypeEnum.Disk:
                    {
                        var diskModel = (PlayDiskModel)m_playData.PlayModel;
                        var ret = AvkernelInterport.OpenN9MDisk2(diskModel.DialogPath, 1, 7);
                        if (ret.Item1)
                        {
                            // The disk is searched for the day of StartTime, and the search
                            // result, not the open result, supplies the channel JSON.
                            var searchRet = AvkernelInterport.SearchDiskDay(ret.Item2, diskModel.StartTime, diskModel.DialogPath, true);
                            if (searchRet.Item1)
                            {
                                var avapiResponseJsonBase = JsonConvert.DeserializeObject<AvapiResponseJsonBase<AvapiOpenPathResponseModel>>(searchRet.Item3);
                                var result = GetNeedPlayChannleInfo(avapiResponseJsonBase, diskModel.Channels);
                                SetPage(result.Item1, result.Item2, result.Item3);
                            }
                            // The disk handle is closed whether or not the search succeeded.
                            AvkernelInterport.NAV_Close(ret.Item2);
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// 获取需要播放该通道信息
        /// </summary>
        /// <param name="avapiResponseJsonBase"></param>
        /// <param name="channels"></param>
        private Tuple<List<int>, List<int>, List<int>> GetNeedPlayChannleInfo(AvapiResponseJsonBase<AvapiOpenPathResponseModel> avapiResponseJsonBase, List<int> channels)
        {
            // Builds three parallel lists (channel, width, height) in the order of the requested
            // channels, ready for the private SetPage.
            List<int> widths = new List<int>();
            List<int> heights = new List<int>();
            List<int> playChannels = new List<int>();
            // -100 can never equal a 0-based channel, so the first requested channel is always
            // kept.
            int lastChannel = -100;
            for (int i = 0; i < channels.Count; i++)
            {
                // Requested channels are 1-based, while the response uses 0-based numbers: request
                // 3 is looked up as channel 2.
                int ch = channels[i] - 1;
                // If the channel is missing from the response, FindIndex returns -1 and the Width
                // lookup below throws ArgumentOutOfRangeException.
                int index = avapiResponseJsonBase.Response.Channel.FindIndex(p => p == ch);
                int w = avapiResponseJsonBase.Response.Width[index];
                int h = avapiResponseJsonBase.Response.Height[index];
                // Only back-to-back repeats are dropped: [1,1,2] becomes [0,1], but [1,2,1]
                // becomes [0,1,0].
                if (ch != lastChannel)
                {
                    lastChannel = ch;
                    widths.Add(w);
                    heights.Add(h);
                    playChannels.Add(ch);
                }
            }

            return new Tuple<List<int>, List<int>, List<int>>(playChannels, widths, heights);
        }

        private void SetPage(List<int> channels, List<int> widths, List<int> heights)
        {
            // Lists of unequal length leave the page state untouched.
            if (channels.Count != widths.Count || widths.Count != heights.Count)
            {
                return;
            }
            // An empty channel list passes the length check and then reaches size / 0, which
            // throws DivideByZeroException.
            long size = 0;
            for (int i = 0; i < channels.Count; i++)
            {
                // The product is computed in int before it is added to the long total.
                size += widths[i] * heights[i];
            }
            // Example: 1920x1080 and 1280x720 give (2073600 + 921600) / 2 = 1497600. That is at
            // most 1920*1080, so a 64-bit process gets 9 channels per page.
            long averageSize = size / channels.Count;
            m_pageChannels = GetPageChannels(averageSize);
            // Example: 20 channels at 9 per page give Ceiling(2.22) = 3 pages.
            m_totalPage = (int)Math.Ceiling(channels.Count * 1.0 / m_pageChannels);
            if (m_totalPage == 1)
            {
                // A single page stores the caller's list itself rather than a copy.
                m_pageChannelDic.Add(0, channels);
                return;
            }
            for (int i = 0; i < m_totalPage; i++)
            {
                List<int> pageChannelList = new List<int>();
                // The last page is cut at the list end: with 20 channels at 9 per page, page 2
                // takes indexes 18 and 19.
                int pageEnd = (i + 1) * m_pageChannels > channels.Count ? channels.Count : (i + 1) * m_pageChannels;
                for (int j = i * m_pageChannels; j < pageEnd; j++)
                {
                    pageChannelList.Add(channels[j]);
                }
                m_pageChannelDic.Add(i, pageChannelList);
            }
        }


        /// <summary>
        /// Reads setting.ini from the application base directory. If debug/limitpage is false, the
        /// capacity is 16 whatever the resolution; if the key is absent, it defaults to true and
        /// the capacity follows the process bitness.
        /// </summary>
        private int GetPageChannels(long size)
        {
            string appPath = AppDomain.CurrentDomain.BaseDirectory;
            string iniPath = Path.Combine(new string[] { appPath }) + "\\setting.ini";
            IniAccess iniAccess = new IniAccess(iniPath);
            bool limit = iniAccess.ReadValue("debug", "limitpage", true);
            if (!limit)
            {
                return 16;
            }
            if (Environment.Is64BitProcess)
            {
                return GetPageChannelsX64(size);
            }
            return GetPageChannelsX86(size);
        }

        /// <summary>
        /// Compares the average area with common resolutions. Up to 1280*720 it allows 16 channels,
        /// up to 1920*1080 it allows 9, up to 2560*1944 it allows 4, and above that 2. Each branch
        /// overwrites the initial 1.
        /// </summary>
        private int GetPageChannelsX64(long size)
        { 
            int pageChannel = 1;
            if (size <= 352 * 288)
            {
                pageChannel = 16;
            }
            else if (size <= 704 * 576)
            {
                pageChannel = 16;
            }
            else if (size <= 1280 * 720)
            {
                pageChannel = 16;
            }
            else if (size <= 1920 * 1080)
            {
                pageChannel = 9;
            }
            else if (size <= 2560 * 1944)
            {
                pageChannel = 4;
            }
            else
            {
                pageChannel = 2;
            }
            return pageChannel;
        }

        /// <summary>
        /// The 32-bit table is stricter: 16, 9, 6, 4 and 2 channels for the same thresholds, and 1
        /// channel above 2560*1944.
        /// </summary>
        private int GetPageChannelsX86(long size)
        {
            int pageChannel = 1;
            if (size <= 352 * 288)
            {
                pageChannel = 16;
            }
            else if (size <= 704 * 576)
            {
                pageChannel = 9;
            }
            else if (size <= 1280 * 720)
            {
                pageChannel = 6;
            }
            else if (size <= 1920 * 1080)
            {
                pageChannel = 4;
            }
            else if (size <= 2560 * 1944)
            {
                pageChannel = 2;
            }
            else
            {
                pageChannel = 1;
            }

            return pageChannel;
        }

        /// <summary>
        /// 播放当前页码
        /// </summary>
        public void PlayCurrentPage()
        {
            // Leaves the current page alone and passes flag 1 to SetNoneDecoder for the channels
            // of every other page.
            foreach (var item in m_pageChannelDic)
            {
                if (item.Key != m_CurrentPage)
                {
                    AvkernelInterport.SetNoneDecoder(m_playData.HPlay, item.Value.ToArray(), 1);
                }
            }
        }

        /// <summary>
        /// 下一页
        /// </summary>
        public void NextPage()
        {
            // On the last page, or when only one page exists, nothing happens.
            if (m_CurrentPage == m_totalPage - 1)
            {
                return;
            }
            var channels = m_pageChannelDic[m_CurrentPage];
            var targetChannels = m_pageChannelDic[m_CurrentPage + 1];
            // The next page is passed flag 0 before the current page is passed flag 1, and only
            // then does the page index advance.
            AvkernelInterport.SetNoneDecoder(m_playData.HPlay, targetChannels.ToArray(), 0);
            AvkernelInterport.SetNoneDecoder(m_playData.HPlay, channels.ToArray(), 1);
            m_CurrentPage += 1;
        }

        /// <summary>
        /// 上一页
        /// </summary>
        public void LastPage()
        {
            // Despite its name this moves to the previous page, using the same flag order as
            // NextPage.
            if (m_CurrentPage == 0)
            {
                return;
            }
            var channels = m_pageChannelDic[m_CurrentPage];
            var targetChannels = m_pageChannelDic[m_CurrentPage - 1];
            AvkernelInterport.SetNoneDecoder(m_playData.HPlay, targetChannels.ToArray(), 0);
            AvkernelInterport.SetNoneDecoder(m_playData.HPlay, channels.ToArray(), 1);
            m_CurrentPage -= 1;
        }
    }

    /// <summary>
    /// Channel, Height and Width are parallel per-file lists; GetNeedPlayChannleInfo reads all
    /// three at the index where Channel matches.
    /// </summary>
    public class AvapiOpenPathResponseModel
    {
        /// <summary>
        /// 总共文件数
        /// </summary>
        public int FileCount { get; set; }
        /// <summary>
        /// 每个文件对应的通道
        /// </summary>
        public List<int> Channel { get; set; }
        /// <summary>
        /// 每个文件对应的高度
        /// </summary>
        public List<int> Height { get; set; }
        /// <summary>
        /// 每个文件对应的宽度
        /// </summary>
        public List<int> Width { get; set; }
    }

    /// <summary>
    /// Generic envelope for the JSON returned by AvkernelInterport: a function name plus a typed
    /// payload.
    /// </summary>
    public class AvapiResponseJsonBase<T>
    {
        /// <summary>
        /// 函数名
        /// </summary>
        public string Key { get; set; }
        /// <summary>
        /// 返回数据
        /// </summary>
        public T Response { get; set; }
    }

    /// <summary>
    /// Pairs a play state with video walls keyed by an int.
    /// </summary>
    public class VideoWallUserData
    { 
        public PlayStateEnum PlayState { get; set; }

        public Dictionary<int, VideoWall> VideoWallData { get; set; }
    }
}
