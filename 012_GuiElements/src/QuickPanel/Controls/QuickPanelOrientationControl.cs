/*
 * Turns a tool button into a view-orientation picker whose popup holds a ViewOrientation element
 * and a menu of custom views. OnApplyTemplate finds the popup parts and sets where the popup
 * opens. Loaded gives the view element its projection commands and registers a handler that
 * enables menu items whose model is state aware. Unloaded removes the handler and the mouse hook.
 * A click on a custom view switches the model to Custom orientation. Any other click closes the
 * popup.
 */
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.Common.Types;
using GuiElements.Commands;
using GuiElements.QuickPanel.Model;
using GuiElements.Utils;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using MenuItem = System.Windows.Controls.MenuItem;

namespace GuiElements.QuickPanel.Controls
{
  internal class QuickPanelOrientationControl : UIControls.ToolButton
  {
    private UIControls.PopupEmbedded _popup;
    private UIControls.ViewOrientation _viewOrientation;
    private UIControls.ListOfMenuItems _customViewsMenu;
    private RoutedEventHandler _commandCanExecute;

    static QuickPanelOrientationControl()
    {
      DefaultStyleKeyProperty.OverrideMetadata(typeof(QuickPanelOrientationControl), new FrameworkPropertyMetadata(typeof(QuickPanelOrientationControl)));
    }

    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();
      _popup = GetTemplateChild("PART_Popup") as UIControls.PopupEmbedded;

      if(_popup != null)
      {
        _viewOrientation = GetTemplateChild("PART_ViewOrientation") as UIControls.ViewOrientation;

        _customViewsMenu = GetTemplateChild("PART_CustomViewsMenu") as UIControls.ListOfMenuItems;
        // Unsubscribing before subscribing keeps a single MouseMove handler when the template is
        // applied more than once. Loaded repeats this because Unloaded removes it.
        _customViewsMenu.MouseMove -= CustomViewsMenu_MouseMove;
        _customViewsMenu.MouseMove += CustomViewsMenu_MouseMove;

        // The popup asks DeterminePopupLocation where to open instead of using a fixed placement.
        _popup.CustomPopupPlacementCallback = DeterminePopupLocation;
      }
    }

    protected override void OnInitialized(EventArgs e)
    {
      base.OnInitialized(e);
      Loaded += QuickPanelOrientationControl_Loaded;
      Unloaded += QuickPanelOrientationControl_Unloaded;
    }

    protected override void OnPreviewKeyDown(KeyEventArgs e)
    {
      base.OnPreviewKeyDown(e);
      if(e.Key == Key.Escape)
      {
        // Escape unchecks the button, which closes the popup, and is marked handled so it goes no
        // further.
        IsChecked = false;
        e.Handled = true;
      }
    }

    private void Command_CanExecute(object sender, RoutedEventArgs e)
    {
      MenuItem menuItem = e.OriginalSource as MenuItem;
      if(menuItem != null)
      {
        IStateAware menuItemModel = menuItem.DataContext as IStateAware;
        if(menuItemModel != null)
        {
          // Any menu item whose DataContext is IStateAware is enabled unconditionally, and the
          // event is handled here.
          menuItemModel.IsEnabled = true;
          e.Handled = true;
        }
      }
    }

    protected override void Command_Executed(object sender, RoutedEventArgs e)
    {
      MenuItem menuItem = e.OriginalSource as MenuItem;
      if(menuItem != null)
      {
        Common.Models.MenuItem clickedMenuItem = menuItem.DataContext as Common.Models.MenuItem;
        QuickPanelOrientationModel orientationModel = this.DataContext as QuickPanelOrientationModel;
        // Every entry except the last two counts as a custom view. For example, with 5 items,
        // indices 0 to 2 set Custom orientation, and indices 3 and 4 fall to the else branch. A
        // missing model or a clicked item that is not a Common.Models.MenuItem also closes the
        // popup.
        if(orientationModel != null && clickedMenuItem != null && orientationModel.MenuItems.IndexOf(clickedMenuItem) < orientationModel.MenuItems.Count - 2)
        {
          // Customview has been selected, therefore change the orientation to custom
          orientationModel.ViewOrientation = ViewOrientationEnum.Custom;

          //Set the clicked view to checked state
          clickedMenuItem.IsChecked = true;
        }
        else
        {
          IsChecked = false;
        }
      }
    }

    private CustomPopupPlacement[] DeterminePopupLocation(Size popupSize, Size targetSize, Point offset)
    {
      // The first placement opens the popup 2 units below the button. The second, used if the
      // first does not fit, puts the popup's bottom edge at the button's top.
      return new CustomPopupPlacement[] {
        new CustomPopupPlacement(new Point(0, targetSize.Height + 2), PopupPrimaryAxis.Vertical),
        new CustomPopupPlacement(new Point(0, -popupSize.Height), PopupPrimaryAxis.Vertical),
      };
    }
    private void QuickPanelOrientationControl_Loaded(object sender, RoutedEventArgs e)
    {
      //We are in one of the 3DViewer mode remove the settings otherwise show settings.
      if(GuiSettings.ProductInfo.IsViewerVersion)
      {
        (DataContext as QuickPanelOrientationModel).RemoveSettings();
      }

      // The delegate is kept in a field so Unloaded can remove the same instance that was added.
      _commandCanExecute = Command_CanExecute;
      AddHandler(Property.CommandCanExecuteEvent, _commandCanExecute);

      if(_customViewsMenu != null)
      {
        _customViewsMenu.MouseMove -= CustomViewsMenu_MouseMove;
        _customViewsMenu.MouseMove += CustomViewsMenu_MouseMove;
      }

      // Each face of the view-orientation element gets its own projection message, sent as a
      // WmCommandParams.
      _viewOrientation.SetCmdTop(new WmCommandParams(ViewProjMessages.VIEWPROJ_UP));
      _viewOrientation.SetCmdLeft(new WmCommandParams(ViewProjMessages.VIEWPROJ_LEFT));
      _viewOrientation.SetCmdFront(new WmCommandParams(ViewProjMessages.VIEWPROJ_FRONT));
      _viewOrientation.SetCmdRight(new WmCommandParams(ViewProjMessages.VIEWPROJ_RIGHT));
      _viewOrientation.SetCmdRear(new WmCommandParams(ViewProjMessages.VIEWPROJ_REAR));
      _viewOrientation.SetCmdBottom(new WmCommandParams(ViewProjMessages.VIEWPROJ_DOWN));
      _viewOrientation.SetCmdIsometry(new WmCommandParams(ViewProjMessages.VIEWPROJ_ISOMETRY));
      _viewOrientation.SetCmdDimetry(new WmCommandParams(ViewProjMessages.VIEWPROJ_DIOMETRI));
      _viewOrientation.SetCmdUnfold(new WmCommandParams(ViewProjMessages.VIEWPROJ_UNFOLD));
    }

    private void QuickPanelOrientationControl_Unloaded(object sender, RoutedEventArgs e)
    {
      if(_commandCanExecute != null)
      {
        RemoveHandler(Property.CommandCanExecuteEvent, _commandCanExecute);
      }

      if(_customViewsMenu != null)
      {
        _customViewsMenu.MouseMove -= CustomViewsMenu_MouseMove;
      }
    }

    private void CustomViewsMenu_MouseMove(object sender, MouseEventArgs e)
    {
      if(!_customViewsMenu.IsMouseOverThis())
      {
        //If the mouse is over another element, release mouse capture so that the mouse can hover over it again and it can get focus.
        _customViewsMenu.ReleaseMouseCapture();
      }
    }
  }
}
