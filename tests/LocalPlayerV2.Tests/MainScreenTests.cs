/*
 * Runs the main screen's data path end to end on temp folders. DiskPlaySource reads a disk folder,
 * BlackBox loads that folder's black box files, and a playback kernel reports frame times through
 * its message callback. The black box test checks the completion state of both a normal load and a
 * cancelled one. The playback test drives the kernel through play, pause, seek, a single-frame
 * step and stop, in that order, and reads the FRAMEINFO messages the kernel sends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using LocalPlayerV2.Models;
using LocalPlayerV2.View;
using Newtonsoft.Json;
using Sylevex.AvkernelCsharp;
using Sylevex.AvkernelCsharp.Implement;
using Sylevex.Frame.Interface;
using Sylevex.Frame.Interface.Enum;
using Xunit;

namespace LocalPlayerV2.Tests
{
    public class MainScreenTests
    {
        [Fact]
        public void BlackBoxFilesOfTheDiskDayReachThePanelsItems()
        {
            // The disk holds one day folder named in yyyy-MM-dd form. It has a record folder for
            // video and a log folder whose subfolders hold black box files. The .rbb file is the
            // JSON form of a BlackBoxData with one alarm, one CAN value and one GPS point.
            var disk = Directory.CreateTempSubdirectory().FullName;
            var day = Path.Combine(disk, "2024-05-06");
            Directory.CreateDirectory(Path.Combine(day, "record"));
            File.WriteAllText(Path.Combine(day, "record", "D01-20240506-100000-101000.264"), "x");
            Directory.CreateDirectory(Path.Combine(day, "log", "a"));
            File.WriteAllText(Path.Combine(day, "log", "a", "1.rbb"), JsonConvert.SerializeObject(new BlackBoxData
            {
                AlarmItems = new List<AlarmItem> { new AlarmItem { AlarmMainType = 1, AlarmSubType = 2, StartTime = "2024-05-06 10:00:00", EndTime = "2024-05-06 10:00:05" } },
                CanItems = new List<CanItem> { new CanItem { GenerateTime = "2024-05-06 10:00:01", canValues = new List<CanValue> { new CanValue { Id = (int)CanIDType.速度信号, Value = 256 * 60 } } } },
                GpsItems = new List<GpsItem> { new GpsItem { GenerateTime = "2024-05-06 10:00:01", Latitude = 39.9, Longitude = 116.4, Angle = 90 } }
            }));
            // This second log file's text is not JSON, yet the test still expects the load below
            // to report only state 0.
            File.WriteAllText(Path.Combine(day, "log", "2.smr"), "not a black box");
            var source = DiskPlaySource.CreatFromPath(disk);
            // For a disk, the listed black box files are placed in the temp folder given here, as
            // DiskIsReadThroughTheKernel checks. Those temp paths are what UpdateData loads.
            var files = DiskPlaySource.GetBlackBoxFileInfos(source.HPlay, new DateTime(2024, 5, 6), disk, Path.Combine(disk, "temp"));

            var results = new List<int>();
            var blackBox = new BlackBox();
            // The test expects state 0 for a finished load and -1 for a cancelled one.
            blackBox.UpdateCompleteCallback += (state, box) => results.Add(state);
            blackBox.UpdateData(files.Select(p => p.Path), new CancellationTokenSource());

            Assert.Equal(new[] { 0 }, results);
            Assert.Equal(CanIDType.速度信号, (CanIDType)blackBox.Data.CanItems.Single().canValues.Single().Id);
            Assert.Equal(39.9, blackBox.Data.GpsItems.Single().Latitude);
            Assert.Single(blackBox.Data.AlarmItems);

            // A token that is already cancelled before UpdateData is called makes the load report
            // -1 instead of 0.
            var cancelled = new CancellationTokenSource();
            cancelled.Cancel();
            var other = new BlackBox();
            other.UpdateCompleteCallback += (state, box) => results.Add(state);
            other.UpdateData(files.Select(p => p.Path), cancelled);
            Assert.Equal(-1, results.Last());
        }

        [Fact]
        public void PlaybackTimeReachesThePlayerAsFrameInfo()
        {
            var day = Path.Combine(Directory.CreateTempSubdirectory().FullName, "2024-01-02");
            Directory.CreateDirectory(Path.Combine(day, "record"));
            File.WriteAllText(Path.Combine(day, "record", "D01-20240102-100000-110000.264"), "x");
            var frames = new List<FRAMEINFOParam>();
            var kernel = new PlaybackFileCSharpAvkernel();
            // The kernel sends each message as an ANSI JSON string in pBuf, and a null string is
            // read as an empty object. Only AVK_NOTIFY_DATA messages keyed FRAMEINFO carry a frame
            // time; their Param is parsed a second time, into FRAMEINFOParam.
            kernel.FMsgCallbackHandle += (msg, user, pBuf, len, param) =>
            {
                var callBack = JsonConvert.DeserializeObject<CallBackBase>(Marshal.PtrToStringAnsi(pBuf) ?? "{}");
                if (msg == (int)AVCallBackMsgEnum.AVK_NOTIFY_DATA && callBack.Key == "FRAMEINFO")
                {
                    frames.Add(JsonConvert.DeserializeObject<FRAMEINFOParam>(callBack.Param.ToString()));
                }
                return 0;
            };
            var source = new PlayDataSourceBase
            {
                SourceType = PlayFileTypeEnum.Dialog,
                PlayModel = new PlayDialogModel(day) { Channels = new List<int> { 1 }, StartTime = "20240102100000" }
            };

            var hPlay = kernel.Play(source, new[] { IntPtr.Zero });
            kernel.Pause(hPlay);
            // The seek offset counts seconds from the start of the play day: 10 * 3600 + 30 * 60 =
            // 37800 s, which is 10:30:00. The single-frame step that follows reports that time.
            kernel.Seek(hPlay, 10 * 3600 + 30 * 60);
            kernel.PlayNextFreame(hPlay);
            kernel.Stop(hPlay);

            Assert.Equal(new DateTime(2024, 1, 2, 10, 30, 0), frames[0].CurrentTime);
            // TotalTime is the end of the play day, midnight of the next date, not the end of the
            // recorded file.
            Assert.Equal(new DateTime(2024, 1, 3), frames[0].TotalTime);
            // Once the kernel is stopped, the handle no longer plays, and Seek returns -1.
            Assert.Equal(-1, kernel.Seek(hPlay, 0));
        }
    }
}
