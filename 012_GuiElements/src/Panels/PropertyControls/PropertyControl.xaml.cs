/*
 * Row host for one property that starts in a lightweight simple template and switches to the full
 * editor from PropertyTemplateSelector on the first left click, right click or keyboard focus.
 * After the switch, the press that caused it is replayed through Win32 SendInput at Input priority
 * so that the newly built editor receives it, and in the keyboard case focus is moved on instead.
 * A left double click on a boolean property is also caught here to invert the value and raise
 * Property.CommandExecutedEvent. LockMouseHandling swallows button-up events while the left-click
 * replay is pending.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using GuiElements.Commands;
using GuiElements.Panels.Model;
using GuiElements.Panels.ParameterControls;
using GuiUtils;
using Mouse = System.Windows.Input.Mouse;
using WinSystemInformation = System.Windows.Forms.SystemInformation;

namespace GuiElements.Panels.PropertyControls
{
  internal partial class PropertyControl : GroupsPanelControlGrid
  {
    public PropertyControl()
    {
      InitializeComponent();
    }

    protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
    {
      base.OnPropertyChanged(e);
      if (e.Property == IsSimpleTemplateProperty)
      {
        if (!IsSimpleTemplate)
        {
          // The selector is installed only once the row leaves the simple template, so the full
          // editor is built on demand.
          _contentPresenter.ContentTemplateSelector = new PropertyTemplateSelector();
          _contentPresenter.ContentTemplateSelector.SelectTemplate(DataContext, _contentPresenter);
        }
      }
    }

    protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
    {
      // While the model is locked by the left-click switch below, button-up events are marked
      // handled and go no further.
      if (DataContext is PropertyControlModel model && model.LockMouseHandling)
      {
        e.Handled = true;
        return;
      }
      base.OnPreviewMouseLeftButtonUp(e);
    }

    /// <summary>
    /// Timestamp in milliseconds of the press that left the simple template, or 0 when no double
    /// click is being tracked.
    /// </summary>
    private int _firstClickTime;

    private void ContentPresenter_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      var model = ((FrameworkElement)sender).DataContext as PropertyControlModel;
      if (model != null && model.IsEnabled && !model.IsCopyingProperty)
      {
        if (model.IsSimpleTemplate)
        {
          _firstClickTime = e.Timestamp;
          model.IsSimpleTemplate = false;
          // The lock holds until the posted replay below has sent its input.
          model.LockMouseHandling = true;
          Dispatcher.BeginInvoke(DispatcherPriority.Input, (Action) (() =>
            {
              var ip = new WinAPI.INPUT { Type = WinAPI.INPUT_MOUSE };
              ip.Data.Mouse.Flags = WinAPI.MOUSEEVENTF_LEFTDOWN;
              // Time 1 marks the replayed press: the timestamp check below and PropertyBoolean
              // both test for it.
              ip.Data.Mouse.Time = 1;
              WinAPI.SendInput(1, new[] { ip }, Marshal.SizeOf(ip));
              // If the physical button has already been released, a matching up is sent so the
              // replayed press gets its release.
              if (Mouse.LeftButton == MouseButtonState.Released)
              {
                ip = new WinAPI.INPUT { Type = WinAPI.INPUT_MOUSE };
                ip.Data.Mouse.Flags = WinAPI.MOUSEEVENTF_LEFTUP;
                WinAPI.SendInput(1, new[] { ip }, Marshal.SizeOf(ip));
              }
              model.LockMouseHandling = false;
            }
            ));
          e.Handled = true;
        }

        // Replayed presses with timestamp 1 are skipped, so only a later real press is compared
        // with the first one.
        if (e.Timestamp != 1 && _firstClickTime != 0)
        {
          var delta = Math.Abs(e.Timestamp - _firstClickTime);
          // Presses within 30 ms of the first are ignored, and later ones leave the first time in
          // place; for example, a first press at 1000 and a second at 1300 with a 500 ms setting
          // give delta 300 and invert the value.
          if (delta > 30 && delta < WinSystemInformation.DoubleClickTime)
          {
            _firstClickTime = 0;
            // Inversion is skipped while any popup is open, but the tracked time is still cleared.
            if (model is PropertyBooleanModel boolModel && !Popups.IsPopupOpen)
            {
              boolModel.InvertValue();
              RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new PropertyCommandParams(boolModel.Id)));
            }
          }
        }
      }
    }

    private void ContentPresenter_OnPreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
    {
      var model = ((FrameworkElement)sender).DataContext as PropertyControlModel;
      if (model != null && !model.IsCopyingProperty && model.IsSimpleTemplate)
      {
        // Unlike the left click, no mouse lock is taken and no double-click tracking starts.
        model.IsSimpleTemplate = false;
        Dispatcher.BeginInvoke(DispatcherPriority.Input, (Action) (() =>
          {
            var ip = new WinAPI.INPUT { Type = WinAPI.INPUT_MOUSE };
            ip.Data.Mouse.Flags = WinAPI.MOUSEEVENTF_RIGHTDOWN;
            WinAPI.SendInput(1, new[] { ip }, Marshal.SizeOf(ip));
            if (Mouse.RightButton == MouseButtonState.Released)
            {
              ip = new WinAPI.INPUT { Type = WinAPI.INPUT_MOUSE };
              ip.Data.Mouse.Flags = WinAPI.MOUSEEVENTF_RIGHTUP;
              WinAPI.SendInput(1, new[] { ip }, Marshal.SizeOf(ip));
            }
          }
          ));
        e.Handled = true;
      }
    }

    private void ContentPresenter_OnGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
      var model = ((FrameworkElement)sender).DataContext as PropertyControlModel;
      if (model != null && !model.IsCopyingProperty && model.IsSimpleTemplate)
      {
        model.IsSimpleTemplate = false;
        Dispatcher.BeginInvoke(DispatcherPriority.Input, (Action) (() =>
          {
            // Deferred to Input priority so that the focus move runs after the template switch and
            // not inside the focus event.
            _contentPresenter.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
          }
          ));
      }
    }
  }
}
