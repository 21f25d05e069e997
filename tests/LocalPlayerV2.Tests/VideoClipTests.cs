/*
 * Tests the video clip plugin against a fake player service. ClipSettingWindowViewModel reads a
 * device folder, checks its inputs and queues a ClipTask in the static ClipTaskManager, which runs
 * the task and copies the chosen files to the save folder. The manager's queue, Interval and
 * MaxCount are static and shared by every test. So each test finds its own task as the difference
 * in the queue, and any test that changes MaxCount sets it back. The progress test checks
 * ClipTask.GetPercentProgress alone, with no files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Sylevex.Plugin.Contract;
using Sylevex.Plugin.VideoClipPlugin;
using Sylevex.Plugin.VideoClipPlugin.ViewModel;
using Xunit;

namespace LocalPlayerV2.Tests
{
    public class VideoClipTests
    {
        /// <summary>
        /// The player's side of the clip: the file tree's sources and the default save folder.
        /// </summary>
        private class FakeClipSourceService : IClipSourceService
        {
            public ClipSource Current { get; set; }

            public string SavePath { get; set; }

            /// <summary>
            /// The file tree offers the current source alone, or nothing when Current is null.
            /// </summary>
            public IEnumerable<ClipSource> GetFileTreePlaySource() => Current == null ? new ClipSource[0] : new[] { Current };

            public ClipSource GetCurrentClipSource() => Current;

            public string GetDefaultClipSavePath() => SavePath;

            public ClipSetting GetClipSetting() => null;

            public void NotifyClipSetting(ClipSetting clipSetting, string propertyName) { }

            public void Play(string clipSource) { }
        }

        static VideoClipTests()
        {
            // Runs once, before the class's first test, and sets the static interval that every
            // task the manager runs in these tests shares.
            ClipTaskManager.Interval = 50;
        }

        /// <summary>
        /// Builds one day folder under dev. Its main-stream record folder holds channel 1 at 10:00
        /// (3000 bytes), channel 2 at 10:00 and channel 1 at 12:00; its record-sub folder holds
        /// channels 1 and 3. Returns the temp root, not the dev folder.
        /// </summary>
        private static string DeviceFolder()
        {
            var dir = Directory.CreateTempSubdirectory().FullName;
            var record = Directory.CreateDirectory(Path.Combine(dir, "dev", "2024-01-02", "record")).FullName;
            File.WriteAllBytes(Path.Combine(record, "D01-20240102-100000-101000.264"), new byte[3000]);
            File.WriteAllBytes(Path.Combine(record, "D02-20240102-100000-101000.264"), new byte[10]);
            File.WriteAllBytes(Path.Combine(record, "D01-20240102-120000-121000.264"), new byte[10]);
            var sub = Directory.CreateDirectory(Path.Combine(dir, "dev", "2024-01-02", "record-sub")).FullName;
            File.WriteAllBytes(Path.Combine(sub, "D01-20240102-100000-101000.264"), new byte[7]);
            File.WriteAllBytes(Path.Combine(sub, "D03-20240102-100000-101000.264"), new byte[7]);
            return dir;
        }

        private static ClipTask CreateTask(ClipSettingWindowViewModel viewModel)
        {
            // Takes a snapshot of the queue so that the new task is the only element outside it.
            // Single throws if the command queued no task or more than one.
            var before = ClipTaskManager.TaskQueue.ToArray();
            viewModel.CreateCommand.Execute(null);
            return ClipTaskManager.TaskQueue.Except(before).Single();
        }

        private static void WaitFor(Func<bool> condition)
        {
            // Polls up to 200 times, 50 ms apart, for about ten seconds in all, and then returns
            // without failing. Any timeout surfaces in the asserts that follow.
            for (int i = 0; i < 200 && !condition(); i++)
            {
                Thread.Sleep(50);
            }
        }

        [Fact]
        public void CreatedTaskClipsTheCheckedMainStreamChannelsInTheRangeToMp4()
        {
            var dir = DeviceFolder();
            var service = new FakeClipSourceService
            {
                Current = new ClipSource { DisplayName = "dev", SourcePath = Path.Combine(dir, "dev"), SourceType = ClipSourceType.Dialog },
                SavePath = Path.Combine(dir, "clips")
            };
            bool closed = false;
            var viewModel = new ClipSettingWindowViewModel { ClipSourceService = service, CloseAction = () => closed = true };
            viewModel.SetClipSetting(null);

            // Only main-stream channels are offered, so the record-sub channel 3 is absent. The
            // range runs from the first file's start, 10:00, to the last file's end, 12:10.
            Assert.Equal(new[] { 1, 2 }, viewModel.Channels.Select(p => p.Channel));
            Assert.Equal(new DateTime(2024, 1, 2, 10, 0, 0), viewModel.StartTime);
            Assert.Equal(new DateTime(2024, 1, 2, 12, 10, 0), viewModel.EndTime);
            // Unchecking channel 2 and ending at 11:00 leaves only channel 1's 10:00 file, since
            // the 12:00 file lies outside the range.
            viewModel.Channels[1].IsCheck = false;
            viewModel.EndTime = new DateTime(2024, 1, 2, 11, 0, 0);
            viewModel.TargetType = ClipTargetType.MP4;

            var task = CreateTask(viewModel);
            WaitFor(() => task.Task.IsCompleted);

            Assert.True(closed);
            Assert.Equal(ClipTaskStatus.Finish, task.ClipTaskStatus);
            Assert.True(task.HasConvertToMP4);
            Assert.Equal(100, task.GetPercentProgress());
            // The clip keeps the record folder and the file name, with an .mp4 extension, and its
            // length matches the 3000-byte source.
            var clipped = Directory.GetFiles(Path.Combine(task.ClipSetting.SaveDirectory, "record"));
            Assert.Equal(new[] { "D01-20240102-100000-101000.mp4" }, clipped.Select(Path.GetFileName));
            Assert.Equal(3000, new FileInfo(clipped[0]).Length);
        }

        [Fact]
        public void CreateRefusesEachWrongInput()
        {
            var dir = DeviceFolder();
            var source = new ClipSource { DisplayName = "dev", SourcePath = Path.Combine(dir, "dev"), SourceType = ClipSourceType.Dialog };
            var viewModel = new ClipSettingWindowViewModel { ClipSourceService = new FakeClipSourceService { SavePath = dir } };
            var count = ClipTaskManager.TaskQueue.Count;

            viewModel.SetClipSetting(null);
            // Without a source, the first check fails. Each later step fixes the previous error
            // and meets the next one: an end equal to the start, then no channel checked, then a
            // save folder of only whitespace.
            viewModel.CreateCommand.Execute(null);
            Assert.Equal("ClipSetting_NoSource", viewModel.ErrorKey);

            viewModel.ClipSource = source;
            viewModel.EndTime = viewModel.StartTime;
            viewModel.CreateCommand.Execute(null);
            Assert.Equal("ClipSetting_TimeError", viewModel.ErrorKey);

            viewModel.EndTime = viewModel.StartTime.AddMinutes(5);
            viewModel.IsAllChecked = false;
            viewModel.CreateCommand.Execute(null);
            Assert.Equal("ClipSetting_NoChannel", viewModel.ErrorKey);

            viewModel.IsAllChecked = true;
            viewModel.SaveDirectory = " ";
            viewModel.CreateCommand.Execute(null);
            Assert.Equal("ClipSetting_NoSaveDirectory", viewModel.ErrorKey);

            // None of the refused attempts queued a task.
            Assert.Equal(count, ClipTaskManager.TaskQueue.Count);
        }

        /// <summary>
        /// The expected values work out as follows. Without MP4, one finished file plus half of the
        /// current one, over two files, gives 75. The same copy gives 50 when the MP4 step is
        /// counted. A copy past the file size is held at 100, and zero sizes and counts give 0
        /// rather than NaN.
        /// </summary>
        [Theory]
        [InlineData(false, 2, 2, 50, 100, 75)]
        [InlineData(true, 2, 2, 50, 100, 50)]
        [InlineData(false, 1, 1, 200, 100, 100)]
        [InlineData(false, 1, 1, 0, 0, 0)]
        public void PercentProgressCountsFilesAndTheMp4Step(bool mp4, int currentFile, int totalFile, long copied, long size, double expected)
        {
            var task = new ClipTask
            {
                IsConvertToMP4 = mp4,
                Progress = new ClipProgress { CurrentFile = currentFile, TotalFile = totalFile, CurrentCopySize = copied, CurrentFileSize = size }
            };

            Assert.Equal(expected, task.GetPercentProgress(), 6);
        }

        [Fact]
        public void CancelledWaitingTaskNeverRunsNorHoldsASlot()
        {
            var dir = DeviceFolder();
            var single = Path.Combine(dir, "dev", "2024-01-02", "record", "D02-20240102-100000-101000.264");
            bool ran = false;
            // The task is marked cancelled while still waiting, and its Task is never started, so
            // it stays in Created and its body, which would set ran, never runs.
            var cancelled = new ClipTask { ClipSetting = new ClipSetting(), ClipTaskStatus = ClipTaskStatus.Cancel, Task = new Task<bool>(() => ran = true) };
            ClipTaskManager.TaskQueue.Enqueue(cancelled);
            // With only one slot, the new task can finish only if the cancelled task ahead of it
            // does not take that slot.
            ClipTaskManager.MaxCount = 1;
            try
            {
                var viewModel = new ClipSettingWindowViewModel { ClipSourceService = new FakeClipSourceService { SavePath = Path.Combine(dir, "clips") } };
                viewModel.SetClipSetting(new ClipSetting
                {
                    VideoSourcePath = single,
                    VideoSourceDisplayName = "single",
                    SourceType = ClipSourceType.File,
                    StartTime = new DateTime(2024, 1, 2, 10, 0, 0),
                    EndTime = new DateTime(2024, 1, 2, 10, 5, 0),
                });

                var task = CreateTask(viewModel);
                WaitFor(() => task.Task.IsCompleted);

                Assert.Equal(ClipTaskStatus.Finish, task.ClipTaskStatus);
                // For a File source, the save directory ends up as the path of the clipped file
                // itself, which is why File.Exists checks it.
                Assert.True(File.Exists(task.ClipSetting.SaveDirectory));
                Assert.False(ran);
                Assert.Equal(TaskStatus.Created, cancelled.Task.Status);
            }
            finally
            {
                // MaxCount is static, so it is set back to 5 for the tests that run after this
                // one.
                ClipTaskManager.MaxCount = 5;
            }
        }

        [Fact]
        public void PluginLanguageFilesAreTheClipPluginsOwn()
        {
            // The plugin's language files are a pack URI into the lang folder of its own assembly,
            // not the player's.
            Assert.Equal("/Sylevex.Plugin.VideoClipPlugin;component/lang", Sylevex.Plugin.VideoClipPlugin.LanguageManager.languageUri.OriginalString);
        }
    }
}
