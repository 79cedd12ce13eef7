/*
 * Code-behind for the help menu control. At construction it gives each item a localized header and
 * collapses the debugging items. Its properties show or hide those items and read or set the check
 * marks of the two tracing items.
 */
using System.Windows;
using System.Windows.Controls;

namespace KDPackageBuilder_MainApp
{
    /// <summary>
    /// Логика взаимодействия для HelpMenu.xaml
    /// </summary>
    public partial class HelpMenu : UserControl
    {
        #region Внутренние поля
            /// <summary>
            /// Backing value of ShowDebugMenu. Only the property setter also applies the
            /// visibility, so the field and the items match only when changes go through the
            /// property.
            /// </summary>
            private bool _showDebugMenu;
        #endregion
        #region Конструкторы
            public HelpMenu()
            {
                InitializeComponent();

                // The item texts are the resource texts, translated like every other text of the program.
                var localizer = (Application.Current as App).Localizer;
                help.Header = localizer.TranslateString(Properties.Resources.Menu_Help);
                about.Header = localizer.TranslateString(Properties.Resources.Menu_About);
                enableTracer.Header = localizer.TranslateString(Properties.Resources.Menu_EnableTracer);
                enableTraceBufferingMode.Header = localizer.TranslateString(Properties.Resources.Menu_EnableTraceBufferingMode);
                saveBuilderJobData.Header = localizer.TranslateString(Properties.Resources.Menu_SaveBuilderJobData);

                // Set through the property rather than the field, because only the property
                // actually collapses the debug items.
                ShowDebugMenu = false;
            }
        #endregion

        #region Внешние функции
            public bool ShowDebugMenu
            {
                get => _showDebugMenu;
                set
                {
                    _showDebugMenu = value;

                    // Collapsed rather than Hidden, so the separator and the debug items take no
                    // space in the menu while they are off.
                    Visibility visibility = _showDebugMenu ? Visibility.Visible : Visibility.Collapsed;

                    tracerMenuSeparator.Visibility = 
                        enableTracer.Visibility = 
                        enableTraceBufferingMode.Visibility = 
                        saveBuilderJobData.Visibility = visibility;
                }
            }

            /// <summary>
            /// Reads and writes the menu item's check mark directly, with no separate state kept
            /// here.
            /// </summary>
            public bool EnableTracer
            {
                get => enableTracer.IsChecked;
                set
                {
                    enableTracer.IsChecked = value;
                }
            }

            /// <summary>
            /// Same pattern as EnableTracer: the check mark of the buffering-mode item is the only
            /// storage.
            /// </summary>
            public bool EnableTraceBufferingMode
            {
                get => enableTraceBufferingMode.IsChecked;
                set
                {
                    enableTraceBufferingMode.IsChecked = value;
                }
            }
        #endregion
    }
}
