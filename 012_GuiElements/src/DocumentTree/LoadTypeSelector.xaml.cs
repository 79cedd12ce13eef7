/*
 * Provides a tool button that opens an embedded popup menu of load types for a tree item.
 * OnApplyTemplate supplies the template parts and Loaded supplies the model, and both call
 * SubscribeEvents. Picking a menu entry reaches this control as a command-executed routed event
 * from the popup. The handler closes the popup, writes the entry's command value into the model,
 * and raises the bubbling LoadTypeChanged event carrying the enclosing tree item's data. The
 * tooltip follows the model's Value and IsModified through property-change notifications.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

using GuiElements.Common.Models;
using GuiElements.Commands;
using GuiElements.Utils;
using GuiElements.UIControls;
using GuiElements.Localization.Provider;
using GuiElements.Properties;

using GuiUtils;


namespace GuiElements.DocumentTree
{
  using Utils = GuiElements.Localization.Provider.Utils;

  internal partial class LoadTypeSelector : ToolButton
  {
    /// <summary>
    /// Registered with bubbling routing, so handlers on ancestor elements receive it. Its arguments
    /// are TreeEventArgs carrying the tree item's data.
    /// </summary>
    public static readonly RoutedEvent LoadTypeChangedEvent;

    private LoadTypeModel _model;
    private PopupEmbedded _popup;
    private Border _border;
    private TextBlock _icon;
    /// <summary>
    /// Kept in fields so the same handler instances go to both AddHandler and RemoveHandler.
    /// </summary>
    private RoutedEventHandler _commandExecuted;
    private RoutedEventHandler _commandCanExecute;
    /// <summary>
    /// _popupBanned marks a press on this button that the popup saw while open; _popupGranted marks
    /// a press that allows the next click to open the popup.
    /// </summary>
    private bool _popupBanned;
    private bool _popupGranted;

    static LoadTypeSelector()
    {
      LoadTypeChangedEvent = EventManager.RegisterRoutedEvent("LoadTypeChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(LoadTypeSelector));
    }

    public LoadTypeSelector()
    {
      InitializeComponent();
      _commandExecuted = new RoutedEventHandler(CommandExecuted);
      _commandCanExecute = new RoutedEventHandler(CommandCanExecuteHandler);
    }

    protected override void OnInitialized(EventArgs e)
    {
      base.OnInitialized(e);
      Loaded += LoadTypeSelector_Loaded;
      Unloaded += LoadTypeSelector_Unloaded;
    }

    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      _border = GetTemplateChild("PART_Border") as Border;
      _icon = GetTemplateChild("PART_Glyph") as TextBlock;
      _popup = GetTemplateChild("PART_Popup") as PopupEmbedded;
      // Used without a null check, so the template must supply PART_Popup as a PopupEmbedded.
      _popup.CustomPopupPlacementCallback = new CustomPopupPlacementCallback(DeterminePopupLocation);

      // _model is normally still null at this point; it is assigned in Loaded, which subscribes
      // again.
      SubscribeEvents();
    }

    protected override Size MeasureOverride(Size constraint)
    {
      var resSize = base.MeasureOverride(constraint);
      // Caps the height and sets a minimum width at the glyph size plus border thickness. For
      // example, a 16 by 16 glyph inside a 1-pixel border gives MaxHeight 18 and MinWidth 18. This
      // relies on OnApplyTemplate having found PART_Glyph and PART_Border.
      MaxHeight = _icon.DesiredSize.Height + _border.BorderThickness.Top + _border.BorderThickness.Bottom;
      MinWidth = _icon.DesiredSize.Width + _border.BorderThickness.Left + _border.BorderThickness.Right;
      return resSize;
    }

    private CustomPopupPlacement[] DeterminePopupLocation(Size popupSize, Size targetSize, Point offset)
    {
      // Two candidates: directly below the button, then above it overlapping by 5 pixels. WPF
      // prefers the first one that fits on screen. Both are shifted left by one pixel.
      return new CustomPopupPlacement[]
      {
        // hardcoded offset to align popup with treeview beginning
        new CustomPopupPlacement(new Point(-1, targetSize.Height), PopupPrimaryAxis.Vertical),
        new CustomPopupPlacement(new Point(-1, -popupSize.Height + 5), PopupPrimaryAxis.Vertical)
      };
    }

    protected override void OnMouseDown(MouseButtonEventArgs e)
    {
      base.OnMouseDown(e);
      // A press the popup has already flagged is consumed here. The flag is cleared and no grant
      // is given, so the following click cannot reopen the popup.
      if(_popupBanned)
      {
        _popupBanned = false;
        return;
      }

      _popupGranted = true;
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
      base.OnKeyDown(e);
      // Marked handled after the base class has processed it, so key presses stop here instead of
      // bubbling to ancestors.
      e.Handled = true;
    }

    protected override void OnClick()
    {
      base.OnClick();

      // When the popup is closed, a press grants and the click opens the popup, using up the
      // grant. When it is open and the button is pressed, the popup bans, OnMouseDown spends the
      // ban, and the click closes the popup; if the popup is already closed by then, no grant
      // exists and it stays shut.
      if(_popup.IsOpen)
      {
        ClosePopup();
      }
      else if (_popupGranted && !_popup.IsOpen)
      {
        _popupGranted = false;
        _popup.IsOpen = true;
      }
    }

    private void SubscribeEvents()
    {
      // Detaching first keeps handlers from being attached twice, since both OnApplyTemplate and
      // Loaded call this.
      UnsubscribeEvents();

      if(_model != null)
      {
        _model.PropertyChanged += Model_PropertyChanged;
      }

      if(_popup != null)
      {
        _popup.PreviewMouseDown += Popup_PreviewMouseDown;
        _popup.MouseWheel += Popup_MouseWheel;
        _popup.AddHandler(Property.CommandExecutedEvent, _commandExecuted);
        _popup.AddHandler(Property.CommandCanExecuteEvent, _commandCanExecute);
      }
    }

    private void UnsubscribeEvents()
    {
      if (_model != null)
      {
        _model.PropertyChanged -= Model_PropertyChanged;
      }

      if (_popup != null)
      {
        _popup.PreviewMouseDown -= Popup_PreviewMouseDown;
        _popup.MouseWheel -= Popup_MouseWheel;
        _popup.RemoveHandler(Property.CommandExecutedEvent, _commandExecuted);
        _popup.RemoveHandler(Property.CommandCanExecuteEvent, _commandCanExecute);
      }
    }

    private void ClosePopup()
    {
      _popup.IsOpen = false;
    }
    
    /// <summary>
    /// With no header, the text is the header of the model entry whose command value equals Value,
    /// or null when none matches. With a header, that header is used directly. When IsModified is
    /// true, either text is wrapped in the localized modified-format string as its argument.
    /// </summary>
    private void AssignToolTip(string header = null)
    {
      if(string.IsNullOrEmpty(header) && _model != null)
      {
        var item = _model.Items.FirstOrDefault(n => n.Command.WParam == _model.Value);
        if(item != null)
        {
          if(_model.IsModified)
          {
            ToolTip = string.Format(Utils.LocText(Properties.Resources.FeatureTree_AttrLoadTypeModified), item.Header);
          }
          else
          {
            ToolTip = item.Header;
          }
        }
        else
        {
          ToolTip = null;
        }
      }
      else
      {
        if(_model.IsModified)
        {
          ToolTip = string.Format(Utils.LocText(Properties.Resources.FeatureTree_AttrLoadTypeModified), header);
        }
        else
        {
          ToolTip = header;
        }
      }
    }

    #region EventHandlers
    private void LoadTypeSelector_Unloaded(object sender, RoutedEventArgs e)
    {
      UnsubscribeEvents();
    }

    private void LoadTypeSelector_Loaded(object sender, RoutedEventArgs e)
    {
      // The model is read only here, so a DataContext that is not a LoadTypeModel leaves _model
      // null and skips the model subscription.
      _model = DataContext as LoadTypeModel;
      AssignToolTip();
      SubscribeEvents();
    }

    private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if(e.PropertyName == nameof(LoadTypeModel.IsModified) || e.PropertyName == nameof(LoadTypeModel.Value))
      {
        AssignToolTip();
      }
    }

    private void Popup_PreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
      // Flags a press the popup receives while the pointer is over this button; OnMouseDown reads
      // and clears the flag.
      if (this.IsMouseOverThis())
      {
        _popupBanned = true;
      }
    }

    private void Popup_MouseWheel(object sender, MouseWheelEventArgs e)
    {
      // Stops wheel events inside the popup from reaching ancestor elements.
      e.Handled = true;
    }

    private void CommandCanExecuteHandler(object sender, RoutedEventArgs e)
    {
      // Marks can-execute queries coming from the popup's entries as handled here, so they go no
      // further.
      e.Handled = true;
    }

    private void CommandExecuted(object sender, RoutedEventArgs e)
    {
      e.Handled = true;
      ClosePopup();

      var item = e.OriginalSource as System.Windows.Controls.MenuItem;
      if (item != null)
      {
        var mn = item.DataContext as GuiElements.Common.Models.MenuItem;
        // If Value changes, setting it raises PropertyChanged, which already refreshes the tooltip
        // by lookup. For any command value other than 6, the clicked entry's header then
        // overwrites that tooltip.
        _model.Value = mn.Command.WParam;
        if (mn.Command.WParam != 6u)
        {
          AssignToolTip(mn.Header);
        }

        var treeItem = VisualTreeHelper.GetParent<RegularTreeItem>(this);
        // DisconnectedSource is WPF's placeholder data for a container detached from its item, so
        // no event is raised for such items. The cast expects the data to be a BaseTreeItem.
        if (treeItem != null && BindingOperations.DisconnectedSource != treeItem.DataContext)
        {
          RaiseEvent(new GuiElements.Common.Types.TreeEventArgs(LoadTypeChangedEvent, (BaseTreeItem)treeItem.DataContext));
        }
      }
    }
    #endregion
  }
}
