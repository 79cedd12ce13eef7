/*
 * Shows a dialog body for copying one layer onto another, and lets the hosting dialog drive it
 * through IBaseDialogControl. The number, name and color of each layer are held in dependency
 * properties that callers set. When the control loads, it gives the parent window a warning accent
 * brush and writes each layer's number and name as "number - name" into two text boxes. The dialog
 * members accept every button, return no data and add no behavior beyond what derived classes
 * override.
 */
using GuiElements.Dialogs.BaseDialogControls;
using GuiElements.UIControls;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace GuiElements.Dialogs.CustomDialogs
{
  /// <summary>
  /// Interaction logic for LayersCopyingDlg.xaml
  /// </summary>
  public partial class LayersCopyingDlg : UserControl, IBaseDialogControl
  {
    /// <summary>
    /// Defaults to 0, so a layer whose number and name are never set is shown as "0 - ".
    /// </summary>
    public static readonly DependencyProperty CurrentLayerNumberProperty =
        DependencyProperty.Register(nameof(CurrentLayerNumber), typeof(int), typeof(LayersCopyingDlg), new UIPropertyMetadata(0));
    public int CurrentLayerNumber
    {
      get
      {
        return (int)GetValue(CurrentLayerNumberProperty);
      }
      set
      {
        SetValue(CurrentLayerNumberProperty, value);
      }
    }

    public static readonly DependencyProperty CurrentLayerNameProperty =
      DependencyProperty.Register(nameof(CurrentLayerName), typeof(string), typeof(LayersCopyingDlg), new UIPropertyMetadata(string.Empty));
    public string CurrentLayerName
    {
      get
      {
        return (string)GetValue(CurrentLayerNameProperty);
      }
      set
      {
        SetValue(CurrentLayerNameProperty, value);
      }
    }

    /// <summary>
    /// Defaults to Transparent; none of the code in this class reads either color property.
    /// </summary>
    public static readonly DependencyProperty CurrentLayerColorProperty =
      DependencyProperty.Register(nameof(CurrentLayerColor), typeof(Color), typeof(LayersCopyingDlg), new UIPropertyMetadata(Colors.Transparent));
    public Color CurrentLayerColor
    {
      get
      {
        return (Color)GetValue(CurrentLayerColorProperty);
      }
      set
      {
        SetValue(CurrentLayerColorProperty, value);
      }
    }


    public static readonly DependencyProperty CopyingLayerNumberProperty =
        DependencyProperty.Register(nameof(CopyingLayerNumber), typeof(int), typeof(LayersCopyingDlg), new UIPropertyMetadata(0));
    public int CopyingLayerNumber
    {
      get
      {
        return (int)GetValue(CopyingLayerNumberProperty);
      }
      set
      {
        SetValue(CopyingLayerNumberProperty, value);
      }
    }

    public static readonly DependencyProperty CopyingLayerNameProperty =
      DependencyProperty.Register(nameof(CopyingLayerName), typeof(string), typeof(LayersCopyingDlg), new UIPropertyMetadata(string.Empty));
    public string CopyingLayerName
    {
      get
      {
        return (string)GetValue(CopyingLayerNameProperty);
      }
      set
      {
        SetValue(CopyingLayerNameProperty, value);
      }
    }

    public static readonly DependencyProperty CopyingLayerColorProperty =
      DependencyProperty.Register(nameof(CopyingLayerColor), typeof(Color), typeof(LayersCopyingDlg), new UIPropertyMetadata(Colors.Transparent));
    public Color CopyingLayerColor
    {
      get
      {
        return (Color)GetValue(CopyingLayerColorProperty);
      }
      set
      {
        SetValue(CopyingLayerColorProperty, value);
      }
    }

    /// <summary>
    /// The text boxes are filled in the Loaded handler rather than here, so properties assigned
    /// after construction but before loading still appear.
    /// </summary>
    public LayersCopyingDlg()
    {
      InitializeComponent();
      this.Loaded += LayersCopyingDlg_Loaded;
    }

    protected void LayersCopyingDlg_Loaded(object sender, RoutedEventArgs e)
    {

      // Walks up the visual tree to the hosting Window and applies the application's warning-icon
      // brush to it; the as cast gives null if that resource is not a Brush.
      GuiElements.Property.SetAccentBrush(GuiUtils.VisualTreeHelper.GetParent<Window>(this), Application.Current.Resources["MessageCentreWarningIconBrush"] as Brush);

      if (_currrentLayerNameTextBox != null)
      {
        // Joins number and name with " - ", so number 3 and name "Base" give "3 - Base".
        System.Text.StringBuilder str = new System.Text.StringBuilder();
        str.Append(CurrentLayerNumber.ToString());
        str.Append(" - ");
        str.Append(CurrentLayerName);
        _currrentLayerNameTextBox.Text = str.ToString();
      }

      if (_currrentLayerNameTextBox != null)
      {
        System.Text.StringBuilder str = new System.Text.StringBuilder();
        str.Append(CopyingLayerNumber.ToString());
        str.Append(" - ");
        str.Append(CopyingLayerName);
        _copyingLayerNameTextBox.Text = str.ToString();
      }
    }

    #region IBaseDialogControl Members
    /// <summary>
    /// Every button handler returns true and has no side effects; the members are virtual so a
    /// derived dialog can change the result.
    /// </summary>
    public virtual bool PositiveButtonClick() { return true; }

    public virtual bool NegativeButtonClick() { return true; }

    public virtual bool CancelButtonClick() { return true; }

    public virtual bool AdditionalButtonClick() { return true; }

    public virtual void HelpButtonClick() { }

    /// <summary>
    /// Neither result data nor a focus target is provided; both calls return null.
    /// </summary>
    public virtual object GetData()
    {
      return null;
    }

    public virtual UIElement GetElementToFocus()
    {
      return null;
    }

    /// <summary>
    /// Notifications from the parent are ignored.
    /// </summary>
    public void OnParentNotify(nint wParam, nint lParam)
    {
    }
    #endregion IBaseDialogControl Members
  }
}
