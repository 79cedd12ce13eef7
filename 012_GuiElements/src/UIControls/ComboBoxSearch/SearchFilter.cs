using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace GuiElements.UIControls.ComboBoxSearch
{
    /// <summary>
    /// Filter switch beside a search box. FilterToggle reports every change of the switch,
    /// FilterChecked its switching on.
    /// </summary>
    public class SearchFilter : UserControl
    {
        public static readonly DependencyProperty IsFilterEnableProperty =
            DependencyProperty.Register("IsFilterEnable", typeof(bool), typeof(SearchFilter),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsFilterEnableChanged));

        private readonly ToggleButton _toggle = new FilterButton();

        public event EventHandler<bool> FilterToggle;

        public event Action FilterChecked;

        public SearchFilter()
        {
            Content = _toggle;
            _toggle.Checked += (s, e) => IsFilterEnable = true;
            _toggle.Unchecked += (s, e) => IsFilterEnable = false;
        }

        public bool IsFilterEnable
        {
            get { return (bool)GetValue(IsFilterEnableProperty); }
            set { SetValue(IsFilterEnableProperty, value); }
        }

        private static void OnIsFilterEnableChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var filter = (SearchFilter)d;
            bool enabled = (bool)e.NewValue;
            filter._toggle.IsChecked = enabled;
            filter.FilterToggle?.Invoke(filter, enabled);
            if (enabled)
            {
                filter.FilterChecked?.Invoke();
            }
        }
    }
}
