using System;
using System.Windows;
using System.Windows.Controls;
using GuiElements.Dialogs.BaseDialogControls;

namespace GuiElements.Dialogs.CustomDialogs
{
    /// <summary>
    /// Body of the message shown when a document of the recent list is missing. The host supplies
    /// the caption and the buttons (remove from the list / cancel) and reads the pressed button.
    /// </summary>
    public class RecentMissingDlg : UserControl, IBaseDialogControl
    {
        public RecentMissingDlg(string docName)
        {
            DocName = docName;
            Content = new TextBlock
            {
                TextWrapping = TextWrapping.Wrap,
                MaxWidth = 450,
                Text = string.Format("Документ «{0}» не найден. Удалить его из списка последних документов?", docName)
            };
        }

        public string DocName { get; }

        public virtual bool PositiveButtonClick() => true;
        public virtual bool NegativeButtonClick() => true;
        public virtual bool CancelButtonClick() => true;
        public virtual bool AdditionalButtonClick() => true;
        public virtual void HelpButtonClick() { }
        public virtual object GetData() => DocName;
        public virtual UIElement GetElementToFocus() => null;
        public void OnParentNotify(IntPtr wParam, IntPtr lParam) { }
    }
}
