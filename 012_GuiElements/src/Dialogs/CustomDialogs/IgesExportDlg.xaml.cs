/*
 * A WPF content control for an IGES export dialog that holds no export logic of its own. The host
 * sets dependency properties for the source and output paths, one-file mode, the current-document
 * checkbox, and per-file error flags with three-part error texts. Button clicks and checkbox
 * changes are passed back through events. When the control is Loaded it finds its hosting
 * ContentDialog and applies the initial button labels and error borders. After that,
 * OnPropertyChanged keeps them in sync. While either error flag is true, the dialog's positive
 * button is hidden.
 */
using GuiElements.Dialogs.BaseDialogControls;
using GuiElements.Localization.Provider;
using GuiElements.UIControls;
using GuiUtils;
using System;
using System.Windows;
using System.Windows.Controls;
using static GuiElements.Property;

namespace GuiElements.Dialogs.CustomDialogs
{
    using Utils = GuiElements.Localization.Provider.Utils;
    public partial class IgesExportDlg : UserControl, IBaseDialogControl
    {
        #region MetaData

        // Кнопка "На вкладку Файлы"
        public static readonly DependencyProperty FilesTabVisibleProperty = DependencyProperty.Register(
           nameof(FilesTabVisible),
           typeof(bool),
           typeof(IgesExportDlg),
           new FrameworkPropertyMetadata(false));

        public bool FilesTabVisible
        {
            get => (bool)GetValue(FilesTabVisibleProperty);
            set => SetValue(FilesTabVisibleProperty, value);
        }

        public static readonly DependencyProperty OneFileProperty = DependencyProperty.Register(
            nameof(OneFile),
            typeof(bool),
            typeof(IgesExportDlg),
            new FrameworkPropertyMetadata(false));

        /// <summary>
        /// True gives the write button single-file text; false, the default, gives folder text. A
        /// value left at its default never reaches OnPropertyChanged, so the Loaded handler applies
        /// the folder text itself.
        /// </summary>
        public bool OneFile
        {
            get => (bool)GetValue(OneFileProperty);
            set => SetValue(OneFileProperty, value);
        }

