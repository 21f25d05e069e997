/*
 * Collects playback sources chosen through file and folder dialogs into FilePlaySources. The
 * constructor creates the list and wires AddFileCommand to OpenFile and AddFolderCommand to
 * OpenFolder; both ignore the command parameter. Each picked file becomes a single-file source
 * whose format is read from its extension. A picked folder becomes either a device-directory
 * source or, in the other branch, a batch of single-file sources from its top-level files. Entries
 * are only appended and are never checked for duplicates.
 */
using Microsoft.WindowsAPICodePack.Dialogs;
using Sylevex.MVVM.Common;
using Sylevex.Frame.Interface.Enum;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;

namespace LocalPlayerV2.ViewModel
{
    /// <summary>
    /// 文件树
    /// </summary>
    public class FileTreeViewModel : ViewModelBase
    {
        /// <summary>
        /// 播放源集合
        /// </summary>
        private ObservableCollection<PlaySourceViewModel> filePlaySources;
        /// <summary>
        /// 播放源集合
        /// </summary>
        public ObservableCollection<PlaySourceViewModel> FilePlaySources
        {
            get { return filePlaySources; }
            set { SetValue(ref filePlaySources, value); }
        }


        /// <summary>
        /// 添加文件Command
        /// </summary>
        public System.Windows.Input.ICommand AddFileCommand { get; set; }

        /// <summary>
        /// 添加文件夹Command
        /// </summary>
        public System.Windows.Input.ICommand AddFolderCommand { get; set; }

        /// <summary>
        /// 文件树
        /// </summary>
        public FileTreeViewModel()
        {
            InitalData();
        }

        /// <summary>
        /// 初始化事件
        /// </summary>
        private void InitalData()
        {
            // The collection is created before the commands exist, so a command run straight after
            // construction has a list to add to.
            filePlaySources = new ObservableCollection<PlaySourceViewModel>();
            AddFileCommand = new BaseCommand(OpenFile);
            AddFolderCommand = new BaseCommand(OpenFolder);

        }



        /// <summary>
        /// 打开文件夹
        /// </summary>
        /// <param name="parameter"></param>
        private void OpenFolder(object parameter)
        {
            CommonOpenFileDialog openFileDialog = new CommonOpenFileDialog();
            // Folder picking with single selection, so FileNames holds the one chosen folder.
            openFileDialog.IsFolderPicker = true;
            openFileDialog.Multiselect = false;
            if (openFileDialog.ShowDialog() != CommonFileDialogResult.Ok)
            {
                return;
            }

            // Guards against a missing name list even after an Ok result.
            if (openFileDialog.FileNames == null)
            {
                return;
            }

            foreach (string path in openFileDialog.FileNames)
            {
                // A folder that is not a device has its top-level files added, since
                // Directory.GetFiles does not recurse, and the break then ends the loop.
                if (!IsDevice(path))
                {
                    string[] filePaths = Directory.GetFiles(path);
                    AddSingleFiles(filePaths);
                    break;
                }

                // A device folder is added as one source instead of being expanded into files.
                AddDevice(path);
            }
        }

        /// <summary>
        /// 打开文件
        /// </summary>
        /// <param name="parameter"></param>
        private void OpenFile(object parameter)
        {
            CommonOpenFileDialog openFileDialog = new CommonOpenFileDialog();
            openFileDialog.IsFolderPicker = false;
            // Several files may be chosen at once, and each becomes its own entry.
            openFileDialog.Multiselect = true;
            if (openFileDialog.ShowDialog() != CommonFileDialogResult.Ok)
            {
                return;
            }
            // Cancelling returns above, so only an Ok result reaches here; AddSingleFiles returns
            // early on a null list.
            AddSingleFiles(openFileDialog.FileNames);
        }

        /// <summary>
        /// 添加单个文件
        /// </summary>
        /// <param name="fileName"></param>
        private bool AddSingleFile(string fileName)
        {
            if (!IsVideo(fileName))
            {
                return false;
            }

            // GetExtension keeps the leading dot, which is why ConverToVideoFormat compares
            // against values such as ".mp4".
            string extension = Path.GetExtension(fileName);
            FileTypeEnum fileType = ConverToVideoFormat(extension);
            PlaySourceViewModel playSource = new PlaySourceViewModel();
            playSource.Path = fileName;
            playSource.SourceType = PlaySourceType.SingleFile;
            playSource.VideoFormat = fileType;
            // DisplayName drops the folder and the extension: a path ending in clip01.mp4 shows as
            // clip01.
            playSource.DisplayName = Path.GetFileNameWithoutExtension(fileName);
            filePlaySources.Add(playSource);
            return true;
        }

        /// <summary>
        /// 添加多个文件
        /// </summary>
        /// <param name="fileNames"></param>
        private void AddSingleFiles(IEnumerable<string> fileNames)
        {
            if (fileNames == null)
            {
                return;
            }

            foreach (var filename in fileNames)
            {
                AddSingleFile(filename);
            }
        }

        /// <summary>
        /// 添加设备
        /// </summary>
        /// <param name="path">文件路径</param>
        private bool AddDevice(string path)
        {
            PlaySourceViewModel playSource = new PlaySourceViewModel();
            playSource.Path = path;
            playSource.SourceType = PlaySourceType.DeviceDirectory;
            // Device sources always get H264 as their format, whatever files the folder holds.
            playSource.VideoFormat = FileTypeEnum.H264;
            // For a folder path the last segment is used, and anything after its last dot is
            // dropped as if it were an extension: a folder named front.cam shows as front.
            playSource.DisplayName = Path.GetFileNameWithoutExtension(path);
            filePlaySources.Add(playSource);
            return true;
        }

        /// <summary>
        /// 判断是否video格式
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private bool IsVideo(string fileName)
        {
            return true;
        }

        /// <summary>
        /// 转化成为FileTypeEnum定义的格式
        /// </summary>
        /// <param name="fileExtension"></param>
        /// <returns></returns>
        private FileTypeEnum ConverToVideoFormat(string fileExtension)
        {
            // The comparison ignores case, so ".MP4" and ".mp4" both map to Mp4; an empty
            // extension or any extension not listed here falls through to Other.
            if (string.Compare(fileExtension, ".mp4", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return FileTypeEnum.Mp4;
            }
            else if (string.Compare(fileExtension, ".avi", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return FileTypeEnum.Avi;
            }
            else if (string.Compare(fileExtension, ".264", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return FileTypeEnum.H264;
            }
            else if (string.Compare(fileExtension, ".265", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return FileTypeEnum.H265;
            }
            else
            {
                return FileTypeEnum.Other;
            }
        }

        /// <summary>
        /// 判断是否是设备
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private bool IsDevice(string path)
        {
            return true;
        }
    }
}
