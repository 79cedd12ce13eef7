using System.Windows;
using System.Windows.Controls;
using GuiElements.Dialogs.BaseDialogControls;
using GuiElements.UIControls;
using GuiUtils;

namespace GuiElements.Dialogs.CustomDialogs
{
  public partial class LicenceErrorDlg : UserControl, IBaseDialogControl
  {
    public LicenceErrorDlg()
    {
      InitializeComponent();

      Loaded += LicenceErrorDlg_Loaded;
      Unloaded += LicenceErrorDlg_Unloaded;
    }

    #region Events
    protected void LicenceErrorDlg_Loaded(object sender, RoutedEventArgs e)
    {
      // Runs on Loaded rather than in the constructor because the host window is only reachable
      // once the control is in the visual tree. If the resource is missing or is not a Brush, "as"
      // passes null.
      Property.SetAccentBrush(VisualTreeHelper.GetParent<Window>(this, null), Application.Current.Resources["MessageCentreWarningIconBrush"] as System.Windows.Media.Brush);
      // Subscribed here and removed on Unloaded so each load keeps exactly one handler, even if
      // the page is unloaded and loaded again.
      LicenceRecoverLinkLabel.Click += LicenceRecover_Click;
    }

    protected void LicenceErrorDlg_Unloaded(object sender, RoutedEventArgs e)
    {
      LicenceRecoverLinkLabel.Click -= LicenceRecover_Click;
    }

    #endregion

    #region RoutedEvents
    /// <summary>
    /// Licence recover click event
    /// </summary>
    public static readonly RoutedEvent LicenceRecoverClickEvent = EventManager.RegisterRoutedEvent(
     "LicenceRecoverClick",
     RoutingStrategy.Bubble,
     typeof(RoutedEventHandler),
     typeof(LicenceErrorDlg));

    /// <summary>
    /// Licence recover link click event.
    /// </summary>
    public event RoutedEventHandler LicenceRecoverClick
    {
      add { AddHandler(LicenceRecoverClickEvent, value); }
      remove { RemoveHandler(LicenceRecoverClickEvent, value); }
    }
    #endregion

    #region Eventhandlers
    private void LicenceRecover_Click(object sender, RoutedEventArgs e)
    {
      // A new bubbling event with this control as source, so any ancestor can handle it. The
      // original click arguments are not forwarded.
      RaiseEvent(new RoutedEventArgs(LicenceRecoverClickEvent, this));
    }
    #endregion

    #region Required by IBaseDialogControl

    /// <summary>
    /// Called when positive button ('OK') is clicked.
    /// </summary>
    /// <returns>True if we can go to next tab, false if we should stay on this tab.</returns>
    public virtual bool PositiveButtonClick()
    {
      // Every button returns true, so this page never blocks moving on or closing.
      return true;
    }

    /// <summary>
    /// Called when negative button ('No') is clicked.
    /// </summary>
    /// <returns>True if we can go to next tab, false if we should stay on this tab.</returns>
    public virtual bool NegativeButtonClick()
    {
      return true;
    }

    /// <summary>
    /// Called when cancel button ('Cancel') is clicked.
    /// </summary>
    /// <returns>True if we can go to next tab, false if we should stay on this tab.</returns>
    public virtual bool CancelButtonClick()
    {
      return true;
    }

    /// <summary>
    /// Called when additional button is clicked.
    /// </summary>
    /// <returns>True if we can go to next tab, false if we should stay on this tab.</returns>
    public virtual bool AdditionalButtonClick()
    {
      return true;
    }

    /// <summary>
    /// Called when help button ('Help') is clicked.
    /// </summary>
    public virtual void HelpButtonClick() { }

    /// <summary>
    /// Get dialog data
    /// </summary>
    /// <returns>Dialog data</returns>
    public virtual object GetData()
    {
      // The page collects no input, so there is no data to return.
      return null;
    }

    /// <summary>
    /// Get content to be focused.
    /// </summary>
    /// <returns>Element to be focused.</returns>
    public virtual UIElement GetElementToFocus()
    {
      return null;
    }

    /// <summary>
    /// Called on parent notification.
    /// </summary>
    public void OnParentNotify(System.IntPtr wParam, System.IntPtr lParam) { }
    #endregion
  }
}
