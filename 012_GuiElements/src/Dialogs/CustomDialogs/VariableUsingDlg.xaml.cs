/*
 * Supplies the content of a message dialog about a variable and the objects that use it.
 * MessageType, MessageText, VariableName and ObjectsUsingText are exposed as dependency properties
 * for binding. When the control loads, MessageType picks the hosting window's accent brush and the
 * sign glyph and colour from application resources, and ObjectsUsingText is copied into the
 * objects text box. Every button handler accepts and no data is returned.
 */
using GuiElements.Dialogs.BaseDialogControls;
using GuiElements.Dialogs.Messages;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Property = GuiElements.Property;


namespace GuiElements.Dialogs.CustomDialogs
{
    public partial class VariableUsingDlg : UserControl, IBaseDialogControl
    {
        #region Dependency properties
        /// <summary>
        /// Defaults to ms_Warning, so a caller that never sets MessageType gets the warning brush
        /// and sign.
        /// </summary>
        public static readonly DependencyProperty MessageTypeProperty =
            DependencyProperty.Register("MessageType",
            typeof(MessageBoxStatus),
            typeof(VariableUsingDlg),
            new PropertyMetadata(MessageBoxStatus.ms_Warning));

        public static readonly DependencyProperty MessageTextProperty =
            DependencyProperty.Register("MessageText",
            typeof(string),
            typeof(VariableUsingDlg),
            new PropertyMetadata(String.Empty));

        public static readonly DependencyProperty VariableNameProperty =
            DependencyProperty.Register("VariableName",
            typeof(string),
            typeof(VariableUsingDlg),
            new PropertyMetadata(String.Empty));

        /// <summary>
        /// Read only on load to build the text box document; setting it after load does not change
        /// what is shown.
        /// </summary>
        public static readonly DependencyProperty ObjectsUsingTextProperty =
            DependencyProperty.Register("ObjectsUsingText",
            typeof(string),
            typeof(VariableUsingDlg),
            new PropertyMetadata(String.Empty));
        #endregion

        #region Public properties

        public MessageBoxStatus MessageType
        {
            get { return (MessageBoxStatus)GetValue(MessageTypeProperty); }
            set { SetValue(MessageTypeProperty, value); }
        }

        public string MessageText
        {
            get { return (string)GetValue(MessageTextProperty); }
            set { SetValue(MessageTextProperty, value); }
        }

        public string VariableName
        {
            get { return (string)GetValue(VariableNameProperty); }
            set { SetValue(VariableNameProperty, value); }
        }

        public string ObjectsUsingText
        {
            get { return (string)GetValue(ObjectsUsingTextProperty); }
            set { SetValue(ObjectsUsingTextProperty, value); }
        }
        #endregion

        public VariableUsingDlg()
        {
            InitializeComponent();

            Loaded += SaveRefDocDlg_Loaded;
        }

        /// <summary>
        /// Runs on Loaded, after the control has joined the visual tree, so the parent Window
        /// lookup for the accent brush can succeed.
        /// </summary>
        protected void SaveRefDocDlg_Loaded(object sender, RoutedEventArgs e)
        {
            // Each case looks up a brush and a glyph by resource key; a missing key or a value of
            // the wrong type gives null through the as casts. Values outside the four cases keep
            // the sign's XAML defaults and leave the window accent unchanged.
            switch (this.MessageType)
            {
                case MessageBoxStatus.ms_Warning:
                    Property.SetAccentBrush(GuiUtils.VisualTreeHelper.GetParent<Window>(this),
                        Application.Current.Resources["MessageCentreWarningIconBrush"] as Brush);
                    PART_MessageSign.Text = Application.Current.Resources["WarningIcon"] as string;
                    PART_MessageSign.Foreground = Application.Current.Resources["MessageCentreWarningIconBrush"] as Brush;
                    break;
                case MessageBoxStatus.ms_Information:
                    Property.SetAccentBrush(GuiUtils.VisualTreeHelper.GetParent<Window>(this),
                        Application.Current.Resources["MessageCentreInformationIconBrush"] as Brush);
                    PART_MessageSign.Text = Application.Current.Resources["ErrorIcon"] as string;
                    PART_MessageSign.Foreground = Application.Current.Resources["MessageCentreInformationIconBrush"] as Brush;
                    break;
                case MessageBoxStatus.ms_Confirmation:
                    Property.SetAccentBrush(GuiUtils.VisualTreeHelper.GetParent<Window>(this),
                        Application.Current.Resources["MessageCentreInfoIconBrush"] as Brush);
                    PART_MessageSign.Text = Application.Current.Resources["InfoIcon"] as string;
                    PART_MessageSign.Foreground = Application.Current.Resources["MessageCentreInfoIconBrush"] as Brush;
                    break;
                case MessageBoxStatus.ms_Error:
                    Property.SetAccentBrush(GuiUtils.VisualTreeHelper.GetParent<Window>(this),
                        Application.Current.Resources["MessageCentreErrorIconBrush"] as Brush);
                    PART_MessageSign.Text = Application.Current.Resources["ErrorIcon"] as string;
                    PART_MessageSign.Foreground = Application.Current.Resources["MessageCentreErrorIconBrush"] as Brush;
                    break;
                default:
                    break;
            }

            // A new FlowDocument replaces any previous content each time the control loads,
            // holding the whole text as one paragraph.
            PART_ObjectsTextBox.Document = new FlowDocument(new Paragraph(new Run(ObjectsUsingText)));
        }

        /// <summary>
        /// The button handlers return true and store nothing. Because they are virtual, a derived
        /// dialog can override them to validate input or record a result.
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
