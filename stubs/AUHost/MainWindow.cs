// Stand-in for the main window of the AU updater host: one tab per plug-in, the host commands of
// each plug-in as buttons, and a toast area for OnShowToastNotification.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Welletec.AU.PluginConnector;

namespace AUHost
{
    public class MainWindow : Window
    {
        private readonly TabControl tabs = new TabControl();
        private readonly StackPanel toasts = new StackPanel { HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Bottom, Margin = new Thickness(8) };
        private readonly List<IPlugin> plugins = new List<IPlugin>();

        public MainWindow()
        {
            Title = "Сервисы (AU host stand-in)";
            Width = 1000;
            Height = 700;
            var grid = new Grid();
            grid.Children.Add(tabs);
            grid.Children.Add(toasts);
            Content = grid;
        }

        public void AddPlugin(IPlugin plugin)
        {
            plugins.Add(plugin);
            plugin.OnShowToastNotification += ShowToast;

            var commands = new WrapPanel { Margin = new Thickness(4) };
            AddCommand(commands, plugin.UpdateCommandDescription ?? "Обновить", plugin.UpdateCommand);
            if (!string.IsNullOrEmpty(plugin.ExpressPanelCommandDescription))
                AddCommand(commands, plugin.ExpressPanelCommandDescription, plugin.ExpressPanelCommand);
            AddCommand(commands, plugin.Command1Description, plugin.Command1);
            AddCommand(commands, plugin.Command2Description, plugin.Command2);
            AddCommand(commands, plugin.Command3Description, plugin.Command3);
            AddCommand(commands, plugin.Command4Description, plugin.Command4);
            AddCommand(commands, plugin.Command5Description, plugin.Command5);
            commands.Children.Add(new TextBlock { Text = "Справка: " + plugin.HelpLink, Margin = new Thickness(12, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center, ToolTip = plugin.Description });

            var panel = new DockPanel();
            DockPanel.SetDock(commands, Dock.Top);
            panel.Children.Add(commands);
            panel.Children.Add(plugin.GetPlugin());

            var header = new StackPanel { Orientation = Orientation.Horizontal };
            header.Children.Add(new TextBlock { Text = char.ConvertFromUtf32(plugin.DisplayIconCode), FontFamily = new FontFamily("Segoe MDL2 Assets"), Margin = new Thickness(0, 0, 6, 0), VerticalAlignment = VerticalAlignment.Center });
            header.Children.Add(new TextBlock { Text = plugin.DisplayName });
            tabs.Items.Add(new TabItem { Header = header, Content = panel });

            try
            {
                plugin.Initialize();
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine($"{plugin.PluginID}: {ex}");
            }
        }

        private static void AddCommand(Panel commands, string description, Action command)
        {
            if (string.IsNullOrEmpty(description))
                return;
            var button = new Button { Content = description, Margin = new Thickness(0, 0, 6, 0), Padding = new Thickness(8, 2, 8, 2) };
            button.Click += (s, e) => command();
            commands.Children.Add(button);
        }

        private void ShowToast(object sender, ToastNotificationEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                Brush color = e.Type == ToastNotificationType.Error ? Brushes.IndianRed
                    : e.Type == ToastNotificationType.Warning ? Brushes.Goldenrod
                    : e.Type == ToastNotificationType.Success ? Brushes.SeaGreen : Brushes.SteelBlue;
                var text = new StackPanel();
                text.Children.Add(new TextBlock { Text = e.Title, FontWeight = FontWeights.Bold, Foreground = Brushes.White });
                text.Children.Add(new TextBlock { Text = e.Message, TextWrapping = TextWrapping.Wrap, Foreground = Brushes.White });
                var toast = new Border { Background = color, Padding = new Thickness(8), Margin = new Thickness(0, 4, 0, 0), Width = 320, Child = text, ToolTip = e.PluginID };
                toasts.Children.Add(toast);
                var timer = new DispatcherTimer { Interval = e.ExpirationTime > TimeSpan.Zero ? e.ExpirationTime : TimeSpan.FromSeconds(10) };
                timer.Tick += (s, a) => { timer.Stop(); toasts.Children.Remove(toast); };
                timer.Start();
            }));
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            if (App.IsPluginWorking() && MessageBox.Show(this, "Плагин ещё выполняет работу. Закрыть приложение?", Title, MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
            {
                e.Cancel = true;
                return;
            }
            foreach (IPlugin plugin in plugins)
            {
                try
                {
                    plugin.Terminate();
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine($"{plugin.PluginID}: {ex}");
                }
            }
            base.OnClosing(e);
        }
    }
}
