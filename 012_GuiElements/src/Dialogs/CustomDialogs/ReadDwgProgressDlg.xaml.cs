/*
 * Provides the content of a DWG-reading progress dialog as an IBaseDialogControl: every button
 * callback accepts, help and parent notifications do nothing, and it returns no data and no
 * element to focus. Its content comes entirely from the XAML loaded by InitializeComponent.
 */
using GuiElements.Dialogs.BaseDialogControls;
using System;
using System.Windows;
using System.Windows.Controls;

namespace GuiElements.Dialogs.CustomDialogs
{
    public partial class ReadDwgProgressDlg : UserControl, IBaseDialogControl
    {
        public ReadDwgProgressDlg()
        {
            InitializeComponent();
        }

        public virtual bool PositiveButtonClick()
        {
            return true;
        }

        public virtual bool NegativeButtonClick()
        {
            return true;
        }

        public virtual bool CancelButtonClick()
        {
            return true;
        }

        public virtual bool AdditionalButtonClick()
        {
            return true;
        }

        public virtual void HelpButtonClick()
        {
        }

        public virtual object GetData()
        {
            return null;
        }

        public virtual UIElement GetElementToFocus()
        {
            return null;
        }

        public void OnParentNotify(IntPtr wParam, IntPtr lParam)
        {
        }
    }
}
