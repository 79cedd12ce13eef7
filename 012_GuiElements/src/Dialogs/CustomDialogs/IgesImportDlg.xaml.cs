/*
 * A WPF user control that holds a dialog's file settings and error flags as dependency properties
 * and is hosted inside a ContentDialog window. When it loads, it finds that window, draws colored
 * border adorners on the source and output file buttons whose error flags are set, and decides
 * whether the Positive button is shown. Later changes to ReadToFile or to either error flag repeat
 * that work through OnPropertyChanged, but only once the control is loaded. File button clicks and
 * the Positive button are passed on as events, so the owner chooses files, checks them and sets
 * CanPositiveClose.
 */
using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using GuiElements.Dialogs.BaseDialogControls;
using GuiUtils;

namespace GuiElements.Dialogs.CustomDialogs
{
  public partial class IgesImportDlg : UserControl, IBaseDialogControl
  {
    public static readonly DependencyProperty OneFileProperty =
      DependencyProperty.Register("OneFile", typeof(bool), typeof(IgesImportDlg), new FrameworkPropertyMetadata(true));

    public static readonly DependencyProperty SourceFileProperty =
      DependencyProperty.Register("SourceFile", typeof(string), typeof(IgesImportDlg), new FrameworkPropertyMetadata(string.Empty));

    public static readonly DependencyProperty OutputFileProperty =
      DependencyProperty.Register("OutputFile", typeof(string), typeof(IgesImportDlg), new FrameworkPropertyMetadata(string.Empty));

    /// <summary>
    /// Defaults to true. A change re-runs UpdatePositiveButtonVisibility, because an output file
    /// error blocks the Positive button only while this is true.
    /// </summary>
    public static readonly DependencyProperty ReadToFileProperty =
      DependencyProperty.Register("ReadToFile", typeof(bool), typeof(IgesImportDlg), new FrameworkPropertyMetadata(true));

    public static readonly DependencyProperty ReadToFileEnabledProperty =
      DependencyProperty.Register("ReadToFileEnabled", typeof(bool), typeof(IgesImportDlg), new FrameworkPropertyMetadata(true));

    public static readonly DependencyProperty ReadOnCurrentLayerProperty =
      DependencyProperty.Register("ReadOnCurrentLayer", typeof(bool), typeof(IgesImportDlg), new FrameworkPropertyMetadata(false));

    public static readonly DependencyProperty ShowOnScreenProperty =
      DependencyProperty.Register("ShowOnScreen", typeof(bool), typeof(IgesImportDlg), new FrameworkPropertyMetadata(false));

    public static readonly DependencyProperty ShowReportProperty =
      DependencyProperty.Register("ShowReport", typeof(bool), typeof(IgesImportDlg), new FrameworkPropertyMetadata(false));

    /// <summary>
    /// When true, the source file button gets a border in the color of _sourceFileErrorText, and
    /// the Positive button is hidden whatever ReadToFile is.
    /// </summary>
    public static readonly DependencyProperty SourceFileHasErrorProperty =
    DependencyProperty.Register("SourceFileHasError", typeof(bool), typeof(IgesImportDlg), new FrameworkPropertyMetadata(false));

    public static readonly DependencyProperty SourceFileErrorTextBeforeProperty =
      DependencyProperty.Register("SourceFileErrorTextBefore", typeof(string), typeof(IgesImportDlg), new FrameworkPropertyMetadata(string.Empty));

    public static readonly DependencyProperty SourceFileErrorFilePathProperty =
      DependencyProperty.Register("SourceFileErrorFilePath", typeof(string), typeof(IgesImportDlg), new FrameworkPropertyMetadata(string.Empty));

    public static readonly DependencyProperty SourceFileErrorTextAfterProperty =
      DependencyProperty.Register("SourceFileErrorTextAfter", typeof(string), typeof(IgesImportDlg), new FrameworkPropertyMetadata(string.Empty));

    /// <summary>
    /// When true, the output file button gets a border in the color of _outputFileErrorText, but it
    /// hides the Positive button only while ReadToFile is true.
    /// </summary>
    public static readonly DependencyProperty OutputFileHasErrorProperty =
    DependencyProperty.Register("OutputFileHasError", typeof(bool), typeof(IgesImportDlg), new FrameworkPropertyMetadata(false));

    public static readonly DependencyProperty OutputFileErrorTextBeforeProperty =
      DependencyProperty.Register("OutputFileErrorTextBefore", typeof(string), typeof(IgesImportDlg), new FrameworkPropertyMetadata(string.Empty));

