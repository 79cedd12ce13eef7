/*
 * Shows a read error inside a dialog, with a status icon, the error text, a details box and a link
 * to help. Callers set the dependency properties, and OnApplyTemplate fetches the named template
 * parts. On Loaded, the status picks the icon and the owning window's accent brush, and the
 * details box is filled from DetailsHtml or DetailsText. A Click handler for the help link is
 * attached on Loaded and removed on Unloaded. The IBaseDialogControl members accept every button
 * and return no data.
 */
using GuiElements.ApplicationCommands;
using GuiElements.Dialogs.BaseDialogControls;
using GuiElements.UIControls;
using GuiUtils;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Windows.Markup;

namespace GuiElements.Dialogs.CustomDialogs
{
    public partial class ReadErrorDlg : UserControl, IBaseDialogControl
    {
        /// <summary>
        /// The status defaults to ms_Warning, so a dialog whose caller never sets it shows the
        /// warning icon and accent.
        /// </summary>
        public static readonly DependencyProperty MessageTypeProperty = DependencyProperty.Register("MessageType", typeof(Dialogs.Messages.MessageBoxStatus), typeof(ReadErrorDlg), new PropertyMetadata(Dialogs.Messages.MessageBoxStatus.ms_Warning));
        public static readonly DependencyProperty ErrorTextProperty = DependencyProperty.Register("ErrorText", typeof(string), typeof(ReadErrorDlg), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty DetailsLabelProperty = DependencyProperty.Register("DetailsLabel", typeof(string), typeof(ReadErrorDlg), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty DetailsTextProperty = DependencyProperty.Register("DetailsText", typeof(string), typeof(ReadErrorDlg), new PropertyMetadata(string.Empty));
        /// <summary>
        /// When non-empty, DetailsHtml is used in the details box in place of DetailsText; both
        /// default to empty.
        /// </summary>
        public static readonly DependencyProperty DetailsHtmlProperty = DependencyProperty.Register("DetailsHtml", typeof(string), typeof(ReadErrorDlg), new PropertyMetadata(string.Empty));
        /// <summary>
        /// The help id defaults to -1 and is read only when the how-to-fix link is clicked, where a
        /// fixed offset is added to it before the help command runs.
        /// </summary>
        public static readonly DependencyProperty HowToFixHelpIdProperty = DependencyProperty.Register("HowToFixHelpId", typeof(int), typeof(ReadErrorDlg), new PropertyMetadata(-1));

        public Dialogs.Messages.MessageBoxStatus MessageType
        {
            get { return (Dialogs.Messages.MessageBoxStatus)GetValue(MessageTypeProperty); }
            set { SetValue(MessageTypeProperty, value); }
        }

        public string ErrorText
        {
            get { return (string)GetValue(ErrorTextProperty); }
            set { SetValue(ErrorTextProperty, value); }
        }

        public string DetailsLabel
        {
            get { return (string)GetValue(DetailsLabelProperty); }
            set { SetValue(DetailsLabelProperty, value); }
        }

        public string DetailsText
        {
            get { return (string)GetValue(DetailsTextProperty); }
            set { SetValue(DetailsTextProperty, value); }
        }

        public string DetailsHtml
        {
            get { return (string)GetValue(DetailsHtmlProperty); }
            set { SetValue(DetailsHtmlProperty, value); }
        }

        public int HowToFixHelpId
        {
            get { return (int)GetValue(HowToFixHelpIdProperty); }
            set { SetValue(HowToFixHelpIdProperty, value); }
        }

        /// <summary>
        /// Template parts looked up in OnApplyTemplate; each is null if the applied template has no
        /// part with that name and type.
        /// </summary>
        private TextBlock _messageSign;
        private RichTextBoxControl _detailsTextBox;
        private LinkLabelControl _howToFixLinkButton;

        static ReadErrorDlg()
        {
            // Makes WPF look up a style keyed by this type, which supplies the template whose
            // PART_ elements are read in OnApplyTemplate.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ReadErrorDlg), new FrameworkPropertyMetadata(typeof(ReadErrorDlg)));
        }

        public ReadErrorDlg()
        {
            InitializeComponent();
            // Loaded and Unloaded can each fire more than once, so the link's Click handler is
            // added in one and removed in the other to keep the subscriptions paired.
            Loaded += ReadErrorDlg_Loaded;
            Unloaded += ReadErrorDlg_Unloaded;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _messageSign = GetTemplateChild("PART_MessageSign") as TextBlock;
            _detailsTextBox = GetTemplateChild("PART_DetailsTextBox") as RichTextBoxControl;
            _howToFixLinkButton = GetTemplateChild("PART_HowToFixLinkButton") as LinkLabelControl;
        }

        protected void ReadErrorDlg_Loaded(object sender, RoutedEventArgs e)
        {
            // Sets the warning accent first, so a status with no case below still leaves the
            // window with an accent brush.
            Property.SetAccentBrush(GuiUtils.VisualTreeHelper.GetParent<Window>(this, null), Application.Current.Resources["MessageCentreWarningIconBrush"] as System.Windows.Media.Brush);
            // Each listed status sets the parent window's accent brush, the icon glyph taken from
            // application resources, and the icon's colour.
            switch (MessageType)
            {
                case Dialogs.Messages.MessageBoxStatus.ms_Warning:
                    Property.SetAccentBrush(GuiUtils.VisualTreeHelper.GetParent<Window>(this, null), Application.Current.Resources["MessageCentreWarningIconBrush"] as System.Windows.Media.Brush);
                    _messageSign.Text = Application.Current.Resources["WarningIcon"] as string;
                    _messageSign.Foreground = Application.Current.Resources["MessageCentreWarningIconBrush"] as System.Windows.Media.Brush;
                    break;
                case Dialogs.Messages.MessageBoxStatus.ms_Information:
                    Property.SetAccentBrush(GuiUtils.VisualTreeHelper.GetParent<Window>(this, null), Application.Current.Resources["MessageCentreInformationIconBrush"] as System.Windows.Media.Brush);
                    _messageSign.Text = Application.Current.Resources["ErrorIcon"] as string;
                    _messageSign.Foreground = Application.Current.Resources["MessageCentreInformationIconBrush"] as System.Windows.Media.Brush;
                    break;
                case Dialogs.Messages.MessageBoxStatus.ms_Confirmation:
                    Property.SetAccentBrush(GuiUtils.VisualTreeHelper.GetParent<Window>(this, null), Application.Current.Resources["MessageCentreInfoIconBrush"] as System.Windows.Media.Brush);
                    _messageSign.Text = Application.Current.Resources["InfoIcon"] as string;
                    _messageSign.Foreground = Application.Current.Resources["MessageCentreInfoIconBrush"] as System.Windows.Media.Brush;
                    break;
                case Dialogs.Messages.MessageBoxStatus.ms_Error:
                    Property.SetAccentBrush(GuiUtils.VisualTreeHelper.GetParent<Window>(this, null), Application.Current.Resources["MessageCentreErrorIconBrush"] as System.Windows.Media.Brush);
                    _messageSign.Text = Application.Current.Resources["ErrorIcon"] as string;
                    _messageSign.Foreground = Application.Current.Resources["MessageCentreErrorIconBrush"] as System.Windows.Media.Brush;
                    break;
            }

            // Empty HTML means DetailsText is wrapped in a single paragraph; non-empty HTML is
            // converted to XAML and parsed into a FlowDocument instead.
            if (_detailsTextBox != null)
            {
                if (string.IsNullOrEmpty(DetailsHtml))
                {
                    _detailsTextBox.Document = new FlowDocument(new Paragraph(new Run(DetailsText)));
                }
                else
                {
                    try
                    {
                        _detailsTextBox.Document = XamlReader.Parse(HtmlToXamlConverter.ConvertHtmlToXaml(DetailsHtml, true)) as FlowDocument;
                    }
                    catch (Exception)
                    {
                        // If conversion or parsing throws, the raw HTML is shown as plain text so
                        // the box is still filled.
                        _detailsTextBox.Document = new FlowDocument(new Paragraph(new Run(DetailsHtml)));
                    }
                }
            }

            if (_howToFixLinkButton != null)
            {
                // Subscribed here rather than in OnApplyTemplate so that it matches the removal in
                // ReadErrorDlg_Unloaded.
                _howToFixLinkButton.Click += HowToFixLinkButton_Click;
            }
        }

        private void ReadErrorDlg_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_howToFixLinkButton != null)
            {
                _howToFixLinkButton.Click -= HowToFixLinkButton_Click;
            }
        }