        // Чекбокс "Текущий документ"
        public static readonly DependencyProperty CurrentDocumentProperty = DependencyProperty.Register(
           nameof(CurrentDocument),
           typeof(bool),
           typeof(IgesExportDlg),
           new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Raised after the checkbox is checked or unchecked, carrying the CurrentDocument value
        /// read at that moment. It is raised only once the control is loaded.
        /// </summary>
        public event Action<bool> CurrentDocumentCheckBoxValueChanged;

        public bool CurrentDocument
        {
            get => (bool)GetValue(CurrentDocumentProperty);
            set => SetValue(CurrentDocumentProperty, value);
        }

        public static readonly DependencyProperty CurrentDocumentEnabledProperty = DependencyProperty.Register(
            nameof(CurrentDocumentEnabled),
            typeof(bool),
            typeof(IgesExportDlg),
            new FrameworkPropertyMetadata(false));

        public bool CurrentDocumentEnabled
        {
            get => (bool)GetValue(CurrentDocumentEnabledProperty);
            set => SetValue(CurrentDocumentEnabledProperty, value);
        }

        // Кнопка "Выбрать..."
        public static readonly DependencyProperty SourceFileProperty = DependencyProperty.Register(
            nameof(SourceFile),
            typeof(string),
            typeof(IgesExportDlg),
            new FrameworkPropertyMetadata(string.Empty));

        /// <summary>
        /// The control opens no picker itself. A subscriber must choose the file and write the
        /// result back into SourceFile.
        /// </summary>
        public event Action SourceFileButtonClick;
        
        public string SourceFile
        {
            get => (string)GetValue(SourceFileProperty);
            set => SetValue(SourceFileProperty, value);
        }

        // Кнопка "Записать в файл"
        public static readonly DependencyProperty OutputFileProperty = DependencyProperty.Register(
           nameof(OutputFile),
           typeof(string),
           typeof(IgesExportDlg),
           new FrameworkPropertyMetadata(string.Empty));

        /// <summary>
        /// Raised by the output file button. As with the source button, the subscriber decides the
        /// output path and sets OutputFile.
        /// </summary>
        public event Action WriteToFileButtonClick;

        public string OutputFile
        {
            get => (string)GetValue(OutputFileProperty);
            set => SetValue(OutputFileProperty, value);
        }

        // Ошибка входного файла
        public static readonly DependencyProperty SourceFileHasErrorProperty = DependencyProperty.Register(
           nameof(SourceFileHasError),
           typeof(bool),
           typeof(IgesExportDlg),
           new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Setting this after load adds or removes a colored border on the source button and
        /// updates the positive button.
        /// </summary>
        public bool SourceFileHasError
        {
            get => (bool)GetValue(SourceFileHasErrorProperty);
            set => SetValue(SourceFileHasErrorProperty, value);
        }

        /// <summary>
        /// Each error message is stored as three strings: text before, the file path, and text
        /// after. This class only stores them and never joins them.
        /// </summary>
        public static readonly DependencyProperty SourceFileErrorTextBeforeProperty = DependencyProperty.Register(
           nameof(SourceFileErrorTextBefore),
           typeof(string),
           typeof(IgesExportDlg),
           new FrameworkPropertyMetadata(string.Empty));

        public string SourceFileErrorTextBefore
        {
            get => (string)GetValue(SourceFileErrorTextBeforeProperty);
            set => SetValue(SourceFileErrorTextBeforeProperty, value);
        }

        public static readonly DependencyProperty SourceFileErrorFilePathProperty = DependencyProperty.Register(
           nameof(SourceFileErrorFilePath),
           typeof(string),
           typeof(IgesExportDlg),
           new FrameworkPropertyMetadata(string.Empty));

        public string SourceFileErrorFilePath
        {
            get => (string)GetValue(SourceFileErrorFilePathProperty);
            set => SetValue(SourceFileErrorFilePathProperty, value);
        }

        public static readonly DependencyProperty SourceFileErrorTextAfterProperty = DependencyProperty.Register(
           nameof(SourceFileErrorTextAfter),
           typeof(string),
           typeof(IgesExportDlg),
           new FrameworkPropertyMetadata(string.Empty));

        public string SourceFileErrorTextAfter
        {
            get => (string)GetValue(SourceFileErrorTextAfterProperty);
            set => SetValue(SourceFileErrorTextAfterProperty, value);
        }

        // Ошибка выходного файла
        public static readonly DependencyProperty OutputFileHasErrorProperty = DependencyProperty.Register(
           nameof(OutputFileHasError),
           typeof(bool),
           typeof(IgesExportDlg),
           new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Mirrors SourceFileHasError for the output button. Both flags together decide whether the
        /// positive button is shown.
        /// </summary>
        public bool OutputFileHasError
        {
            get => (bool)GetValue(OutputFileHasErrorProperty);
            set => SetValue(OutputFileHasErrorProperty, value);
        }

        public static readonly DependencyProperty OutputFileErrorTextBeforeProperty = DependencyProperty.Register(
           nameof(OutputFileErrorTextBefore),
           typeof(string),
           typeof(IgesExportDlg),
           new FrameworkPropertyMetadata(string.Empty));

        public string OutputFileErrorTextBefore
        {
            get => (string)GetValue(OutputFileErrorTextBeforeProperty);
            set => SetValue(OutputFileErrorTextBeforeProperty, value);
        }

        public static readonly DependencyProperty OutputFileErrorFilePathProperty = DependencyProperty.Register(
           nameof(OutputFileErrorFilePath),
           typeof(string),
           typeof(IgesExportDlg),
           new FrameworkPropertyMetadata(string.Empty));

        public string OutputFileErrorFilePath
        {
            get => (string)GetValue(OutputFileErrorFilePathProperty);
            set => SetValue(OutputFileErrorFilePathProperty, value);
        }

        public static readonly DependencyProperty OutputFileErrorTextAfterProperty = DependencyProperty.Register(
           nameof(OutputFileErrorTextAfter),
           typeof(string),
           typeof(IgesExportDlg),
           new FrameworkPropertyMetadata(string.Empty));

        public string OutputFileErrorTextAfter
        {
            get => (string)GetValue(OutputFileErrorTextAfterProperty);
            set => SetValue(OutputFileErrorTextAfterProperty, value);
        }

        #endregion

        /// <summary>
        /// Null until the Loaded handler runs. The code that hides or shows buttons needs it, so
        /// the control must sit inside a ContentDialog window.
        /// </summary>
        private ContentDialog _dialog;

        public IgesExportDlg()
        {
            InitializeComponent();
            // The window and its ButtonBar can only be reached once the control is in a window, so
            // that setup waits for Loaded instead of running in the constructor.
            Loaded += IgesExportDlg_Loaded;
        }

        /// <summary>
        /// Runs for every dependency property change on this control. OneFile is handled even
        /// before load because the button exists after InitializeComponent. The error flags are
        /// handled only when IsLoaded, because _dialog is still null before that, and the Loaded
        /// handler applies their starting state itself.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.Property == OneFileProperty)
            {
                if ((bool)e.NewValue)
                {
                    // For a single file the header and tooltip share one resource. In folder mode
                    // they use two different resources.
                    _writeToFileButton.Header = Utils.LocText(GuiElements.Properties.Resources.Dialog_WriteToFile, "Braverio");
                    _writeToFileButton.ToolTip = Utils.LocText(GuiElements.Properties.Resources.Dialog_WriteToFile, "Braverio");
                }
                else
                {
                    _writeToFileButton.Header = Utils.LocText(GuiElements.Properties.Resources.Dialog_WriteToFolder, "Braverio");
                    _writeToFileButton.ToolTip = Utils.LocText(GuiElements.Properties.Resources.Dialog_WriteFilesToFolder, "Braverio");
                }
            }
            else if (e.Property == SourceFileHasErrorProperty && IsLoaded)
            {
                if (SourceFileHasError)
                {
                    // The border takes its brush from the error text's Foreground, so the border
                    // matches the message color. The cast gives null if that brush is not a
                    // SolidColorBrush.
                    AddColoredBorderAdorner(_sourceFileButton, _sourceFileErrorText.Foreground as System.Windows.Media.SolidColorBrush);
                }
                else
                {
                    RemoveAdorner(_sourceFileButton, UIControls.AdornerKind.ColoredBorder);
                }

                // This call is repeated in both branches, so clearing an error can show the
                // positive button again as well as hide it.
                UpdatePositiveButtonVisibility();
            }
            else if (e.Property == OutputFileHasErrorProperty && IsLoaded)
            {
                if (OutputFileHasError)
                {
                    AddColoredBorderAdorner(_outputFileButton, _outputFileErrorText.Foreground as System.Windows.Media.SolidColorBrush);
                }
                else
                {
                    RemoveAdorner(_outputFileButton, UIControls.AdornerKind.ColoredBorder);
                }

                UpdatePositiveButtonVisibility();
            }
        }

        private void IgesExportDlg_Loaded(object sender, RoutedEventArgs e)
        {
            // The `as` cast leaves _dialog null if the control is hosted in any other window type.
            _dialog = Window.GetWindow(this) as ContentDialog;

            if (!OneFile)
            {
                _writeToFileButton.Header = Utils.LocText(GuiElements.Properties.Resources.Dialog_WriteToFolder, "Braverio");
                _writeToFileButton.ToolTip = Utils.LocText(GuiElements.Properties.Resources.Dialog_WriteFilesToFolder, "Braverio");
            }

            // With no errors this block is skipped, and the positive button keeps whatever
            // visibility the dialog gave it. The call is made only when at least one error exists.
            if (SourceFileHasError || OutputFileHasError)
            {
                if (SourceFileHasError)
                {
                    AddColoredBorderAdorner(_sourceFileButton, _sourceFileErrorText.Foreground as System.Windows.Media.SolidColorBrush);
                }

                if (OutputFileHasError)
                {
                    AddColoredBorderAdorner(_outputFileButton, _outputFileErrorText.Foreground as System.Windows.Media.SolidColorBrush);
                }

                UpdatePositiveButtonVisibility();
            }
        }

        private void CurrentCheckBox_CheckedUnchecked(object sender, RoutedEventArgs e)
        {
            // A Checked or Unchecked event that fires before load is not forwarded to subscribers.
            if (IsLoaded)
            {
                CurrentDocumentCheckBoxValueChanged?.Invoke(CurrentDocument);
            }
        }

        /// <summary>
        /// This handler and the output button handler only relay the click. With no subscriber the
        /// null-conditional call does nothing.
        /// </summary>
        private void SourceFileButton_Click(object sender, RoutedEventArgs e)
        {
            SourceFileButtonClick?.Invoke();
        }

        private void OutputFileButton_Click(object sender, RoutedEventArgs e)
        {
            WriteToFileButtonClick?.Invoke();
        }

        private void SourceFile_CopyClick(object sender, RoutedEventArgs e)
        {
            // Copies the current SourceFile string, which may be the empty default, passing true
            // as the second argument.
            ClipboardUtils.SetDataObject(SourceFile, true);
        }

        private void OutputFile_CopyClick(object sender, RoutedEventArgs e)
        {
            ClipboardUtils.SetDataObject(OutputFile, true);
        }

        private void UpdatePositiveButtonVisibility()
        {
            // Example: source error true and output error false gives !true && !false = false, so
            // the button is hidden. It is shown only when both flags are false.
            _dialog.ButtonBar.SetButtonVisibility(Buttons.Positive, !SourceFileHasError && !OutputFileHasError);
        }

        /// <summary>
        /// These are the default IBaseDialogControl members. Each button callback returns true and
        /// does nothing else. GetData and GetElementToFocus return null. All are virtual, so a
        /// derived dialog can override them.
        /// </summary>
        public virtual bool PositiveButtonClick() => true;

        public virtual bool NegativeButtonClick() => true;

        public virtual bool CancelButtonClick() => true;

        public virtual bool AdditionalButtonClick() => true;

        public virtual void HelpButtonClick() { }

        public virtual object GetData() => null;

        public virtual UIElement GetElementToFocus() => null;

        /// <summary>
        /// The body is empty, so both message parameters from the parent are ignored.
        /// </summary>
        public void OnParentNotify(IntPtr wParam, IntPtr lParam)
        {
        }
    }
}
