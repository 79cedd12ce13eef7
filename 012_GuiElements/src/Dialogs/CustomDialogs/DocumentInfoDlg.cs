using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using GuiElements.Dialogs.BaseDialogControls;

namespace GuiElements.Dialogs.CustomDialogs
{
    /// <summary>
    /// Shows the information about a document as name/value lines that the host adds.
    /// </summary>
    public class DocumentInfoDlg : UserControl, IBaseDialogControl
    {
        public DocumentInfoDlg()
        {
            InfoItems = new ObservableCollection<Tuple<string, string>>();
            var grid = new DataGrid
            {
                ItemsSource = InfoItems,
                IsReadOnly = true,
                AutoGenerateColumns = false,
                HeadersVisibility = DataGridHeadersVisibility.None,
                MinWidth = 350,
                MaxHeight = 400
            };
            grid.Columns.Add(new DataGridTextColumn { Binding = new System.Windows.Data.Binding("Item1") });
            grid.Columns.Add(new DataGridTextColumn { Binding = new System.Windows.Data.Binding("Item2"), Width = new DataGridLength(1, DataGridLengthUnitType.Star) });
            Content = grid;
        }

        public ObservableCollection<Tuple<string, string>> InfoItems { get; }

        public void AddInfo(string name, string value)
        {
            InfoItems.Add(Tuple.Create(name, value));
        }

        public void ClearInfo()
        {
            InfoItems.Clear();
        }

        public virtual bool PositiveButtonClick() => true;
        public virtual bool NegativeButtonClick() => true;
        public virtual bool CancelButtonClick() => true;
        public virtual bool AdditionalButtonClick() => true;
        public virtual void HelpButtonClick() { }
        public virtual object GetData() => null;
        public virtual UIElement GetElementToFocus() => null;
        public void OnParentNotify(IntPtr wParam, IntPtr lParam) { }
    }
}
