using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using GuiElements.Dialogs.BaseDialogControls;

namespace GuiElements.Dialogs.CustomDialogs
{
    /// <summary>
    /// List of the groups of a document: the host fills it, the user selects, renames (F2, double
    /// click), adds or deletes groups, and each change is reported to the host by an event.
    /// </summary>
    public partial class GroupsDlg : UserControl, IBaseDialogControl
    {
        public static readonly IValueConverter NotNullConverter = new NotNullToBoolConverter();

        public event Action<string> SelectedGroupChanged;
        public event Action<string, string> GroupRenamed;
        public event Action GroupAddRequested;
        public event Action<string> GroupDeleteRequested;

        public GroupsDlg()
        {
            Groups = new ObservableCollection<string>();
            InitializeComponent();
        }

        public ObservableCollection<string> Groups { get; }

        public string SelectedGroup => _groupsList.SelectedItem as string;

        public void AddGroup(string name)
        {
            Groups.Add(name);
        }

        public void ClearGroups()
        {
            Groups.Clear();
        }

        public void SelectGroup(int index)
        {
            _groupsList.SelectedIndex = index >= 0 && index < Groups.Count ? index : -1;
        }

        private void GroupsList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SelectedGroupChanged?.Invoke(SelectedGroup);
        }

        private void GroupsList_GroupNameChanged(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            var args = e as RenameEventArgs;
            if (args == null || args.OldName == args.NewName)
            {
                return;
            }
            int index = Groups.IndexOf(args.OldName);
            if (index >= 0)
            {
                Groups[index] = args.NewName;
                _groupsList.SelectedIndex = index;
            }
            GroupRenamed?.Invoke(args.OldName, args.NewName);
        }

        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            GroupAddRequested?.Invoke();
        }

        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedGroup != null)
            {
                GroupDeleteRequested?.Invoke(SelectedGroup);
            }
        }

        public virtual bool PositiveButtonClick() => true;
        public virtual bool NegativeButtonClick() => true;
        public virtual bool CancelButtonClick() => true;
        public virtual bool AdditionalButtonClick() => true;
        public virtual void HelpButtonClick() { }
        public virtual object GetData() => Groups.ToList();
        public virtual UIElement GetElementToFocus() => _groupsList;
        public void OnParentNotify(IntPtr wParam, IntPtr lParam) { }

        private sealed class NotNullToBoolConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value != null;
            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => Binding.DoNothing;
        }
    }

    /// <summary>
    /// List box of GroupsDlg whose rows are renameable GroupsDlgListBoxItem.
    /// </summary>
    public class GroupsDlgListBox : ListBox
    {
        protected override DependencyObject GetContainerForItemOverride() => new GroupsDlgListBoxItem();

        protected override bool IsItemItsOwnContainerOverride(object item) => item is GroupsDlgListBoxItem;
    }
}
