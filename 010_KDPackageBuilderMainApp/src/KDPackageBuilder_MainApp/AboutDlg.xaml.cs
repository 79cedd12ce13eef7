#nullable disable
namespace KDPackageBuilder_MainApp
{
  /// <summary>
  /// Interaction logic for AboutDlg.xaml
  /// </summary>
  public partial class AboutDlg : System.Windows.Window
  {
    public AboutDlg()
    {
      this.InitializeComponent();
      string empty = "64";
      // Placeholder {VER} receives the executing assembly's version and {PBIT} the "64" bitness;
      // the localized About_Text_Product_Version string must keep both placeholders.
      this.appTitleAndVersion.Text = ((App) System.Windows.Application.Current).Localizer.TranslateString(KDPackageBuilder_MainApp.Properties.Resources.About_Text_Product_Version).Replace("{VER}", System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString()).Replace("{PBIT}", empty);
    }

    /// <summary>
    /// Bound to ApplicationCommands.Close in the XAML command bindings.
    /// </summary>
    private void Close_Execute(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
    {
      this.Close();
    }
  }
}
