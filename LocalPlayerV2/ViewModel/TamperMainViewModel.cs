/*
 * Collects files to check from a multi-selection, from a folder scan, or from a source picked in
 * SelectedVideoView, and puts them into TamperDataList after clearing it. TamperCheckTask then
 * runs on a worker task: it passes each file to AvkernelInterport.CheckTamperFile, reads
 * RESPONSE.RESULTCODE from the returned JSON into the file's Result, and keeps every code it
 * reads. When all files are done, GetResult reduces the kept codes to one VideoResult by a fixed
 * priority. VideoStatus, NoTamper and each file's Status are set around the run, so a bound view
 * can follow its progress.
 */
using LocalPlayerV2.Service;
using LocalPlayerV2.View;
using Microsoft.Win32;
using Sylevex.AvkernelCsharp;
using Sylevex.Frame.Interface;
using Sylevex.Frame.Interface.Enum;
using Sylevex.MVVM.Common;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Input;
using WinForms = System.Windows.Forms;

namespace LocalPlayerV2.ViewModel
{
    public class TamperMainViewModel : ViewModelBase
    {
        private bool noTamper = true;

        private string videoType;

        private string videoDir;

        /// <summary>
        /// Starts at -1 and is set to 0 when a check run begins and to 2 when it ends.
        /// </summary>
        private int videoStatus = -1;

        private int videoResult = 999;

        private ObservableCollection<TamperFileInfo> tamperDataList;

        /// <summary>
        /// Replaced with a new list at the start of each run, so GetResult only sees codes from the
        /// latest batch.
        /// </summary>
        private List<int> m_resultCaches;
        public ICommand AddFileAction { get; set; }
        public ICommand AddDialogAction { get; set; }
        public ICommand AddVideoAction { get; set; }

        public bool NoTamper
        {
            get { return noTamper; }
            set
            {
                SetValue(ref noTamper, value);
            }
        }

        public string VideoType
        {
            get { return videoType; }
            set
            {
                SetValue(ref videoType, value);
            }
        }

        public string VideoDir
        {
            get { return videoDir; }
            set
            {
                SetValue(ref videoDir, value);
            }
        }

        public int VideoStatus
        {
            get { return videoStatus; }
            set
            {
                SetValue(ref videoStatus, value);
            }
        }

        public int VideoResult
        {
            get { return videoResult; }
            set
            {
                SetValue(ref videoResult, value);
            }
        }

        public ObservableCollection<TamperFileInfo> TamperDataList
        {
            get { return tamperDataList; }
            set { SetValue(ref tamperDataList, value); }
        }

        public TamperMainViewModel()
        {
            tamperDataList = new ObservableCollection<TamperFileInfo>();
            StaticContext.SetKey();

            AddFileAction = new BaseCommand(o =>
            {
                OpenFileDialog dialog = new OpenFileDialog();
                dialog.Title = Application.Current.FindResource("Tool_Tamper_FileDialog_Select").ToString();
                dialog.Filter = Application.Current.FindResource("Tool_Tamper_FileDialog_Filter").ToString();
                dialog.Multiselect = true;
                var result = dialog.ShowDialog();
                // This is the Microsoft.Win32 dialog, whose ShowDialog returns bool?, so only an
                // explicit true loads the files.
                if (result == true)
                {
                    tamperDataList.Clear();

                    foreach (var file in dialog.FileNames)
                    {
                        // Each call sets VideoDir to the file's directory, so after a
                        // multi-selection VideoDir holds the last file's folder.
                        LoadTamperFile(file);
                    }
                    VideoType = StaticContext.GetShowName("Tool_Tamper_File");
                    TamperCheckTask();
                }
            });
            AddDialogAction = new BaseCommand(o =>
            {
                WinForms.FolderBrowserDialog dialog = new WinForms.FolderBrowserDialog { };
                WinForms.DialogResult dr = dialog.ShowDialog();
                if (dr == WinForms.DialogResult.OK)
                {
                    tamperDataList.Clear();

                    string dir = dialog.SelectedPath;
                    VideoDir = dir;
                    FilterTamperFiles(dir);
                    VideoType = StaticContext.GetShowName("Tool_Tamper_Dialog");
                    TamperCheckTask();
                }
            });
            AddVideoAction = new BaseCommand(o =>
            {
                SelectedVideoView selectedVideoView = new SelectedVideoView();

                selectedVideoView.Owner = StaticContext.MainWindow;
                var result = selectedVideoView.ShowDialog();
                if (result == true)
                {
                    tamperDataList.Clear();

                    var path = selectedVideoView.SelectedPlaySource?.Path;
                    // The list has already been cleared, so when the path check fails the list
                    // stays empty and no check runs.
                    if (!CheckSelectedPath(path, selectedVideoView.SelectedPlaySource.SourceType))
                    {
                        return;
                    }

                    // Only SingleFile is treated as one file; every other source type is scanned
                    // as a folder.
                    if (PlaySourceType.SingleFile == selectedVideoView.SelectedPlaySource.SourceType)
                    {
                        LoadTamperFile(path);
                        VideoType = StaticContext.GetShowName("Tool_Tamper_File");
                    }
                    else
                    {
                        VideoDir = path;
                        FilterTamperFiles(path);
                        VideoType = StaticContext.GetShowName("Tool_Tamper_Dialog");
                    }
                    TamperCheckTask();
                }
            });
        }