    public static readonly DependencyProperty OutputFileErrorFilePathProperty =
      DependencyProperty.Register("OutputFileErrorFilePath", typeof(string), typeof(IgesImportDlg), new FrameworkPropertyMetadata(string.Empty));

    public static readonly DependencyProperty OutputFileErrorTextAfterProperty =
      DependencyProperty.Register("OutputFileErrorTextAfter", typeof(string), typeof(IgesImportDlg), new FrameworkPropertyMetadata(string.Empty));

    /// <summary>
    /// Set in the Loaded handler. UpdatePositiveButtonVisibility dereferences it, so the
    /// positive-button logic must not run before Loaded. If the hosting window is not a
    /// ContentDialog, the as-cast leaves it null.
    /// </summary>
    private ContentDialog _dialog;

    public bool OneFile
    {
      get { return (bool)GetValue(OneFileProperty); }
      set { SetValue(OneFileProperty, value); }
    }

    public string SourceFile
    {
      get { return (string)GetValue(SourceFileProperty); }
      set { SetValue(SourceFileProperty, value); }
    }

    public string OutputFile
    {
      get { return (string)GetValue(OutputFileProperty); }
      set { SetValue(OutputFileProperty, value); }
    }

    public bool ReadToFile
    {
      get { return (bool)GetValue(ReadToFileProperty); }
      set { SetValue(ReadToFileProperty, value); }
    }

    public bool ReadToFileEnabled
    {
      get { return (bool)GetValue(ReadToFileEnabledProperty); }
      set { SetValue(ReadToFileEnabledProperty, value); }
    }

    public bool ReadOnCurrentLayer
    {
      get { return (bool)GetValue(ReadOnCurrentLayerProperty); }
      set { SetValue(ReadOnCurrentLayerProperty, value); }
    }

    public bool ShowOnScreen
    {
      get { return (bool)GetValue(ShowOnScreenProperty); }
      set { SetValue(ShowOnScreenProperty, value); }
    }

    public bool ShowReport
    {
      get { return (bool)GetValue(ShowReportProperty); }
      set { SetValue(ShowReportProperty, value); }
    }

    public bool SourceFileHasError
    {
      get { return (bool)GetValue(SourceFileHasErrorProperty); }
      set { SetValue(SourceFileHasErrorProperty, value); }
    }

    public string SourceFileErrorTextBefore
    {
      get { return (string)GetValue(SourceFileErrorTextBeforeProperty); }
      set { SetValue(SourceFileErrorTextBeforeProperty, value); }
    }

    public string SourceFileErrorFilePath
    {
      get { return (string)GetValue(SourceFileErrorFilePathProperty); }
      set { SetValue(SourceFileErrorFilePathProperty, value); }
    }

    public string SourceFileErrorTextAfter
    {
      get { return (string)GetValue(SourceFileErrorTextAfterProperty); }
      set { SetValue(SourceFileErrorTextAfterProperty, value); }
    }

    public bool OutputFileHasError
    {
      get { return (bool)GetValue(OutputFileHasErrorProperty); }
      set { SetValue(OutputFileHasErrorProperty, value); }
    }

    public string OutputFileErrorTextBefore
    {
      get { return (string)GetValue(OutputFileErrorTextBeforeProperty); }
      set { SetValue(OutputFileErrorTextBeforeProperty, value); }
    }

    public string OutputFileErrorFilePath
    {
      get { return (string)GetValue(OutputFileErrorFilePathProperty); }
      set { SetValue(OutputFileErrorFilePathProperty, value); }
    }

    public string OutputFileErrorTextAfter
    {
      get { return (string)GetValue(OutputFileErrorTextAfterProperty); }
      set { SetValue(OutputFileErrorTextAfterProperty, value); }
    }

    /// <summary>
    /// PositiveButtonClick returns this value after the TryPositiveClose handlers have run, so a
    /// handler can set it to false to keep the dialog open. It is never reset here, so a false
    /// value stays in effect for later clicks until someone sets it back.
    /// </summary>
    public bool CanPositiveClose { get; set; } = true;

    public IgesImportDlg()
    {
      InitializeComponent();
            
      Loaded += IgesImportDlg_Loaded;
    }

