/*
 * WPF user control that serves as the content of a component deletion dialog. It exposes the
 * component name and a DeleteWholeOperation flag as dependency properties for XAML binding, plus a
 * string collection of instances. Its IBaseDialogControl members are virtual with fixed results:
 * every button handler returns true, and GetData and GetElementToFocus return null.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using GuiElements.Dialogs.BaseDialogControls;

namespace GuiElements.Dialogs.CustomDialogs
{
    public partial class DeleteComponentDlg : UserControl, IBaseDialogControl
    {
        public static readonly DependencyProperty ComponentNameProperty;

        public static readonly DependencyProperty DeleteWholeOperationProperty;

        public string ComponentName
        {
            get { return (string) GetValue(ComponentNameProperty); }
            set { SetValue(ComponentNameProperty, value); }
        }

        public bool DeleteWholeOperation
        {
            get { return (bool) GetValue(DeleteWholeOperationProperty); }
            set { SetValue(DeleteWholeOperationProperty, value); }
        }

        private ObservableCollection<string> _instanceCollection;

        /// <summary>
        /// Runs once before the first instance, so both properties are registered before any getter
        /// calls GetValue. ComponentName defaults to an empty string and DeleteWholeOperation to
        /// true. The style key override makes the control look up a default style keyed by its own
        /// type.
        /// </summary>
        static DeleteComponentDlg()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DeleteComponentDlg),
                new FrameworkPropertyMetadata(typeof(DeleteComponentDlg)));
            ComponentNameProperty = DependencyProperty.Register(
                "ComponentName",
                typeof(string),
                typeof(DeleteComponentDlg),
                new PropertyMetadata(string.Empty));
            DeleteWholeOperationProperty = DependencyProperty.Register(
                "DeleteWholeOperation",
                typeof(bool),
                typeof(DeleteComponentDlg),
                new PropertyMetadata(true));
        }
    
        public DeleteComponentDlg()
        {
            InitializeComponent();
            // A bound list sees items added to this one collection later, because
            // ObservableCollection raises change notifications.
            _instanceCollection = new ObservableCollection<string>();
        }

        /// <summary>
        /// Derived dialogs can override these hooks to return a different result for a button.
        /// </summary>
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
        { }

        public virtual object GetData()
        {
            return null;
        }

        public virtual UIElement GetElementToFocus()
        {
            return null;
        }

        public void OnParentNotify(IntPtr wParam, IntPtr lParam)
        { }

        /// <summary>
        /// There is no setter, so callers fill and clear this same collection rather than replacing
        /// it.
        /// </summary>
        public ObservableCollection<string> InstanceCollection=>_instanceCollection;

    }
}
