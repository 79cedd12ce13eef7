/*
 * Message content shown inside a dialog window, implementing IBaseDialogControl with a message, an
 * object name, an explanation and an optional list of check items. On load it looks up the hosting
 * Window and sets its accent brush from the message status. A "check all" box and the individual
 * items keep each other in step: the all-box pushes its state to every item, and item changes set
 * the all-box to true, false or indeterminate. A shared flag stops these updates from triggering
 * each other. The button handlers record which button was pressed in Result.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using GuiUtils;
using GuiElements.Dialogs.BaseDialogControls;
using GuiElements.UIControls;
using GuiElements.Commands;
using GuiElements.GuiSettings;

namespace GuiElements.Dialogs.Messages
{
    /// <summary>
    /// Interaction logic for MessageBox.xaml
    /// </summary>
    public partial class MessageBox : UserControl, IBaseDialogControl
    {
        /// <summary>
        /// All three properties default to an empty string.
        /// </summary>
        public static readonly DependencyProperty MessageStringProperty = DependencyProperty.Register(
                  "MessageString", typeof(String), typeof(UserControl), new FrameworkPropertyMetadata(string.Empty));

        public static readonly DependencyProperty ObjectNameStringProperty = DependencyProperty.Register(
                  "ObjectNameString", typeof(string), typeof(UserControl), new FrameworkPropertyMetadata(string.Empty));

        public static readonly DependencyProperty ExplanationStringProperty = DependencyProperty.Register(
                  "ExplanationString", typeof(string), typeof(UserControl), new FrameworkPropertyMetadata(string.Empty));

        public string MessageString
        {
            get { return (string)this.GetValue(MessageStringProperty).ToString(); }
            set { this.SetValue(MessageStringProperty, value); }
        }

        public string ObjectNameString
        {
            get { return (string)this.GetValue(ObjectNameStringProperty).ToString(); }
            set { this.SetValue(ObjectNameStringProperty, value); }
        }

        public string ExplanationString
        {
            get { return (string)this.GetValue(ExplanationStringProperty).ToString(); }
            set { this.SetValue(ExplanationStringProperty, value); }
        }

        private ObservableCollection<MessageBoxCheckItemModel> _checkItemCollection;

        private MessageBoxStatus _messageStatus;

        /// <summary>
        /// Re-entrancy guard: while one side updates the other, the resulting check events are
        /// ignored.
        /// </summary>
        private bool _enabledCheckEvents; 

        public MessageBox(MessageBoxStatus ms)
        {
            _enabledCheckEvents = true;
            _messageStatus = ms;
            _checkItemCollection = new ObservableCollection<MessageBoxCheckItemModel>();
            // Result starts as Cancel until one of the button handlers sets it.
            Result = Buttons.Cancel;
            InitializeComponent();
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            Loaded += MessageBox_Loaded;
            Unloaded += MessageBox_Unloaded;
        }

        private void MessageBox_Loaded(object sender, RoutedEventArgs e)
        {
            var hostDialog = GuiUtils.VisualTreeHelper.GetParent<Window>(this, null);

            if (hostDialog != null)
            {
                Brush brush = null;
                // Warning, Error/Deletion, Confirmation and Information each select an application
                // resource brush; any other status passes a null brush.
                switch (_messageStatus)
                {
                    case MessageBoxStatus.ms_Warning:
                        brush = Application.Current.Resources["MessageCentreWarningIconBrush"] as Brush;
                        break;
                    case MessageBoxStatus.ms_Error:
                    case MessageBoxStatus.ms_Deletion:
                        brush = Application.Current.Resources["MessageCentreErrorIconBrush"] as Brush;
                        break;
                    case MessageBoxStatus.ms_Confirmation:
                        brush = Application.Current.Resources["MessageCentreInfoIconBrush"] as Brush;
                        break;
                    case MessageBoxStatus.ms_Information:
                        brush = Application.Current.Resources["MessageCentreInformationIconBrush"] as Brush;
                        break;
                }
                Property.SetAccentBrush(hostDialog, brush);
            }
            
            if (ProductInfo.IsTestMode)
            {
                // In test mode each item gets a Uid from its position, such as "|CheckItem0" and
                // "|CheckItem1".
                for (int i = 0; i < CheckItemCollection.Count; i++)
                    CheckItemCollection[i].Uid = "|CheckItem" + i.ToString();
            }

            // Subscribed on Loaded and removed on Unloaded, so repeated loading does not add
            // handlers twice.
            CheckBoxAll.Checked += CheckBoxAll_CheckedUnchecked;
            CheckBoxAll.Unchecked += CheckBoxAll_CheckedUnchecked;
        }

        private void MessageBox_Unloaded(object sender, RoutedEventArgs e)
        {
            CheckBoxAll.Checked -= CheckBoxAll_CheckedUnchecked;
            CheckBoxAll.Unchecked -= CheckBoxAll_CheckedUnchecked;
        }

        private void CheckBoxAll_CheckedUnchecked(object sender, RoutedEventArgs e)
        {
            if (_enabledCheckEvents)
            {
                _enabledCheckEvents = false;
                foreach (var i in CheckItemCollection)
                    i.IsChecked = CheckBoxAll.IsChecked.GetValueOrDefault();
                _enabledCheckEvents = true;
            }
        }

        private void CheckItem_CheckedUnchecked(object sender, RoutedEventArgs e)
        {
            // Does nothing for an empty list; otherwise compares every item with the first one.
            if (_enabledCheckEvents && CheckItemCollection.Count > 0)
            {
                _enabledCheckEvents = false;
                bool? _check = CheckItemCollection[0].IsChecked;
                for (int i = 0; i < CheckItemCollection.Count; i++)
                {
                    if (CheckItemCollection[i].IsChecked != _check)
                    {
                        // One mismatch is enough: for items [true, true, false] the all-box
                        // becomes indeterminate, and for [true, true, true] it becomes checked.
                        _check = null;
                        break;
                    }
                }
                CheckBoxAll.IsChecked = _check;
                _enabledCheckEvents = true;
            }
        }

        private void CheckBoxControl_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Keyboard focus on a check box selects its item in the list.
            CheckList.SelectedItem = (sender as CheckBoxControl).DataContext as MessageBoxCheckItemModel; 
        }

        public bool PositiveCopyMessage { get; set; }

        public bool PositiveButtonClick()
        {
            Result = Buttons.Positive;

            // With PositiveCopyMessage set, the message text is copied to the clipboard and false
            // is returned, while the other button handlers return true.
            if (PositiveCopyMessage)
            {
                ClipboardUtils.SetDataObject(MessageString, true);
                return false;
            }

            return true;
        }

        public bool NegativeButtonClick()
        {
            Result = Buttons.Negative;
            return true;
        }

        public bool CancelButtonClick()
        {
            Result = Buttons.Cancel;
            return true;
        }

        public bool AdditionalButtonClick()
        {
            Result = Buttons.Additional;
            return true;
        }

        public void HelpButtonClick()
        { }

        /// <summary>
        /// Returns nothing and leaves focus to the host, which then falls back to its own buttons.
        /// </summary>
        public virtual Object GetData()
        {
            return null;
        }

        public virtual UIElement GetElementToFocus()
        {
            return null;
        }

        public void OnParentNotify(IntPtr wParam, IntPtr lParam)
        { }

        public MessageBoxStatus Status
        {
            get { return _messageStatus; }
        }

        public Buttons Result { get; private set; }

        public ObservableCollection<MessageBoxCheckItemModel> CheckItemCollection
        {
            get { return _checkItemCollection; }
        }
    }
}
