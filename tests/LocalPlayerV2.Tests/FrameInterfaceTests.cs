/*
 * Tests parts of the Sylevex.Frame.Interface library on their own, with no player running: the
 * channel bit mask of dialog and disk play models, the file type a play file model takes from its
 * path, and how RollingFileAppenderSelf deletes log files older than OutDateDays. The log tests
 * use fresh temp folders and set file times by hand, so each case turns only on the one file time
 * its delete mode reads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Sylevex.Frame.Interface;
using Sylevex.Frame.Interface.Enum;
using Xunit;

namespace LocalPlayerV2.Tests
{
    public class FrameInterfaceTests
    {
        [Fact]
        public void ChannelMaskHasOneBitPerChannelNumber()
        {
            var dialog = new PlayDialogModel("d") { Channels = new List<int> { 1, 3, 32 } };
            var disk = new PlayDiskModel("e") { Channels = new List<int> { 2, 4 } };

            // Channel n sets bit n-1. Channels 1, 3 and 32 give 0x1 | 0x4 | 0x80000000 =
            // 0x80000005, and channels 2 and 4 give 0x2 | 0x8 = 0xA.
            Assert.Equal(0x80000005u, dialog.GetChannel());
            Assert.Equal(0xAu, disk.GetChannel());
        }

        /// <summary>
        /// The extension is matched regardless of case, so .MP4 gives Mp4; an unknown extension, or
        /// none, falls back to H264.
        /// </summary>
        [Theory]
        [InlineData(@"C:\rec\a.MP4", FileTypeEnum.Mp4)]
        [InlineData(@"C:\rec\a.avi", FileTypeEnum.Avi)]
        [InlineData(@"C:\rec\a.265", FileTypeEnum.H265)]
        [InlineData(@"C:\rec\a.xyz", FileTypeEnum.H264)]
        [InlineData(@"C:\rec\noextension", FileTypeEnum.H264)]
        public void FileTypeFollowsTheExtension(string path, FileTypeEnum expected)
        {
            Assert.Equal(expected, new PlayFileModel(path).FileType);
        }

        [Theory]
        [InlineData(RollingFileAppenderSelf.DeleteMode.LastWriteTime)]
        [InlineData(RollingFileAppenderSelf.DeleteMode.CreateTime)]
        [InlineData(RollingFileAppenderSelf.DeleteMode.LastAccessTime)]
        public void OldLogFilesAreDeletedByTheirDeleteModeTime(RollingFileAppenderSelf.DeleteMode mode)
        {
            var dir = Directory.CreateTempSubdirectory().FullName;
            // The old file's name is the log's name plus a suffix, the form a rolled log takes
            // here, and the test expects it to be deleted.
            var old = Path.Combine(dir, "info.log20240101");
            var recent = Path.Combine(dir, "info.log");
            File.WriteAllText(old, "x");
            File.WriteAllText(recent, "x");
            var longAgo = DateTime.Now.AddDays(-10);
            // only the time the mode reads is old; the others are recent
            if (mode == RollingFileAppenderSelf.DeleteMode.LastWriteTime) File.SetLastWriteTime(old, longAgo);
            if (mode == RollingFileAppenderSelf.DeleteMode.CreateTime) File.SetCreationTime(old, longAgo);
            if (mode == RollingFileAppenderSelf.DeleteMode.LastAccessTime) File.SetLastAccessTime(old, longAgo);
            // A write time one day back keeps the recent file inside the five-day window. Its
            // creation and access times are the current time, so it survives in every mode.
            File.SetLastWriteTime(recent, DateTime.Now.AddDays(-1));

            new RollingFileAppenderSelf { File = recent, OutDateDays = 5, DeleteStyle = mode }.DeleteLogFilesForOutDate();

            Assert.False(File.Exists(old));
            Assert.True(File.Exists(recent));
        }

        [Fact]
        public void NoLogFileIsDeletedWithoutOutDateDays()
        {
            var dir = Directory.CreateTempSubdirectory().FullName;
            var old = Path.Combine(dir, "old.log");
            File.WriteAllText(old, "x");
            File.SetLastWriteTime(old, DateTime.Now.AddDays(-100));

            // OutDateDays of 0 turns deletion off, so even a file a hundred days old is kept.
            new RollingFileAppenderSelf { File = old, OutDateDays = 0 }.DeleteLogFilesForOutDate();

            Assert.True(File.Exists(old));
        }
    }
}
