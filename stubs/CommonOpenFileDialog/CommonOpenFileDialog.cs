// Stand-in: replaces CommonOpenFileDialog of the Windows API Code Pack (not served by the package
// registry) with the members the plug-in calls, on top of WPF's OpenFolderDialog / OpenFileDialog.
using System;
using System.Windows;
using Microsoft.Win32;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult
    {
        None = 0,
        Ok = 1,
        Cancel = 2
    }

    public class CommonOpenFileDialog : IDisposable
    {
        public bool IsFolderPicker { get; set; }
        public string InitialDirectory { get; set; }
        public bool Multiselect { get; set; }
        public bool RestoreDirectory { get; set; }
        /// <summary>The chosen folder or file.</summary>
        public string FileName { get; private set; }

        public CommonFileDialogResult ShowDialog()
        {
            return ShowDialog(null);
        }

        public CommonFileDialogResult ShowDialog(Window owner)
        {
            CommonDialog dialog;
            if (IsFolderPicker)
                dialog = new OpenFolderDialog { InitialDirectory = InitialDirectory, Multiselect = Multiselect };
            else
                dialog = new OpenFileDialog { InitialDirectory = InitialDirectory, Multiselect = Multiselect, RestoreDirectory = RestoreDirectory };

            bool? result = owner == null ? dialog.ShowDialog() : dialog.ShowDialog(owner);
            if (result != true)
                return CommonFileDialogResult.Cancel;

            FileName = dialog is OpenFolderDialog folder ? folder.FolderName : ((OpenFileDialog)dialog).FileName;
            return CommonFileDialogResult.Ok;
        }

        public void Dispose()
        {
        }
    }
}