    /// <summary>
    /// Every dependency property change arrives here, but only ReadToFile and the two error flags
    /// trigger work. The IsLoaded checks skip that work before Loaded, when _dialog is still unset;
    /// the Loaded handler then applies the initial state in one pass.
    /// </summary>
    protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
    {
      base.OnPropertyChanged(e);

      if (e.Property == ReadToFileProperty)
      {
        if (IsLoaded)
        {
          UpdatePositiveButtonVisibility();
        }
      }
      else if (e.Property == SourceFileHasErrorProperty)
      {
        if (IsLoaded)
        {
          if (SourceFileHasError)
          {
            // The border color is taken from the error text's Foreground. If that brush is not a
            // SolidColorBrush, the as-cast passes null.
            Property.AddColoredBorderAdorner(_sourceFileButton, _sourceFileErrorText.Foreground as System.Windows.Media.SolidColorBrush);
          }
          else
          {
            // Clearing the flag removes only the ColoredBorder adorner kind from the button.
            Property.RemoveAdorner(_sourceFileButton, UIControls.AdornerKind.ColoredBorder);
          }

          UpdatePositiveButtonVisibility();
        }
      }
      else if (e.Property == OutputFileHasErrorProperty)
      {
        if (IsLoaded)
        {
          if (OutputFileHasError)
          {
            Property.AddColoredBorderAdorner(_outputFileButton, _outputFileErrorText.Foreground as System.Windows.Media.SolidColorBrush);
          }
          else
          {
            Property.RemoveAdorner(_outputFileButton, UIControls.AdornerKind.ColoredBorder);
          }

          UpdatePositiveButtonVisibility();
        }
      }
    }

    /// <summary>
    /// Runs once the control is in its window. Error flags that were set before loading were
    /// ignored by OnPropertyChanged, so their adorners are added here instead.
    /// </summary>
    private void IgesImportDlg_Loaded(object sender, RoutedEventArgs e)
    {
      // Window.GetWindow returns the window that contains this control, which is expected to be
      // the ContentDialog hosting it.
      _dialog = Window.GetWindow(this) as ContentDialog;

      if (SourceFileHasError)
      {
        Property.AddColoredBorderAdorner(_sourceFileButton, _sourceFileErrorText.Foreground as System.Windows.Media.SolidColorBrush);
      }

      if (OutputFileHasError)
      {
        Property.AddColoredBorderAdorner(_outputFileButton, _outputFileErrorText.Foreground as System.Windows.Media.SolidColorBrush);
      }

      // Sets the button's first visibility, since ReadToFile may have been set before loading
      // without triggering an update.
      UpdatePositiveButtonVisibility();
    }

    /// <summary>
    /// The click handlers raise these parameterless events. Subscribers read and write SourceFile
    /// or OutputFile themselves, for example after showing a file picker.
    /// </summary>
    public event Action SourceFileButtonClick;
    private void SourceFileButton_Click(object sender, RoutedEventArgs e)
    {
      SourceFileButtonClick?.Invoke();
    }

    public event Action OutputFileButtonClick;
    private void OutputFileButton_Click(object sender, RoutedEventArgs e)
    {
      OutputFileButtonClick?.Invoke();
    }

    /// <summary>
    /// Copies the current SourceFile string, which may be empty, to the clipboard through
    /// ClipboardUtils.
    /// </summary>
    private void SourceFile_CopyClick(object sender, RoutedEventArgs e)
    {
      ClipboardUtils.SetDataObject(SourceFile, true);
    }

    private void OutputFile_CopyClick(object sender, RoutedEventArgs e)
    {
      ClipboardUtils.SetDataObject(OutputFile, true);
    }

    /// <summary>
    /// &amp;&amp; binds tighter than ||, so this is SourceFileHasError || (ReadToFile &amp;&amp;
    /// OutputFileHasError). The local named visible is true when the button must be hidden, hence
    /// the negation. For example, with no source error, an output error and ReadToFile false, the
    /// result is false and the Positive button stays shown.
    /// </summary>
    private void UpdatePositiveButtonVisibility()
    {
      bool visible = SourceFileHasError || ReadToFile && OutputFileHasError;
      _dialog.ButtonBar.SetButtonVisibility(Buttons.Positive, !visible);
    }

    public event Action TryPositiveClose;

    /// <summary>
    /// TryPositiveClose is raised synchronously, so its handlers can check the inputs and adjust
    /// CanPositiveClose before that value is returned.
    /// </summary>
    public virtual bool PositiveButtonClick()
    {
      TryPositiveClose?.Invoke();

      return CanPositiveClose;
    }

    /// <summary>
    /// The Negative, Cancel and Additional buttons always return true. Help and OnParentNotify do
    /// nothing, and GetData and GetElementToFocus return null.
    /// </summary>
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
