/*
 * Hosts one map control inside the view's MapGrid and lets other code re-center it, draw a moving
 * marker or lines, and switch its tile provider or access mode. The control and the last known
 * center are static, so every MapView instance and the static UpdateMap act on the control that
 * the most recent constructor created. The provider is chosen per language from setting.ini, which
 * getMapSetting reads. The constructor must load those settings and set the provider language
 * before Init builds the control. Methods that may be called off the UI thread queue their map
 * work through the Dispatcher.
 */
using GMap.NET;
using GMap.NET.MapProviders;
using Welvilia.Map;
using Sylevex.MVVM.Common;
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace LocalPlayerV2.View
{
    /// <summary>
    /// MapView.xaml 的交互逻辑
    /// </summary>
    public partial class MapView : UserControl
    {
        public MapView()
        {
            InitializeComponent();
            getMapSetting();

            // Fixed starting center. It is used until UpdateCenterPosition or a user pan replaces
            // it.
            m_defaultCentPoint = new PointLatLng(39.923518, 116.539009);

            UpdateLanguageType();
            // Init reads this.GMap, which depends on the Mapcn and Mapen values loaded by
            // getMapSetting above, so it has to run last.
            Init();
        }

        /// <summary>
        /// true disposes the shared control outright; the default false calls Reset on it instead
        /// and leaves the object in place.
        /// </summary>
        public void Dispose(bool isDispose = false)
        {
            if (isDispose)
                mapControl.Dispose();
            else
                mapControl.Reset();
        }
        static MapControl mapControl;
        static PointLatLng m_defaultCentPoint;

        public void UpdateCenterPosition(PointLatLng PointLatLng)
        {
            // A zero latitude or a zero longitude is treated as no fix and ignored, so (0, 116.5)
            // is dropped as well as (0, 0).
            if (PointLatLng.Lat == 0 || PointLatLng.Lng == 0) { return; }
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                mapControl.Position = PointLatLng;
            }));
            // Stored at once, before the queued UI update runs, so an UpdateMap call in between
            // still re-centers on this point.
            m_defaultCentPoint = PointLatLng;
        }
        public void AddMoveMark(PointLatLng PointLatLng, double angle)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                mapControl.AddMoveMark(PointLatLng, angle);
            }));
        }
        public void AddLine(IEnumerable<PointLatLng> latlngs)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                mapControl.AddLines(latlngs);
            }));
        }

        /// <summary>
        /// Only an exact en-us setting selects English labels; any other value, including other
        /// English variants, selects Simplified Chinese.
        /// </summary>
        public static void UpdateLanguageType()
        {
            if (StaticContext.ApplicationContext.CommonSettingInfo.Language == "en-us")
                GMapProvider.Language = LanguageType.English;
            else
                GMapProvider.Language = LanguageType.ChineseSimplified;
        }

        /// <summary>
        /// 地图类型 0高德 ，1谷歌， 2OsmMap
        /// </summary>
        private static int Mapcn { get; set; }
        private static int Mapen { get; set; }
        static IniAccess iniAccess;
        private static void getMapSetting()
        {
            iniAccess = new IniAccess(System.AppDomain.CurrentDomain.BaseDirectory + "\\" + "setting.ini");
            // When a key is missing, the Chinese setting falls back to 0 and the English one to 2.
            Mapcn = iniAccess.ReadValue("Map", "mapType_cn", 0); 
            Mapen = iniAccess.ReadValue("Map", "mapType_en", 2);
            
        }

        /// <summary>
        /// 更改地图以及地图访问模式
        /// </summary>
        public static void UpdateMap()
        {
            getMapSetting();
            // MapType 1 forces server-only access; any other value keeps the mode the control's
            // manager already uses.
            AccessMode accMode = StaticContext.ApplicationContext.MapSettingInfo.MapType == 1
                ? AccessMode.ServerOnly
                : mapControl.Manager.Mode;
            GMapProvider mapType = AMap.Instance;
            // Unlike UpdateLanguageType, this test counts any language string that contains en-us
            // as English. Values other than 1 or 2 fall to the default branch.
            switch (StaticContext.ApplicationContext.CommonSettingInfo.Language.Contains("en-us") ? Mapen : Mapcn)
            {
                case 1:
                    mapType = GMapProviders.GoogleMap;
                    // A referer is filled in only when the provider has none, so a value set
                    // elsewhere is kept.
                    if (mapType.RefererUrl == "")
                        mapType.RefererUrl = @"https://maps.google.com/";
                    break;
                case 0:
                default:
                    mapType = AMap.Instance;
                    if (mapType.RefererUrl == "")
                        mapType.RefererUrl = @"https://ditu.ampa.com/";
                    break;
                case 2:
                    mapType = GMapProviders.OpenStreetMap;
                    if (mapType.RefererUrl == "")
                        mapType.RefererUrl = @"http://mapapi.poloha.net";
                    break;
            }
            mapControl.UpdateMap(mapType, accMode);
            // Re-applies the saved center, which OnPositionChanged keeps current, so switching
            // providers does not lose the view.
            mapControl.Position = m_defaultCentPoint;
        }

        /// <summary>
        /// 初始化地图类型
        /// </summary>
        public GMapProvider GMap
        {
            get
            {
                // Uses the same provider mapping as UpdateMap but skips the referer setup; Init
                // uses it to build the first control.
                return GetMap(StaticContext.ApplicationContext.CommonSettingInfo.Language.Contains("en-us") ? Mapen : Mapcn);
            }
        }

        /// <summary>
        /// 初始化访问模式
        /// </summary>
        public AccessMode GMapAccessModel
        {
            get
            {
                return GetMapAccessModel(StaticContext.ApplicationContext.MapSettingInfo.MapModel);
            }
        }

        #region 地图切换

        private GMapProvider GetMap(int mapType)
        {
            switch (mapType)
            {
                case 1: return GMapProviders.GoogleMap;
                case 0:
                default: return AMap.Instance;
                case 2: return GMapProviders.OpenStreetMap;
            }
        }
        #endregion

        #region 访问模式选择

        /// <summary>
        /// 0 maps to server only, 1 to server plus cache, and 2 or any unknown value to cache only.
        /// </summary>
        private AccessMode GetMapAccessModel(int mapModel)
        {
            switch (mapModel)
            {
                case 0: return AccessMode.ServerOnly;
                case 1: return AccessMode.ServerAndCache;
                case 2:
                default: return AccessMode.CacheOnly;
            }
        }
        #endregion
        private void Init()
        {
			// Replaces the static control, so the control from an earlier MapView is no longer the
			// one these methods act on.
			mapControl = new MapControl(this.GMap, GMapAccessModel);
			mapControl.LoadMapControl(MapGrid);
			mapControl.Position = m_defaultCentPoint ;

            mapControl.OnMapZoomChanged += MapControl_OnMapZoomChanged;
            mapControl.OnPositionChanged += MapControl_OnPositionChanged;
        }

        /// <summary>
        /// Tracks user panning so the viewed center survives a later UpdateMap.
        /// </summary>
        private void MapControl_OnPositionChanged(PointLatLng point)
        {
            m_defaultCentPoint = mapControl.Position;
        }

        private void MapControl_OnMapZoomChanged()
        {

        }
    }
}
