/*
 * Hosts a group panel inside a RoamingWindow and wires it to that window's chrome on load,
 * detaching the handlers again on unload. The data comes from _groupHost.DataContext: when it is
 * an IMenuProvider, its items feed the menu, and when it is an IStatusMessageProvider, its
 * StatusMessage feeds the hint border. Menu commands bubble up as Property.CommandExecutedEvent,
 * and CommandExecuted toggles checkable items or marks others clicked. The drag widget starts a
 * window drag through the static FeedbackDrag state. Resize moves and sizes the window during test
 * playback.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using GuiElements.Commands;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.ApplicationModels;
using System.Linq;
using GuiElements.GuiSettings;
using GuiUtils.Test;

namespace GuiElements.Panels
{
   /// <summary>
   /// Interaction logic for RoamingGroupHost.xaml
   /// </summary>
   internal partial class RoamingGroupHost : RoamingWindowChrome, ITestResizeProvider {
      /// <summary>
      /// Kept so the same delegate instance can be passed to RemoveHandler in Unloaded.
      /// </summary>
      private RoutedEventHandler _commandExecutedHandler;

      public RoamingGroupHost() {
         InitializeComponent();
         Loaded += RoamingGroupHost_Loaded;
         Unloaded += RoamingGroupHost_Unloaded;
      }

      private void RoamingGroupHost_Unloaded(object sender, RoutedEventArgs e) {
         if(_commandExecutedHandler != null) {
            RemoveHandler(Property.CommandExecutedEvent, _commandExecutedHandler);
         }
         _dragWidget.MouseLeftButtonDown -= DragWidget_MouseLeftButtonDown;
         _closeHint.Click -= CloseHint_Click;
      }

      private void RoamingGroupHost_Loaded(object sender, RoutedEventArgs e) {
         IWindow window = Window.GetWindow(this) as IWindow;
         // Windows without transparency get a standard single border.
         if(!(window as RoamingWindow).AllowsTransparency) {
            (window as RoamingWindow).WindowStyle = WindowStyle.SingleBorderWindow;
         }

         if(_groupHost.DataContext is IMenuProvider menuSource) {
            _menu.DataContext = menuSource.MenuItems;
         }

         // Binds the hint border's DataContext to StatusMessage so it follows message changes.
         // Otherwise the binding and value are cleared so no earlier message stays shown.
         if(_groupHost.DataContext is IStatusMessageProvider statusMessages) {
            Binding binding = new Binding("StatusMessage") { Source = statusMessages };
            _hintBorder.SetBinding(FrameworkElement.DataContextProperty, binding);
         } else {
            BindingOperations.ClearBinding(_hintBorder, FrameworkElement.DataContextProperty);
            _hintBorder.DataContext = null;
         }

         // Paired with the unsubscriptions in Unloaded, so repeated load and unload cycles do not
         // stack handlers.
         _dragWidget.MouseLeftButtonDown += DragWidget_MouseLeftButtonDown;
         _closeHint.Click += CloseHint_Click;

         // Command Handling system
         _commandExecutedHandler = new RoutedEventHandler(CommandExecuted);
         AddHandler(Property.CommandExecutedEvent, _commandExecutedHandler);
      }

      private void CloseHint_Click(object sender, RoutedEventArgs e) {
         // Closing the hint unchecks the menu item whose command WParam equals _MENU_SHOW_HINT, so
         // the hint and the menu share one state.
         if(_groupHost.DataContext is IMenuProvider menuProvider) {
            GuiElements.Common.Models.MenuItem showHintMenuItem = menuProvider.MenuItems.FirstOrDefault(n => {
               return n.Command.WParam == GroupsPanelModel._MENU_SHOW_HINT;
            });

            if(showHintMenuItem != null) {
               showHintMenuItem.IsChecked = false;
            }
         }
      }

      private void CommandExecuted(object sender, RoutedEventArgs e) {
         if(!(e.OriginalSource is System.Windows.Controls.MenuItem menuItem)) {
            return;
         }

         // Only commands targeted at wpf stop bubbling. The item handling below runs in either
         // case.
         if((menuItem.GetValue(Property.CommandProperty) as CommandParams).MessageTargetType == MessageTargetEnum.wpf) {
            e.Handled = true;
         }

         GuiElements.Common.Models.MenuItem item = (menuItem).DataContext as GuiElements.Common.Models.MenuItem;
         // Checkable items flip their state and the popup stays open. Other items set IsClicked
         // and close the popup by unchecking _popupButton.
         if(item.CheckStyle == MenuItemStyleEnum.Checkable) {
            item.IsChecked = !item.IsChecked;
         } else {
            item.IsClicked = true;
            _popupButton.IsChecked = false;
         }
      }



      private void DragWidget_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
         // While Lock is set, further presses are ignored, so one capture is active at a time.
         if(FeedbackDrag.Lock) {
            return;
         }
         RoamingWindow window = Window.GetWindow(this) as RoamingWindow;

         if(!window.IsCaptured) {
            FeedbackDrag.RoamingWindow = window;
            window.IsCaptured = true;
            FeedbackDrag.Lock = true;

            // In test mode the drag element is recorded for playback.
            if(ProductInfo.IsTestMode) {
               FeedbackDrag.DragElement = _dragWidget;
            }
         }
      }

      #region Test Recording and Playing
      public void Resize(ResizeInfo resizeInfo) {
         // Acts only while the player is playing. It positions the window from NewTopLeft and
         // sizes this control.
         if(!Player.Instance.Playing) {
            return;
         }
         Window.GetWindow(this).Top = resizeInfo.NewTopLeft.Y;
         Window.GetWindow(this).Left = resizeInfo.NewTopLeft.X;
         Width = resizeInfo.NewWidth;
         Height = resizeInfo.NewHeight;
      }
      #endregion
   }
}
