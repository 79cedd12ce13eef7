/*
 * Turns command events that bubble up from Property elements inside this control into the
 * control's own bubbling routed events. It attaches its handlers while loaded and detaches them
 * when unloaded. It keeps the DataContext as a PropertiesTreeBasementModel, so each raised event
 * can carry that model's MasterTreePtr. Context-menu requests are raised as ContextMenuRequest,
 * and every other command is raised as BasementCommandExecuted.
 */
using GuiElements.ApplicationModels;
using GuiElements.Commands;
using System.Windows;
using System.Windows.Controls;

namespace GuiElements.DocumentTree.PropertiesTree
{
    public class PropertiesTreeBasement : UserControl
    {
        /// <summary>
        /// Both events are registered in the static constructor with the Bubble strategy, so
        /// ancestors of this control can handle them.
        /// </summary>
        public static readonly RoutedEvent BasementCommandExecutedEvent;
        public static readonly RoutedEvent ContextMenuRequestEvent;

        /// <summary>
        /// The delegates are created once and kept, so that Unloaded removes the same instances
        /// that Loaded added.
        /// </summary>
        private RoutedEventHandler _commandExecutedHandler;
        private RoutedEventHandler _commandCanExecuteHandler;

        public event RoutedEventHandler BasementCommandExecuted
        {
            add { AddHandler(BasementCommandExecutedEvent, value); }
            remove { RemoveHandler(BasementCommandExecutedEvent, value); }
        }

        public event RoutedEventHandler ContextMenuRequest
        {
            add { AddHandler(ContextMenuRequestEvent, value); }
            remove { RemoveHandler(ContextMenuRequestEvent, value); }
        }

        static PropertiesTreeBasement()
        {
            // Makes WPF look up a default style keyed by this type instead of the UserControl
            // style.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(PropertiesTreeBasement), new FrameworkPropertyMetadata(typeof(PropertiesTreeBasement)));
            BasementCommandExecutedEvent = EventManager.RegisterRoutedEvent("BasementCommandExecuted", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PropertiesTreeBasement));
            ContextMenuRequestEvent = EventManager.RegisterRoutedEvent("ContextMenuRequest", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PropertiesTreeBasement));
        }

        public PropertiesTreeBasement()
        {
            _commandExecutedHandler = new RoutedEventHandler(TreeBasement_CommandExecuted);
            _commandCanExecuteHandler = new RoutedEventHandler(TreeBasement_CommandCanExecute);
            Loaded += PropertiesTreeBasement_Loaded;
            Unloaded += PropertiesTreeBasement_Unloaded;
        }

        /// <summary>
        /// Refreshed each time DataContext changes; it is null when the DataContext is not a
        /// PropertiesTreeBasementModel.
        /// </summary>
        private PropertiesTreeBasementModel _model;

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == DataContextProperty)
            {
                _model = DataContext as PropertiesTreeBasementModel;
            }
        }
        private void PropertiesTreeBasement_Loaded(object sender, RoutedEventArgs e)
        {
            // These calls are paired with the removals in Unloaded, so the handlers are attached
            // only while the control is in a loaded tree.
            AddHandler(Property.CommandExecutedEvent, _commandExecutedHandler);
            AddHandler(Property.CommandCanExecuteEvent, _commandCanExecuteHandler);
        }

        private void PropertiesTreeBasement_Unloaded(object sender, RoutedEventArgs e)
        {
            RemoveHandler(Property.CommandExecutedEvent, _commandExecutedHandler);
            RemoveHandler(Property.CommandCanExecuteEvent, _commandCanExecuteHandler);
        }

        private void TreeBasement_CommandExecuted(object sender, RoutedEventArgs e)
        {
            // Args that are already PropertiesTreeBasementEventArgs are left to continue bubbling
            // without being wrapped again.
            if (e is PropertiesTreeBasementEventArgs) return;

            DependencyObject source = e.OriginalSource as DependencyObject;
            // When the source is an element, its Property.CommandProperty value is read; otherwise
            // the source itself is tried as CommandParams, which gives null if it is neither.
            CommandParams value = source != null ? (CommandParams)source.GetValue(Property.CommandProperty) : e.OriginalSource as CommandParams;

            if (value != default(CommandParams))
            {
                // Stops the original event from bubbling further, because a new event is raised
                // from this control in its place.
                e.Handled = true;

                if (value.Message == ProcessMessages.CONTEXT_MENU_REQUEST)
                {
                    RaiseEvent(new PropertiesTreeBasementEventArgs(ContextMenuRequestEvent, value , _model.MasterTreePtr));
                }
                else
                {
                    RaiseEvent(new PropertiesTreeBasementEventArgs(BasementCommandExecutedEvent, value, _model.MasterTreePtr));
                }
            }
        }

        private void TreeBasement_CommandCanExecute(object sender, RoutedEventArgs e)
        {
            // Marks the can-execute query as handled and takes no other action.
            e.Handled = true;
        }
    }
}
