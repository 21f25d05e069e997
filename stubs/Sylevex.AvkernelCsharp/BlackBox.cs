// Stand-in for the maker's native video kernel (Sylevex.AvkernelCsharp.Implement): the black-box reader.
// The recorder's binary log format cannot be had: each black-box file is read as JSON of BlackBoxData
// ({"AlarmItems":[...],"VehicleItems":[...],"CanItems":[...],"AccItems":[...],"GpsItems":[...]}); the files' items are
// joined in order, a file that is not such JSON is skipped. UpdateCompleteCallback gets 0 when some file was read, else -1.
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace Sylevex.AvkernelCsharp.Implement
{
    /// <summary>
    /// CAN 数据类型
    /// </summary>
    public enum CanIDType
    {
        速度信号 = 1,
        转速信号 = 2,
        油门开度 = 3,
        左右转信号 = 4,
        左右转向灯开关 = 5,
        蓄电池电量 = 6,
    }

    public class AlarmItem
    {
        public int AlarmMainType { get; set; }

        public int AlarmSubType { get; set; }

        public string AlarmName { get; set; }

        public string Description { get; set; }

        public string StartTime { get; set; }

        public string EndTime { get; set; }
    }

    public class VehicleInfo
    {
        public int InfoType { get; set; }

        public int Valid { get; set; }

        public int Negative { get; set; }

        public double Value { get; set; }
    }

    public class VehicleItem
    {
        public string GenerateTime { get; set; }

        public List<VehicleInfo> Infos { get; set; }
    }

    public class CanValue
    {
        public int Id { get; set; }

        public double Value { get; set; }
    }

    public class CanItem
    {
        public string GenerateTime { get; set; }

        public List<CanValue> canValues { get; set; } = new List<CanValue>();
    }

    public class AccValue
    {
        public int Unit { get; set; }

        public double X { get; set; }

        public double Y { get; set; }

        public double Z { get; set; }
    }

    public class AccItem
    {
        public string GenerateTime { get; set; }

        public AccValue Accelerated { get; set; }
    }

    public class GpsItem
    {
        public string GenerateTime { get; set; }

        public double? Latitude { get; set; }

        public double? Longitude { get; set; }

        public double Angle { get; set; }
    }

    public class BlackBoxData
    {
        public List<AlarmItem> AlarmItems { get; set; } = new List<AlarmItem>();

        public List<VehicleItem> VehicleItems { get; set; } = new List<VehicleItem>();

        public List<CanItem> CanItems { get; set; } = new List<CanItem>();

        public List<AccItem> AccItems { get; set; } = new List<AccItem>();

        public List<GpsItem> GpsItems { get; set; } = new List<GpsItem>();
    }

    public class BlackBox
    {
        public BlackBoxData Data { get; } = new BlackBoxData();

        public event Action<int, BlackBox> UpdateCompleteCallback;

        public void UpdateData(IEnumerable<string> paths, CancellationTokenSource cancellation)
        {
            int read = 0;
            foreach (var path in paths ?? new string[0])
            {
                if (cancellation != null && cancellation.IsCancellationRequested)
                {
                    UpdateCompleteCallback?.Invoke(-1, this);
                    return;
                }
                BlackBoxData data;
                try
                {
                    data = JsonConvert.DeserializeObject<BlackBoxData>(File.ReadAllText(path));
                }
                catch (Exception)
                {
                    continue;
                }
                if (data == null)
                {
                    continue;
                }
                Data.AlarmItems.AddRange(data.AlarmItems ?? new List<AlarmItem>());
                Data.VehicleItems.AddRange(data.VehicleItems ?? new List<VehicleItem>());
                Data.CanItems.AddRange(data.CanItems ?? new List<CanItem>());
                Data.AccItems.AddRange(data.AccItems ?? new List<AccItem>());
                Data.GpsItems.AddRange(data.GpsItems ?? new List<GpsItem>());
                read++;
            }
            UpdateCompleteCallback?.Invoke(read > 0 ? 0 : -1, this);
        }
    }
}
