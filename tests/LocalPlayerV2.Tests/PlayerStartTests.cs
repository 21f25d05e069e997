/*
 * Tests the player's start-up pieces on temp folders: settings saved and loaded by
 * ApplicationContext, device and disk folders turned into dates, channels, videos and black box
 * files, PlayCache paging, the language ini reader and writer, and the decryption of key files.
 * Each test builds its own folder tree with Touch, so the names in that tree are the whole input
 * to the naming rules under test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using LocalPlayerV2;
using LocalPlayerV2.Models;
using LocalPlayerV2.View;
using LocalPlayerV2.ViewModel;
using Sylevex.Frame.Interface;
using Sylevex.Frame.Interface.Enum;
using Xunit;

namespace LocalPlayerV2.Tests
{
    public class PlayerStartTests
    {
        /// <summary>
        /// Creates the folder if needed, writes the file and returns its full path. The default
        /// text gives every file a size of at least one byte.
        /// </summary>
        private static string Touch(string dir, string name, string text = "x")
        {
            Directory.CreateDirectory(dir);
            var path = Path.Combine(dir, name);
            File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void ApplicationContextKeepsEverySettingAndKeyAndHasDefaults()
        {
            var path = Path.Combine(Directory.CreateTempSubdirectory().FullName, "context.json");
            // Loading a path that does not exist gives defaults rather than null: no keys and no
            // play sources, but a capture path already filled in.
            var defaults = ApplicationContext.Load(path);
            Assert.Empty(defaults.KeySettingInfo.KeyInfos);
            Assert.Empty(defaults.CommonSettingInfo.PlaySourceList);
            Assert.False(string.IsNullOrEmpty(defaults.CommonSettingInfo.CapturePath));

            var context = new ApplicationContext();
            context.CommonSettingInfo.Language = "zh-cn";
            context.CommonSettingInfo.CapturePath = "c";
            context.CommonSettingInfo.ClipPath = "d";
            context.CommonSettingInfo.TemperatureMode = 1;
            context.CommonSettingInfo.PlaySourceList = new List<string> { "a.264", "dev" };
            context.MapSettingInfo.MapModel = 2;
            context.MapSettingInfo.MapType = 1;
            context.KeySettingInfo.KeyInfos.Add(new KeyInfo { KeyName = "k", KeyData = "data", KeyId = "7", KeyType = 3, IsSingleKey = true });
            // Every setting and every key field set above must come back unchanged after a save
            // and a load through the same file.
            context.Save(path);

            var loaded = ApplicationContext.Load(path);
            Assert.Equal("zh-cn", loaded.CommonSettingInfo.Language);
            Assert.Equal("c", loaded.CommonSettingInfo.CapturePath);
            Assert.Equal("d", loaded.CommonSettingInfo.ClipPath);
            Assert.Equal(1, loaded.CommonSettingInfo.TemperatureMode);
            Assert.Equal(new[] { "a.264", "dev" }, loaded.CommonSettingInfo.PlaySourceList);
            Assert.Equal(2, loaded.MapSettingInfo.MapModel);
            Assert.Equal(1, loaded.MapSettingInfo.MapType);
            var key = Assert.Single(loaded.KeySettingInfo.KeyInfos);
            Assert.Equal(("k", "data", "7", 3, true), (key.KeyName, key.KeyData, key.KeyId, key.KeyType, key.IsSingleKey));
        }

        [Fact]
        public void DeviceFolderIsReadByItsNamingRules()
        {
            var dev = Directory.CreateTempSubdirectory().FullName;
            var day1 = Path.Combine(dev, "2024-01-02");
            Touch(Path.Combine(day1, "record"), "N9M-240102-100000-101000-0001020000ab.264");
            Touch(Path.Combine(day1, "record"), "D03-20240102-110000-111000.265");
            Touch(Path.Combine(day1, "record"), "D21-240102-120000-121000.264");
            Touch(Path.Combine(day1, "record"), "readme.txt");
            // Neither this D00 name nor the D21 name above appears among day 1's expected channels
            // 1, 2 and 3.
            Touch(Path.Combine(day1, "record"), "D00-20240102-110000-111000.265");
            Touch(Path.Combine(day1, "record"), "N9M-240102-100000-101000-000121000000.264");
            // Day 1 does not list this record-sub file's channel 5. Day 2, whose record folder
            // holds only a text file, does take channel 5 from its record-sub folder.
            Touch(Path.Combine(day1, "record-sub"), "D05-20240102-110000-111000.265");
            Touch(Path.Combine(day1, "log"), "a.rbb");
            Touch(Path.Combine(day1, "log", "sub"), "b.DAT");
            Touch(Path.Combine(day1, "log"), "c.txt");
            // The file named rmbbkv2 under log\blackbox is copied, text and all, to log\n9m.smr.
            // It is then listed as a black box file next to the .rbb file and to b.DAT, which sits
            // in a subfolder and has an upper-case extension. c.txt is not listed.
            Touch(Path.Combine(day1, "log", "blackbox"), "rmbbkv2", "box");
            var day2 = Path.Combine(dev, "2024-01-03");
            Touch(Path.Combine(day2, "record"), "other.txt");
            Touch(Path.Combine(day2, "record-sub"), "D05-20240103-080000-081000.265");
            // A folder whose name is not a date is skipped, so the test expects only two dates.
            Touch(Path.Combine(dev, "not-a-date", "record"), "D05-20240103-080000-081000.265");

            var source = DeviceDirectoryPlaySource.CreatFromPath(dev);

            Assert.Equal(new[] { new DateTime(2024, 1, 2), new DateTime(2024, 1, 3) }, source.DateInfos.Select(p => p.Date).OrderBy(p => p));
            var first = source.DateInfos.Single(p => p.Date.Day == 2);
            Assert.Equal(new[] { 1, 2, 3 }, first.ChannelInfos.Select(p => p.Channel));
            var video = first.ChannelInfos.Single(p => p.Channel == 2).VideoInfos.Single();
            Assert.Equal((new DateTime(2024, 1, 2, 10, 0, 0), new DateTime(2024, 1, 2, 10, 10, 0)), (video.StartTime, video.EndTime));
            Assert.Equal(new[] { "a.rbb", "b.DAT", "n9m.smr" }, first.BlackBoxFileInfos.Select(p => Path.GetFileName(p.Path)).OrderBy(p => p, StringComparer.Ordinal));
            Assert.Equal("box", File.ReadAllText(Path.Combine(day1, "log", "n9m.smr")));
            var second = source.DateInfos.Single(p => p.Date.Day == 3);
            Assert.Equal(5, second.ChannelInfos.Single().Channel);
            // A path that does not exist gives null, not an empty source.
            Assert.Null(DeviceDirectoryPlaySource.CreatFromPath(Path.Combine(dev, "missing")));
        }

        [Fact]
        public void DiskIsReadThroughTheKernel()
        {
            var disk = Path.Combine(Directory.CreateTempSubdirectory().FullName, "DISK1");
            var day = Path.Combine(disk, "2024-05-06");
            Touch(Path.Combine(day, "record"), "D01-20240506-100000-101000.264");
            Touch(Path.Combine(day, "record"), "D02-20240506-100000-101000.264");
            Touch(Path.Combine(day, "record"), "D02-20240506-110000-111000.264");
            Touch(Path.Combine(day, "log", "x"), "n9m.smr", "{}");
            // The temp folder sits beside the disk folder, not inside it, and receives the copied
            // black box file.
            var temp = Path.Combine(Path.GetDirectoryName(disk), "temp");

            var source = DiskPlaySource.CreatFromPath(disk);

            Assert.Equal(new[] { new DateTime(2024, 5, 6) }, source.DateInfos.Select(p => p.Date));
            // The device info is the disk folder's name.
            Assert.Equal("DISK1", DiskPlaySource.GetDeviceInfo(source.HPlay));
            var channels = DiskPlaySource.GetChannelInfos(source.HPlay, new DateTime(2024, 5, 6), disk).ToList();
            Assert.Equal(new[] { 1, 2 }, channels.Select(p => p.Channel));
            Assert.Equal(2, channels[1].VideoInfos.Count());
            var blackBox = DiskPlaySource.GetBlackBoxFileInfos(source.HPlay, new DateTime(2024, 5, 6), disk, temp).Single();
            Assert.Equal(temp, Path.GetDirectoryName(blackBox.Path));
            Assert.Equal("{}", File.ReadAllText(blackBox.Path));
            // A date with no day folder gives no channels; the test accepts either an empty list
            // or null.
            Assert.Empty(DiskPlaySource.GetChannelInfos(source.HPlay, new DateTime(2024, 5, 7), disk) ?? new ChannelInfo[0]);
            // The folder that holds DISK1 is not itself a disk, so CreatFromPath gives null for
            // it.
            Assert.Null(DiskPlaySource.CreatFromPath(Path.GetDirectoryName(disk)));
        }

        /// <summary>
        /// Builds a paging cache over one day with channels 1 to n, one file each in the given
        /// stream folder. The {i:X2} format writes the channel in hex, so channel 10 is named D0A.
        /// SetPage is called before any page property is read.
        /// </summary>
        private static PlayCache Cache(int channels, string stream)
        {
            var day = Path.Combine(Directory.CreateTempSubdirectory().FullName, "2024-01-02");
            for (int i = 1; i <= channels; i++)
            {
                Touch(Path.Combine(day, stream), $"D{i:X2}-20240102-100000-101000.264");
            }
            var cache = new PlayCache(new PlayDataSourceBase
            {
                SourceType = PlayFileTypeEnum.Dialog,
                PlayModel = new PlayDialogModel(day) { Channels = Enumerable.Range(1, channels).ToList() }
            });
            cache.SetPage();
            return cache;
        }

        [Fact]
        public void PlayCachePagesByResolutionAndStopsAtBothEnds()
        {
            // Ten sub-stream channels fit on one page.
            var sub = Cache(10, "record-sub");
            Assert.False(sub.MorePage);
            Assert.Equal(10, sub.PageChannels);

            // Ten main-stream channels are split nine to a page, which makes two pages: 9 channels
            // on page 0 and 1 on page 1.
            var main = Cache(10, "record");
            Assert.True(main.MorePage);
            Assert.Equal((2, 9), (main.TotalPage, main.PageChannels));
            Assert.True(main.IsFirstPage);
            // Paging stops at both ends: LastPage on page 0 stays at 0, and NextPage on the last
            // page stays at 1.
            main.LastPage();
            Assert.Equal(0, main.CurrentPage);
            main.NextPage();
            Assert.True(main.IsLastPage);
            main.NextPage();
            Assert.Equal(1, main.CurrentPage);
            main.LastPage();
            Assert.Equal(0, main.CurrentPage);

            // With no channels, the page holds none.
            Assert.Equal(0, Cache(0, "record").PageChannels);
        }

        [Fact]
        public void LanguageIniIsReadWholeAndWrittenByKey()
        {
            // Neither the ini file nor its lang folder exists yet, and reading a missing file
            // gives an empty dictionary.
            var path = Path.Combine(Directory.CreateTempSubdirectory().FullName, "lang", "en-us.ini");
            var ini = new LanguageInI("en-us", new Dictionary<string, string>(), "id");
            Assert.Empty(ini.FromPath(path));

            ini.Write("UserLanguage", "A", "one", path);
            ini.Write("UserLanguage", "B", "two", path);
            // Writing to an existing key replaces its value in place, and writing under Other adds
            // a new section.
            ini.Write("UserLanguage", "A", "uno", path);
            ini.Write("Other", "C", "three", path);

            // FromPath merges the keys of all sections into one dictionary.
            var values = ini.FromPath(path);
            Assert.Equal(new Dictionary<string, string> { { "A", "uno" }, { "B", "two" }, { "C", "three" } }, values);
            // Two section headers and three key lines make five lines, which shows the rewritten A
            // was not duplicated.
            Assert.Equal(4, File.ReadAllLines(path).Length - 1);
        }

        [Fact]
        public void KeyFileDecryptsUnderItsKeyStringOnly()
        {
            const string secret = "test-secret";
            // The key is the secret's UTF-8 bytes, zero-padded to 32 bytes. It is used for AES-256
            // in ECB mode with PKCS7 padding, and the cipher text is Base64.
            var keyBytes = new byte[32];
            Encoding.UTF8.GetBytes(secret).CopyTo(keyBytes, 0);
            using var aes = Aes.Create();
            aes.Key = keyBytes;
            var cipher = Convert.ToBase64String(aes.EncryptEcb(Encoding.UTF8.GetBytes("{\"ID\":\"1\",\"KeyData\":\"abc\",\"Type\":1}"), PaddingMode.PKCS7));

            Assert.Equal("{\"ID\":\"1\",\"KeyData\":\"abc\",\"Type\":1}", EncyptHelper.DecryptAES256(cipher, secret));
            // The test expects a CryptographicException when the same cipher text is decrypted
            // under a different key string.
            Assert.ThrowsAny<CryptographicException>(() => EncyptHelper.DecryptAES256(cipher, "other-secret"));
        }
    }
}
