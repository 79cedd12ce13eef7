/*
 * Two small data types. WayOfCalculationItem pairs a WayOfCalculationEnum value with a header and
 * an icon symbol string. MomentValues holds three string components with per-component enable
 * flags and a row index. Only X, Y and Z raise PropertyChanged, so bindings will not see later
 * changes to Name, Row or the Enable flags.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Controls;

namespace GuiElements.Dialogs.CustomDialogs
{
  public class WayOfCalculationItem
  {
    public WayOfCalculationItem(WayOfCalculationEnum woc, string header, string iconSymbol)
    {
      WayOfCalculation = woc;
      Header = header;
      IconSymbol = iconSymbol;
    }
    public WayOfCalculationEnum WayOfCalculation { get; set; }
    public string Header { get; set; }
    public string IconSymbol { get; set; }
  }

  public class MomentValues : INotifyPropertyChanged
  {
    public event PropertyChangedEventHandler PropertyChanged;

    private string _x;
    private string _y;
    private string _z;

    public MomentValues(string x, string y, string z)
    {
      X = x;
      Y = y;
      Z = z;
    }

    public string Name { get; set; }
    public string X
    {
      get { return _x; }
      set
      {
        // Strings are compared by value, so assigning the same text again raises no notification.
        if (_x != value)
        {
          _x = value;
          NotifyPropertyChanged("X");
        }
      }
    }
    public string Y
    {
      get { return _y; }
      set
      {
        if (_y != value)
        {
          _y = value;
          NotifyPropertyChanged("Y");
        }
      }
    }
    public string Z
    {
      get { return _z; }
      set
      {
        if (_z != value)
        {
          _z = value;
          NotifyPropertyChanged("Z");
        }
      }
    }

    public int Row { get; set; }
    public bool EnableX { get; set; }
    public bool EnableY { get; set; }
    public bool EnableZ { get; set; }

    /// <summary>
    /// CallerMemberName would fill in the caller's name, but the setters pass their property names
    /// explicitly.
    /// </summary>
    protected void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
  }
}
