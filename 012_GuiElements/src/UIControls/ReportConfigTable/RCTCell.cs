/*
 * Base class for report table cell controls that turns a "Value" change on its RCTCellModel data
 * context into the bubbling CellValueChanged routed event, provided IsValidValue, which subclasses
 * may override, allows it. It subscribes to the model's PropertyChanged when loaded and
 * unsubscribes when unloaded.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace GuiElements.UIControls.ReportConfigTable
{
  public abstract class RCTCell : Control
  {
    #region Public routed events

    public event RoutedEventHandler CellValueChanged
    {
      add { AddHandler(CellValueChangedEvent, value); }
      remove { RemoveHandler(CellValueChangedEvent, value); }
    }
    #endregion

    #region Public static members

    public static readonly RoutedEvent CellValueChangedEvent =
        EventManager.RegisterRoutedEvent("CellValueChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RCTCell));
    #endregion

    static RCTCell()
    {
      // Makes the control use the default style keyed by the RCTCell type.
      DefaultStyleKeyProperty.OverrideMetadata(typeof(RCTCell), new FrameworkPropertyMetadata(typeof(RCTCell)));
    }

    public RCTCell()
    {
      Loaded += RCTCell_Loaded;
      Unloaded += RCTCell_Unloaded;
    }

    #region Private functions

    void RCTCell_Unloaded(object sender, RoutedEventArgs e)
    {
      // WPF sets DataContext to BindingOperations.DisconnectedSource when an item container is
      // detached, so that sentinel is skipped.
      if (DataContext != null && !DataContext.Equals(BindingOperations.DisconnectedSource))
      {
        if (DataContext is RCTCellModel)
        {
          (DataContext as RCTCellModel).PropertyChanged -= RCTCell_PropertyChanged;
        }
      }
    }

    void RCTCell_Loaded(object sender, RoutedEventArgs e)
    {
      RCTCellModel cellModel = DataContext as RCTCellModel;
      if (cellModel != null)
      {
        cellModel.PropertyChanged += RCTCell_PropertyChanged;
      }
    }

    void RCTCell_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == "Value")
        {
            if (IsValidValue())
                RaiseEvent(new RoutedEventArgs(CellValueChangedEvent, this));
        }
    }

        #endregion

        public virtual bool IsValidValue()
        {
            // The base rule accepts every value, so every Value change raises the event.
            return true;
        }
  }
}
