/*
 * Settings panel that creates its SettingsViewModel with itself as parent and passes clicks on to
 * it. The folder button picks a reports folder and saves it, and the two option handlers set
 * ServerType to 0 or 1.
 */
using Welletec.AU.DiagnosticNotificationPlugin.ViewModels;
using Microsoft.WindowsAPICodePack.Dialogs;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Welletec.AU.DiagnosticNotificationPlugin.Controls
{
    public partial class SettingsControl : UserControl
    {
        public SettingsViewModel ViewModel
        {
            get => (SettingsViewModel)DataContext;
        }

        public SettingsControl()
        {
            InitializeComponent();
            DataContext = new SettingsViewModel(this);
        }

        private void btn_OpenFolder_Click(object sender, RoutedEventArgs e)
        {
            using (var dialog = new CommonOpenFileDialog())
            {
                dialog.IsFolderPicker = true;
                dialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyComputer);
                dialog.Multiselect = false;
                dialog.RestoreDirectory = true;
                if (dialog.ShowDialog(Application.Current.MainWindow) == CommonFileDialogResult.Ok)
                {
                    // The LocalPath setter recomputes IsValid before Save passes the new folder
                    // on.
                    ViewModel.LocalPath = dialog.FileName;
                    ViewModel.Save();
                }
            }
        }

        private void send_chk_Click(object sender, RoutedEventArgs e)
        {
            // The ServerType setter calls Save itself, so no separate save is needed here.
            ViewModel.ServerType = 0;
        }

        private void local_chk_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.ServerType = 1;
        }
    }
}
