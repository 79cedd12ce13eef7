using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using GuiElements.UIControls;

namespace GuiElements.Panels
{
    /// <summary>
    /// Base of the hosts that show the parameter groups of a panel. Its DataContext is the
    /// GroupsPanelModel; each group and each parameter or property model gets its view from the
    /// data templates of GroupHostTemplates.xaml (one per model type). The host aligns the
    /// parameter headers to the widest one and knows whether it floats in a popup.
    /// </summary>
    public class GroupHostBase : ItemsControl
    {
        public static readonly DependencyProperty IsFloatingProperty =
            DependencyProperty.Register(nameof(IsFloating), typeof(bool), typeof(GroupHostBase), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Open state of the floating popup that holds the host: FloatingParamsPopup binds its
        /// IsOpen to it, so it starts open.
        /// </summary>
        public static readonly DependencyProperty IsOpenProperty =
            DependencyProperty.Register(nameof(IsOpen), typeof(bool), typeof(GroupHostBase),
                new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Width of the widest parameter header; every header column is at least this wide.
        /// </summary>
        public static readonly DependencyProperty MaxHeaderWidthProperty =
            DependencyProperty.Register(nameof(MaxHeaderWidth), typeof(double), typeof(GroupHostBase), new FrameworkPropertyMetadata(0d));

        private static readonly ResourceDictionary _templates = new ResourceDictionary
        {
            Source = new Uri("/GuiElements;component/Panels/GroupHostTemplates.xaml", UriKind.RelativeOrAbsolute)
        };

        public GroupHostBase()
        {
            Resources.MergedDictionaries.Add(_templates);
            Focusable = true;
            KeyboardNavigation.SetTabNavigation(this, KeyboardNavigationMode.Cycle);
            Loaded += GroupHostBase_Loaded;
        }

        public bool IsFloating
        {
            get { return (bool)GetValue(IsFloatingProperty); }
            set { SetValue(IsFloatingProperty, value); }
        }

        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }

        public double MaxHeaderWidth
        {
            get { return (double)GetValue(MaxHeaderWidthProperty); }
            set { SetValue(MaxHeaderWidthProperty, value); }
        }

        /// <summary>
        /// Measures the headers now shown and widens the shared header column to the widest.
        /// </summary>
        public void DetermineMaxHeaderWidth()
        {
            var headers = GuiUtils.VisualTreeHelper.GetChildren<TwoLineTextBlock>(this);
            double max = headers.Where(h => h.IsVisible).Select(h => h.ActualWidth).DefaultIfEmpty(0d).Max();
            if (Math.Abs(max - MaxHeaderWidth) > 0.5)
            {
                MaxHeaderWidth = max;
            }
        }

        private void GroupHostBase_Loaded(object sender, RoutedEventArgs e)
        {
            // A host placed as the child of a popup floats over the work area.
            IsFloating = Parent is Popup || GuiUtils.VisualTreeHelper.GetParent<Popup>(this) != null;
        }
    }

    /// <summary>
    /// Host of the parameter groups of a panel: shows the tool bar and the Items of its
    /// GroupsPanelModel.
    /// </summary>
    public class GroupHost : GroupHostBase
    {
        public GroupHost()
        {
            SetBinding(ItemsSourceProperty, new Binding("Items"));
            Template = (ControlTemplate)Resources["GroupHostTemplate"];
        }
    }
}
