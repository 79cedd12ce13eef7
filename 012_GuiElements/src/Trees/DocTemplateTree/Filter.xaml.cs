/*
 * Re-raises clicks from a filter toggle and a filter button, and text changes from a search box,
 * as this control's own public events. The private handlers pass the original sender and arguments
 * through unchanged. A bindable flag is also exposed for whether the filter button is visible.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace GuiElements.Trees.DocTemplateTree
{
    /// <summary>
    /// Interaction logic for Filter.xaml
    /// </summary>
    public partial class Filter : UserControl
    {
        public event RoutedEventHandler FilterToggleClick;
        public event RoutedEventHandler FilterClick;
        public event EventHandler<string> SearchQueryChanged;

        /// <summary>
        /// Registered with a default of true, so the flag reads true until a caller sets it to
        /// false.
        /// </summary>
        public static DependencyProperty IsFilterButtonVisibleProperty = DependencyProperty.Register(nameof(IsFilterButtonVisible), typeof(bool), typeof(Filter), new PropertyMetadata(true));
        public bool IsFilterButtonVisible
        {
            get { return (bool)GetValue(IsFilterButtonVisibleProperty); }
            set { SetValue(IsFilterButtonVisibleProperty, value); }
        }

        public Filter()
        {
            InitializeComponent();
        }

        private void FilterToggle_Click(object sender, RoutedEventArgs e)
        {
            // The null-conditional call makes a click with no subscribers a no-op. Subscribers
            // receive the inner control as sender, not this Filter.
            FilterToggleClick?.Invoke(sender, e);
        }

        private void FilterButton_Click(object sender, RoutedEventArgs e)
        {
            FilterClick?.Invoke(sender, e);
        }

        private void TextBox_SearchQueryChanged(object sender, string e)
        {
            // The query string is forwarded as received, with no trimming or checks on empty
            // input.
            SearchQueryChanged?.Invoke(sender, e);
        }

    }
}
