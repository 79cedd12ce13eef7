using System.Windows;
using System.Windows.Controls;

namespace GuiElements.Dialogs.CustomDialogs
{
    /// <summary>
    /// Content of the application libraries dialog. The library list and the actions are the host's:
    /// each button raises its routed event (add, delete, turn on/off, configure, help), which the
    /// bridge hands to the native dialog.
    /// </summary>
    public class AppLibrariesDlg : UserControl
    {
        public static readonly RoutedEvent AddAppLibButtonClickEvent = Register("AddAppLibButtonClick");
        public static readonly RoutedEvent DeleteAppLibButtonClickEvent = Register("DeleteAppLibButtonClick");
        public static readonly RoutedEvent AppLibTurnOnOffButtonClickEvent = Register("AppLibTurnOnOffButtonClick");
        public static readonly RoutedEvent AppLibConfigButtonClickEvent = Register("AppLibConfigButtonClick");
        public static readonly RoutedEvent AppLibHelpButtonClickEvent = Register("AppLibHelpButtonClick");

        public AppLibrariesDlg()
        {
            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(CreateButton("Добавить", AddAppLibButtonClickEvent));
            panel.Children.Add(CreateButton("Удалить", DeleteAppLibButtonClickEvent));
            panel.Children.Add(CreateButton("Включить/выключить", AppLibTurnOnOffButtonClickEvent));
            panel.Children.Add(CreateButton(Localization.Provider.Utils.LocText(Properties.Resources.String_Config, "Braverio"), AppLibConfigButtonClickEvent));
            panel.Children.Add(CreateButton("?", AppLibHelpButtonClickEvent));
            Content = panel;
        }

        public event RoutedEventHandler AddAppLibButtonClick
        {
            add { AddHandler(AddAppLibButtonClickEvent, value); }
            remove { RemoveHandler(AddAppLibButtonClickEvent, value); }
        }

        public event RoutedEventHandler DeleteAppLibButtonClick
        {
            add { AddHandler(DeleteAppLibButtonClickEvent, value); }
            remove { RemoveHandler(DeleteAppLibButtonClickEvent, value); }
        }

        public event RoutedEventHandler AppLibTurnOnOffButtonClick
        {
            add { AddHandler(AppLibTurnOnOffButtonClickEvent, value); }
            remove { RemoveHandler(AppLibTurnOnOffButtonClickEvent, value); }
        }

        public event RoutedEventHandler AppLibConfigButtonClick
        {
            add { AddHandler(AppLibConfigButtonClickEvent, value); }
            remove { RemoveHandler(AppLibConfigButtonClickEvent, value); }
        }

        public event RoutedEventHandler AppLibHelpButtonClick
        {
            add { AddHandler(AppLibHelpButtonClickEvent, value); }
            remove { RemoveHandler(AppLibHelpButtonClickEvent, value); }
        }

        private static RoutedEvent Register(string name)
        {
            return EventManager.RegisterRoutedEvent(name, RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(AppLibrariesDlg));
        }

        private Button CreateButton(string caption, RoutedEvent routedEvent)
        {
            var button = new Button { Content = caption, Margin = new Thickness(0, 0, 4, 0), Padding = new Thickness(8, 2, 8, 2) };
            button.Click += (s, e) => RaiseEvent(new RoutedEventArgs(routedEvent, this));
            return button;
        }
    }
}
