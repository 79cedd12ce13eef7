/*
 * Hosts the var tree in a roaming window with chrome, and keeps its context menu bound to the menu
 * items supplied by the data context. Handlers are attached in Loaded and detached in Unloaded.
 * Clicks on the drag widget start a window drag through FeedbackDrag, and command events that
 * bubble up from child menu items are handled here. Test code can move and size the window through
 * Resize.
 */
namespace GuiElements.VarTree
{
   using System.Windows;
   using System.Windows.Controls;
   using System.Windows.Controls.Primitives;
   using System.Windows.Input;

   using GuiElements.DocumentTree;

   using GuiElements.Common;
   using GuiElements.Commands;
   using GuiElements.Common.Models;
   
   using GuiUtils.Test;

   /// <summary>
   /// Interaction logic for RoamingVarTree.xaml
   /// </summary>
   internal partial class RoamingVarTree : RoamingWindowChrome, ITestResizeProvider
   {
      /// <summary>
      /// Keeps the exact delegate passed to AddHandler so that Unloaded can remove the same
      /// instance; it is null until the first load.
      /// </summary>
      private RoutedEventHandler _commandExecutedHandler;

      public RoamingVarTree()
      {
         InitializeComponent();

         Loaded += RoamingExplorerTree_Loaded;
         Unloaded += RoamingExplorerTree_Unloaded;
         DataContextChanged += RoamingVarTree_DataContextChanged;
      }

      private void RoamingVarTree_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
      {
         // The menu follows this control's DataContext. A null context clears the menu, while a
         // context that is not an IMenuProvider leaves the previous menu items in place.
         if (_menu != null)
         {
            if (DataContext == null)
               _menu.DataContext = null;
            else
            {
               var menuProvider = DataContext as IMenuProvider;
               if (menuProvider != null)
                  _menu.DataContext = menuProvider.MenuItems;
            }
         }
      }

      private void RoamingExplorerTree_Unloaded(object sender, RoutedEventArgs e)
      {
         if (_commandExecutedHandler != null)
         {
            RemoveHandler(GuiElements.Property.CommandExecutedEvent, _commandExecutedHandler);
         }

         dragWidget.MouseLeftButtonDown -= DragWidget_MouseLeftButtonDown;
      }

      private void RoamingExplorerTree_Loaded(object sender, RoutedEventArgs e)
      {
        // On load the menu items come from the DataContext of _varTree, not from this control's
        // DataContext.
        var menuProvider = _varTree.DataContext as IMenuProvider;
        if (menuProvider != null)
          _menu.DataContext = menuProvider.MenuItems;

        dragWidget.MouseLeftButtonDown += DragWidget_MouseLeftButtonDown;

        // Unloaded removes the handler, so a load/unload/load cycle attaches it only once at a
        // time.
        _commandExecutedHandler = CommandExecuted;
        AddHandler(GuiElements.Property.CommandExecutedEvent, _commandExecutedHandler); // handles child commands
      }

      private void CommandExecuted(object sender, RoutedEventArgs e)
      {
         var menuItem = e.OriginalSource as System.Windows.Controls.MenuItem;
         if (menuItem != null)
         {
            var commandParams = menuItem.GetValue(GuiElements.Property.CommandProperty) as CommandParams;
            // Commands targeted at wpf are marked handled, which stops the routed event from
            // bubbling further; other commands continue upward.
            if (commandParams.MessageTargetType == MessageTargetEnum.wpf)
               e.Handled = true;

            var menuItemModel = menuItem.DataContext as GuiElements.Common.Models.MenuItem;
            // Checkable items only flip IsChecked. Any other item is flagged IsClicked and
            // _popupButton is unchecked.
            if (menuItemModel.CheckStyle == MenuItemStyleEnum.Checkable)
               menuItemModel.IsChecked = !menuItemModel.IsChecked;
            else
            {
                menuItemModel.IsClicked = true;
                _popupButton.IsChecked = false;
            }
         }
      }

      private void DragWidget_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
      {
         // A drag starts only if no other drag holds FeedbackDrag.Lock and this window is not
         // already captured. It then registers the window, captures it and takes the lock.
         if (!FeedbackDrag.Lock)
         {
            RoamingWindow window = Window.GetWindow(this) as RoamingWindow;
            if (!window.IsCaptured)
            {
               FeedbackDrag.RoamingWindow = window;
               window.IsCaptured = true;
               FeedbackDrag.Lock = true;
               if (GuiSettings.ProductInfo.IsTestMode)
                  FeedbackDrag.DragElement = dragWidget;
            }
         }
      }

      /// <summary>Resize roaming window according to test library info.</summary>
      public void Resize(ResizeInfo resizeInfo)
      {
         // Resize requests are ignored unless Player.Instance is currently playing.
         if (!Player.Instance.Playing)
            return;

         Window.GetWindow(this).Top = resizeInfo.NewTopLeft.Y;
         Window.GetWindow(this).Left = resizeInfo.NewTopLeft.X;
         Width = resizeInfo.NewWidth;
         Height = resizeInfo.NewHeight;
      }
   }
}
