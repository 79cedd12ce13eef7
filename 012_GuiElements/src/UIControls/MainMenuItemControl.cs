/*
 * Top-level menu item that opens a submenu when the mouse moves over its header and moves keyboard
 * focus to the first enabled entry. The MouseMove handler is attached on Loaded and removed on
 * Unloaded. The PART_Scroll template part must be found before a submenu header is hovered.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GuiUtils;

namespace GuiElements.UIControls
{
    /// <summary>
    /// Interaction logic for MainMenuItemControl.xaml
    /// </summary>
    public partial class MainMenuItemControl : MenuItem
    {
        private ScrollViewer _scrollViewer;

        public MainMenuItemControl()
        {
            InitializeComponent();
            Loaded += MainMenuItemControl_Loaded;
            Unloaded += MainMenuItemControl_Unloaded;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _scrollViewer = GetTemplateChild("PART_Scroll") as ScrollViewer;
        }

        private void MainMenuItemControl_Unloaded(object sender, RoutedEventArgs e)
        {
            MouseMove -= MainMenuItemControl_MouseMove;
        }


        private void MainMenuItemControl_Loaded(object sender, RoutedEventArgs e)
        {
            MouseMove += MainMenuItemControl_MouseMove;
        }

        private void MainMenuItemControl_MouseMove(object sender, MouseEventArgs e)
        {
            // Acts only for a submenu header whose submenu is still closed, so moving within an
            // open submenu does not keep moving focus.
            if (e.OriginalSource is System.Windows.Controls.MenuItem originalMenuItem && originalMenuItem.Role == MenuItemRole.SubmenuHeader && !originalMenuItem.IsSubmenuOpen)
            {
                originalMenuItem.IsSubmenuOpen = true;

                var itemsControl = VisualTreeHelper.GetChild<ItemsControl>(_scrollViewer);
                for (int i = 0; i < itemsControl.Items.Count; i++)
                {
                    // Items are cast to MenuItem models, and the first one that is enabled
                    // receives focus while later items are not checked.
                    if ((itemsControl.Items[i] as Common.Models.MenuItem).IsEnabled)
                    {
                        Keyboard.Focus(itemsControl.ItemContainerGenerator.ContainerFromIndex(i) as System.Windows.Controls.MenuItem);
                        break;
                    }
                }
            }
        }
    }
}