        private void HowToFixLinkButton_Click(object sender, RoutedEventArgs e)
        {
            // Passes the owning window's native handle to the help command, together with the id
            // plus 0x00020000. For example, id 5 becomes 0x00020005, and the default -1 becomes
            // 0x0001FFFF.
            GuiCommands.DialogHelp.Execute(new WindowInteropHelper(Window.GetWindow(this)).Handle,
                (ApplicationCommands.HelpCommandOffset)(HowToFixHelpId + 0x00020000));
        }

        private void ContextMenu_CopyAllClick(object sender, RoutedEventArgs e)
        {
            if (_detailsTextBox != null)
            {
                // Copies the whole details document, from ContentStart to ContentEnd, as plain
                // text without formatting.
                ClipboardUtils.SetDataObject(new TextRange(_detailsTextBox.Document.ContentStart, _detailsTextBox.Document.ContentEnd).Text, true);
            }
        }

        #region IBaseDialogControl Members
        /// <summary>
        /// Each button handler returns true and does nothing else; they are virtual so a derived
        /// dialog can change that.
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

        public object GetData()
        {
            // This dialog yields no result data.
            return null;
        }

        public virtual UIElement GetElementToFocus()
        {
            // Null means the control names no element to receive initial focus.
            return null;
        }

        /// <summary>
        /// Parent notifications are ignored.
        /// </summary>
        public void OnParentNotify(IntPtr wParam, IntPtr lParam)
        {
        }
        #endregion
    }
}
