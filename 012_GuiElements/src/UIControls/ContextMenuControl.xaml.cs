/*
 * A ContextMenu that turns routed command events from its items into two plain events.
 * CommandExecuted receives the CommandParams attached to the source element. CommandCanExecute
 * receives the IStateAware model behind the source element and then each of its child models. The
 * routed handlers are added on Loaded and removed on Unloaded. Opening the menu deselects the
 * navigator's current item and registers CloseContextMenu with GuiCommands, so a close-popup
 * request shuts the menu; closing reverses both. In test mode the menu records mouse input and
 * reports the element near the cursor.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using GuiElements.ApplicationCommands;
using GuiElements.ApplicationModels;
using GuiElements.Commands;
using GuiElements.Common;
using GuiElements.GuiSettings;
using GuiUtils.Test;

namespace GuiElements.UIControls
{
    /// <summary>
    /// Представляет контекстное меню для приложения.
    /// </summary>
    public class ContextMenuControl : ContextMenu
    {
        public event Action<CommandParams> CommandExecuted;
        public event Action<IStateAware> CommandCanExecute;

        private RoutedEventHandler _canExecuteHandler;
        private RoutedEventHandler _executedHandler;

        static ContextMenuControl()
        {
            // The style key is overridden so that the theme style for this type applies instead of
            // the one for ContextMenu.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ContextMenuControl), new FrameworkPropertyMetadata(typeof(ContextMenuControl)));
        }

        public ContextMenuControl()
        {
            Loaded += ContextMenuControl_Loaded;
            Unloaded += ContextMenuControl_Unloaded;
        }

        protected override void OnOpened(RoutedEventArgs e)
        {
            base.OnOpened(e);
            ApplicationModels.PredefinedInputNavigator navigator = PredefinedInputNavigator.GetPredefinedInputNavigator(this);
            if (navigator != null)
            {
                navigator.DeselectCurrentItem();
            }
            GuiCommands.BindOnClosePopup(CloseContextMenu);
            if (ProductInfo.IsTestMode)
            {
                GuiUtils.Test.Recorder.Instance.MouseListen(this);
            }
        }

        protected override void OnClosed(RoutedEventArgs e)
        {
            base.OnClosed(e);

            // The navigator's item is selected again only when no other popup is still open.
            if (!GuiUtils.Popups.IsPopupOpen)
            {
                ApplicationModels.PredefinedInputNavigator navigator = PredefinedInputNavigator.GetPredefinedInputNavigator(this);
                if (navigator != null)
                {
                    navigator.SelectCurrentItem();
                }
            }
            GuiCommands.UnbindOnClosePopup(CloseContextMenu);
        }

        private void ContextMenuControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_canExecuteHandler != null)
                RemoveHandler(Property.CommandCanExecuteEvent, _canExecuteHandler);
            if (_executedHandler != null)
                RemoveHandler(Property.CommandExecutedEvent, _executedHandler);
            PreviewMouseMove -= ContextMenuControl_PreviewMouseMove;
        }

        private void ContextMenuControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The delegates are stored in fields so that Unloaded removes the same instances.
            _canExecuteHandler = _CommandCanExecute;
            AddHandler(Property.CommandCanExecuteEvent, _canExecuteHandler);
            _executedHandler = _CommandExecuted;
            AddHandler(Property.CommandExecutedEvent, _executedHandler);

            PreviewMouseMove += ContextMenuControl_PreviewMouseMove;
        }

        private void ContextMenuControl_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (ProductInfo.IsTestMode)
            {
                // Reports the full uid of the named element nearest the mouse, or an empty id,
                // together with the position relative to the main window.
                UIElement foundElement = TestUtil.FindNearNamedElementByMouse();
                string foundElementId = string.Empty;
                if (foundElement != null)
                {
                    foundElementId = foundElement.ConstructFullUid();
                }
                var pt = e.GetPosition(Application.Current.MainWindow);
                TestUtil.ViewUidInfoCallback($"{foundElementId} X:{pt.X}  Y:{pt.Y}");
            }
        }

        private void _CommandExecuted(object sender, RoutedEventArgs e)
        {
            // The event is marked handled so that it stops at the menu, even when nothing is
            // subscribed.
            e.Handled = true;
            var handler = CommandExecuted;
            if (handler != null)
            {
                CommandParams params1 = Property.GetCommand(e.OriginalSource as DependencyObject);

                handler(params1);
            }
        }

        private void _CommandCanExecute(object sender, RoutedEventArgs e)
        {
            // A null argument is allowed for direct calls. In that case the sender itself is taken
            // as the model.
            if (e != null)
            {
                e.Handled = true;
            }
            var canExecute = CommandCanExecute;
            if (canExecute != null)
            {
                IStateAware model = null;
                if (e == null)
                {
                    model = sender as IStateAware;
                }
                else
                {
                    model = (e.OriginalSource as FrameworkElement).DataContext as IStateAware;
                }

                if (model != null)
                {
                    canExecute(model);

                    // Each child model gets its own callback after its parent.
                    foreach (var submodel in model.GetChildStateAwareModels())
                        canExecute(submodel);
                }
            }
        }

        private void CloseContextMenu()
        {
            IsOpen = false;
        }
    }
}
