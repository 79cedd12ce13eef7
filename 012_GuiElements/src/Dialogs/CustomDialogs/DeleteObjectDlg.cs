using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using GuiElements.Dialogs.BaseDialogControls;

namespace GuiElements.Dialogs.CustomDialogs
{
    /// <summary>
    /// Confirms the deletion of objects: the host sets the message and the names of the objects
    /// to delete; the pressed button is the answer.
    /// </summary>
    public class DeleteObjectDlg : UserControl, IBaseDialogControl
    {
        private readonly TextBlock _message = new TextBlock { TextWrapping = TextWrapping.Wrap };

        public DeleteObjectDlg()
        {
            ObjectNames = new ObservableCollection<string>();
            var panel = new DockPanel { Margin = new Thickness(8), MaxWidth = 450 };
            DockPanel.SetDock(_message, Dock.Top);
            panel.Children.Add(_message);
            panel.Children.Add(new ListBox { ItemsSource = ObjectNames, MaxHeight = 300, Margin = new Thickness(0, 8, 0, 0) });
            Content = panel;
        }

        public string Message
        {
            get => _message.Text;
            set => _message.Text = value;
        }

        public ObservableCollection<string> ObjectNames { get; }

        public void AddObjectName(string name)
        {
            ObjectNames.Add(name);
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
