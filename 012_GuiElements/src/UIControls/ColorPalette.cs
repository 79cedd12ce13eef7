/*
 * Presents a set of Color items as a selectable list and reports two kinds of user action. A
 * change of selection raises SelectedColorChanged with the chosen Color. Any mouse press inside
 * the control raises PaletteColorClicked, through a handler that is attached on Loaded and
 * detached on Unloaded. SelectColor and ResetSelection let callers set or clear the selection by
 * colour value.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace GuiElements.UIControls
{
    public class ColorPalette : ListBox
    {
        /// <summary>
        /// Registered in the static constructor. ColumnsCount defaults to 8 and CellSize defaults
        /// to NaN.
        /// </summary>
        public static DependencyProperty ColumnsCountProperty;
        public static DependencyProperty CellSizeProperty;

        public event Action<Color> SelectedColorChanged;
        public event Action PaletteColorClicked;

        /// <summary>
        /// Holds the exact delegate instance so that Unloaded can remove the same handler that
        /// Loaded added.
        /// </summary>
        private MouseButtonEventHandler _itemMouseDownHandler;

        public int ColumnsCount
        {
            get => (int)GetValue(ColumnsCountProperty);
            set => SetValue(ColumnsCountProperty, value);
        }

        public double CellSize
        {
            get => (double)GetValue(CellSizeProperty);
            set => SetValue(CellSizeProperty, value);
        }

        static ColorPalette()
        {
            // Makes WPF look up a default style keyed by ColorPalette instead of reusing the
            // ListBox style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ColorPalette), new FrameworkPropertyMetadata(typeof(ColorPalette)));
            ColumnsCountProperty = DependencyProperty.Register("ColumnsCount", typeof(int), typeof(ColorPalette), new FrameworkPropertyMetadata(8));
            CellSizeProperty = DependencyProperty.Register("CellSize", typeof(double), typeof(ColorPalette), new FrameworkPropertyMetadata(double.NaN));
        }
        public ColorPalette()
        {
            Loaded += ColorPalette_Loaded;
            Unloaded += ColorPalette_Unloaded;
            SelectedItem = null;
            
        }

        private void ColorPalette_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_itemMouseDownHandler != null)
            {
                RemoveHandler(MouseDownEvent, _itemMouseDownHandler);
            }
        }

        private void ColorPalette_Loaded(object sender, RoutedEventArgs e)
        {
            // A fresh handler is built on each Loaded, and Unloaded removes it, so repeated load
            // and unload cycles do not stack handlers.
            _itemMouseDownHandler = new MouseButtonEventHandler(ListBoxItem_MouseDown);
            // Passing true (handledEventsToo) still delivers presses that a ListBoxItem has
            // already marked handled while selecting itself. Without it, clicks on items would not
            // reach this handler.
            AddHandler(MouseDownEvent, _itemMouseDownHandler, true);
        }

        /// <summary>
        /// Runs for any mouse button pressed anywhere in the palette, not just on an item, and
        /// passes no colour.
        /// </summary>
        private void ListBoxItem_MouseDown(object sender, MouseButtonEventArgs e)
        {
            PaletteColorClicked?.Invoke();
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            // SelectedItem is null after a clear, so no event is raised then. The cast throws if
            // an item is not a Color.
            if (SelectedItem != null && SelectedColorChanged != null)
            {
                SelectedColorChanged((Color)SelectedItem);
            }
        }
            
        public bool SelectColor(Color colorToSelect)
        {
            // IndexOf matches by Color value equality. A miss gives -1, which clears the
            // selection, so the method returns false.
            SelectedIndex = Items.IndexOf(colorToSelect);
            return (SelectedIndex >= 0);
        }
            
        public void ResetSelection()
        {
            SelectedIndex = -1;
        }
    }
}
