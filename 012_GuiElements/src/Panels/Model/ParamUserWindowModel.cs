using GuiElements.ControlHost;

namespace GuiElements.Panels.Model
{
  public class ParamUserWindowModel : ParamWndHostModel
  {
    //You can set up callbacks to creation and destruction of the window
    public CreateControlDelegate CreateCallBack;
    public DestroyControlDelegate<uint> DestroyCallBack;

    private bool _hide;
    private bool _fixHeight;

    public ParamUserWindowModel()
    {
      // Starts at a fixed 20-unit height with automatic sizing off, so a new cell keeps that
      // height until it is changed.
      AutoSize = false;
      Height = 20;
    }
    
    /// <summary>
    /// Control to show or hide the window host
    /// </summary>
    public bool Hide
    {
      get => _hide;
      set
      {
        // Notifies only on an actual change, so setting the same value again raises no event.
        if (_hide != value)
        {
          _hide = value;
          NotifyPropertyChanged("Hide");
        }
      }
    }


    /// <summary>
    /// Requests fixed height from layout manager
    /// </summary>
    public bool FixHeight
    {
      get => _fixHeight;
      set
      {
        if (_fixHeight != value)
        {
          _fixHeight = value;
          NotifyPropertyChanged("FixHeight");
        }
      }
    }


    /// <summary>
    /// Has no change notification, so changing it after binding is not announced.
    /// </summary>
    public bool AutoSize
    {
      get; set;
    }

    /// <summary>
    /// Represents a user control created and attached to the grid cell
    /// </summary>
    internal ParControlHost WndHost
    {
      get; set;
    }

  }
}