        /// <summary>
        /// 校验路径是否存在文件
        /// </summary>
        private bool CheckSelectedPath(string path, PlaySourceType type)
        {
            // Only DeviceDirectory and SingleFile are checked for existence; any other source type
            // returns true.
            switch (type)
            {
                case PlaySourceType.DeviceDirectory:
                    if (!Directory.Exists(path))
                    {
                        MessageWindow.Show("MainWindow_DataNotExist_Warn", "MainWindow_Remind", MessageWindowButton.OK,
                            MessageWindowIcon.Warning);
                        return false;
                    }
                    break;

                case PlaySourceType.SingleFile:
                    if (!File.Exists(path))
                    {
                        MessageWindow.Show("MainWindow_DataNotExist_Warn", "MainWindow_Remind", MessageWindowButton.OK,
                            MessageWindowIcon.Warning);
                        return false;
                    }
                    break;
            }

            return true;
        }

        private void LoadTamperFile(string file)
        {
            VideoDir = Path.GetDirectoryName(file);
            // The extension is lowered and prefixed with "*" to reuse the pattern mapping, so
            // "clip.JPG" becomes "*.jpg" and gets type 2, while an unlisted extension falls to
            // type 1.
            var type =  GetType("*"+ Path.GetExtension(file).ToLowerInvariant());
            TamperFileInfo tamperFile = new TamperFileInfo
            {
                Name = Path.GetFileName(file),
                FilePath = file,
                Type = type,
            };
            TamperDataList.Add(tamperFile);
        }

        private void TamperCheckTask()
        {
            m_resultCaches = new List<int>();

            // The task is not awaited, so the command returns at once and the properties below are
            // set from the worker thread.
            System.Threading.Tasks.Task.Run(() =>
            {
                VideoStatus = 0;
                NoTamper = false;
                foreach (var tamperFile in TamperDataList)
                {   
                    tamperFile.Status = 1;

                    // Only the success flag and the third element are used. When the flag is
                    // false, Result keeps its initial 999 and nothing is added to the cache.
                    var (ret, _, result, _) = AvkernelInterport.CheckTamperFile(tamperFile.FilePath);
                    if (ret)
                    {

                        int resultCode = (int)Newtonsoft.Json.Linq.JObject.Parse(result)["RESPONSE"]["RESULTCODE"];

                        tamperFile.Result = resultCode;
                        m_resultCaches.Add(resultCode);

                    }

                    // Set whether or not the check succeeded, so a file's Status goes 1 to 2
                    // around every attempt.
                    tamperFile.Status = 2;

                }
                NoTamper = true;
                VideoResult = GetResult();
                VideoStatus = 2;
            });
        }

        private int GetResult()
        {
            // Priority is 1, then 3, then 0, then 2. For example, codes [0, 2, 3] give 3 and [0,
            // 2] give 0; an empty cache, or one holding only other codes, gives 3.
            if (m_resultCaches.Exists(p => p == 1))
            {
                return 1;
            }
            else if (m_resultCaches.Exists(p => p == 3))
            {
                return 3;
            }
            else if (m_resultCaches.Exists(p => p == 0))
            {
                return 0;
            }
            else if (m_resultCaches.Exists(p => p == 2))
            {
                return 2;
            }
            else
            {
                return 3;
            }
        }

        private void FilterTamperFiles(string directory)
        {
            string[] patterns = new string[] { "*.264", "*.265", "*.png", "*.jpeg", "*.jpg", "*.rbb", "*.smr" };
            for (int i = 0; i < patterns.Length; i++)
            {
                // Searches subfolders recursively and skips folders it cannot access;
                // AttributesToSkip = 0 also includes hidden and system files, which the default
                // options would skip.
                string[] files = Directory.GetFiles(directory, patterns[i], new EnumerationOptions { RecurseSubdirectories = true, IgnoreInaccessible = true, AttributesToSkip = 0 });
                int type = GetType(patterns[i]);

                foreach (var file in files)
                {
                    TamperFileInfo tamperFile = new TamperFileInfo
                    {
                        Name = Path.GetFileName(file),
                        FilePath = file,
                        Type = type,
                    };
                    TamperDataList.Add(tamperFile);
                }
            }
        }

        /// <summary>
        /// Files with .264 or .265 map to 0, with .jpg, .png or .jpeg to 2, and anything else,
        /// including .rbb and .smr, to 1.
        /// </summary>
        private int GetType(string pattern)
        {
            switch (pattern)
            {
                case "*.264":
                case "*.265":
                    return 0;
                case "*.jpg":
                case "*.png":
                case "*.jpeg":
                    return 2;
                case "*.rbb":
                case "*.smr":
                default:
                    return 1;
            }
        }
    }

    public class TamperFileInfo : ViewModelBase
    {
        private int _status;

        public int FileKey
        {
            // Computed from Name alone, so two files with the same name in different folders share
            // a key, and the value is only stable within one process.
            get { return Name.GetHashCode(); }
        }

        public string Name { get; set; }

        public string FilePath { get; set; }

        public int Type { get; set; }

        public int Status
        {
            get { return _status; }
            set
            {
                SetValue(ref _status, value);
            }
        }

        /// <summary>
        /// Stays 999 until a successful check assigns the parsed result code.
        /// </summary>
        private int _result=999;

        public int Result
        {
            get { return _result; }
            set
            {
                SetValue(ref _result, value);
            }
        }

        public TamperFileInfo()
        {
        }
    }
}
