// Stand-in for GMap.NET (not served): the types the player names, without tiles or map servers.
// A provider only keeps its name and referer; the map access mode is kept by GMaps.
namespace GMap.NET
{
    /// <summary>
    /// 经纬度
    /// </summary>
    public struct PointLatLng
    {
        public PointLatLng(double lat, double lng)
        {
            Lat = lat;
            Lng = lng;
        }

        public double Lat { get; set; }

        public double Lng { get; set; }

        public bool IsEmpty => Lat == 0 && Lng == 0;
    }

    public enum AccessMode
    {
        ServerOnly,
        ServerAndCache,
        CacheOnly
    }

    public enum LanguageType
    {
        English,
        ChineseSimplified
    }

    /// <summary>
    /// 地图访问管理
    /// </summary>
    public class GMaps
    {
        public AccessMode Mode { get; set; } = AccessMode.ServerAndCache;
    }
}

namespace GMap.NET.MapProviders
{
    /// <summary>
    /// 地图提供者
    /// </summary>
    public class GMapProvider
    {
        public GMapProvider(string name)
        {
            Name = name;
        }

        public static LanguageType Language { get; set; }

        public string Name { get; }

        public string RefererUrl { get; set; } = "";
    }

    public static class GMapProviders
    {
        public static GMapProvider GoogleMap { get; } = new GMapProvider("GoogleMap");

        public static GMapProvider OpenStreetMap { get; } = new GMapProvider("OpenStreetMap");
    }
}
