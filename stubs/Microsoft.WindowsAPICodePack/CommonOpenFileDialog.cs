// Stand-in for WindowsAPICodePack's CommonOpenFileDialog (not served on NuGet for this target):
// hands on to WinForms' OpenFileDialog, or FolderBrowserDialog for a folder picker, which do that work.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    /// <summary>
    /// Shows a WinForms FolderBrowserDialog when IsFolderPicker is set, else an OpenFileDialog
    /// built from Filters; FileNames is set only on Ok, and any other result gives Cancel.
    /// </summary>
    public enum CommonFileDialogResult
    {
        None,
        Ok,
        Cancel
    }

    public class CommonFileDialogFilter
    {
        public CommonFileDialogFilter(string displayName, string extensionList)
        {
            DisplayName = displayName;
            ExtensionList = extensionList;
        }

        public string DisplayName { get; }

        public string ExtensionList { get; }
    }

    public class CommonOpenFileDialog
    {
        public bool IsFolderPicker { get; set; }

        public bool Multiselect { get; set; }

        public List<CommonFileDialogFilter> Filters { get; } = new List<CommonFileDialogFilter>();

        public IEnumerable<string> FileNames { get; private set; }

        public CommonFileDialogResult ShowDialog()
        {
            if (IsFolderPicker)
            {
                using (var dialog = new FolderBrowserDialog { Multiselect = Multiselect })
                {
                    if (dialog.ShowDialog() != DialogResult.OK)
                    {
                        return CommonFileDialogResult.Cancel;
                    }
                    FileNames = dialog.SelectedPaths;
                    return CommonFileDialogResult.Ok;
                }
            }
            using (var dialog = new OpenFileDialog { Multiselect = Multiselect })
            {
                dialog.Filter = string.Join("|", Filters.Select(p => p.DisplayName + "|" + p.ExtensionList));
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return CommonFileDialogResult.Cancel;
                }
                FileNames = dialog.FileNames;
                return CommonFileDialogResult.Ok;
            }
        }
    }
}
