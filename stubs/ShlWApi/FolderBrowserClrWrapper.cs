// Replacement for ShlWApi.FolderBrowserClrWrapper, the maker's C++/CLI wrapper of the shell folder browser
// (not available): the same call, answered by the WPF folder dialog.
using System;
using System.Windows;
using System.Windows.Interop;
using Microsoft.Win32;

namespace ShlWApi
{
    public class FolderBrowserClrWrapper
    {
        /// <summary>
        /// Shows the folder browser over the window with the handle hwnd, starting in startPath.
        /// </summary>
        /// <returns>The chosen folder, or null when the user cancels.</returns>
        public string SelectFolderPathname(IntPtr hwnd, string startPath, string description)
        {
            var dlg = new OpenFolderDialog();
            dlg.Title = description;
            dlg.InitialDirectory = startPath;

            var owner = HwndSource.FromHwnd(hwnd)?.RootVisual as Window;
            bool? chosen = owner != null ? dlg.ShowDialog(owner) : dlg.ShowDialog();
            return chosen == true ? dlg.FolderName : null;
        }
    }
}
