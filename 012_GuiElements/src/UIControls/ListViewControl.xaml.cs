/*
 * List box that, when SelectOnMlbUp is true, selects an item when the left button is released
 * rather than pressed: the press is swallowed in the preview stage and the release selects the
 * ListBoxItem found from the clicked element.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using GuiUtils;

namespace GuiElements.UIControls
{
    /// <summary>
    /// ListBoxControl.xaml 的交互逻辑
    /// </summary>
    internal partial class ListBoxControl : ListBox
    {
        public static readonly DependencyProperty SelectOnMlbUpProperty = DependencyProperty.Register(
            "SelectOnMlbUp", typeof(bool), typeof(ListBoxControl), new UIPropertyMetadata(false));

        public ListBoxControl()
        {
            InitializeComponent();
        }

        public bool SelectOnMlbUp
        {
            get { return Convert.ToBoolean(GetValue(SelectOnMlbUpProperty)); }
            set { SetValue(SelectOnMlbUpProperty, value); }
        }

        protected override void OnPreviewMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            if (SelectOnMlbUp)
            {
                // Handling the preview also marks the paired bubbling press handled, so the list
                // box and its items do not select on press.
                e.Handled = true;
            }
            else
            {
                base.OnPreviewMouseLeftButtonDown(e);
            }
        }

        protected override void OnMouseLeftButtonUp(System.Windows.Input.MouseButtonEventArgs e)
        {
            if (SelectOnMlbUp && e.OriginalSource is DependencyObject)
            {
                //select listitem programmatically when the mouse button is released.
                var item = VisualTreeHelper.GetParent<ListBoxItem>(e.OriginalSource as DependencyObject, null);
                if (item != null)
                {
                    item.IsSelected = true;
                }
            }

            // Base handling runs in either mode, after any selection made above.
            base.OnMouseLeftButtonUp(e);
        }
    }
}
