/*
 * Represents a check box row in an ExtSelGrid whose type is reported as LineStyle. It also carries
 * CanvasImage, StyleId and Header properties that the class itself never reads. OnApplyTemplate
 * caches the PART_CheckBox template part, and Loaded and Unloaded attach and detach a Click
 * handler that returns focus to the row. While the row holds focus, Space toggles the check box
 * and Up or Down move to the nearest non-Group row in the parent grid. Because it reports
 * LineStyle rather than Group, other rows' arrow navigation can stop on it.
 */
using GuiUtils;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace GuiElements.UIControls
{
    public class ExtSelLineStyleItem : ExtSelItem
    {
        #region Dependency Properties

        /// <summary>
        /// Registered without metadata, so Value starts false, StyleId starts at 0, and CanvasImage
        /// and Header start null.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(bool), typeof(ExtSelLineStyleItem));
        public bool Value
        {
            get { return (bool)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public static readonly DependencyProperty CanvasImageProperty =
            DependencyProperty.Register("CanvasImage", typeof(UIElement), typeof(ExtSelLineStyleItem));
        public UIElement CanvasImage
        {
            get { return (UIElement)GetValue(CanvasImageProperty); }
            set { SetValue(CanvasImageProperty, value); }
        }

        public static readonly DependencyProperty StyleIdProperty =
            DependencyProperty.Register("StyleId", typeof(int), typeof(ExtSelLineStyleItem));

        public int StyleId
        {
            get { return (int)GetValue(StyleIdProperty); }
            set { SetValue(StyleIdProperty, value); }
        }

        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header", typeof(string), typeof(ExtSelLineStyleItem));
        public string Header
        {
            get { return (string)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }
        #endregion

        static ExtSelLineStyleItem()
        {
            // Makes theme lookup use a style keyed to this type, which must supply the
            // PART_CheckBox template part.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ExtSelLineStyleItem), new FrameworkPropertyMetadata(typeof(ExtSelLineStyleItem)));
        }

        private CheckBoxControl _checkBox;

        public ExtSelLineStyleItem(IntPtr data) : base(data)
        {
            this.Loaded += ExtSelLineStyleItem_Loaded;
            this.Unloaded += ExtSelLineStyleItem_Unloaded;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _checkBox = GetTemplateChild("PART_CheckBox") as CheckBoxControl;
        }

        private void ExtSelLineStyleItem_Loaded(object sender, RoutedEventArgs e)
        {
            // Needs OnApplyTemplate to have cached _checkBox first. It is paired with the removal
            // in Unloaded, so one handler is attached per load cycle.
            _checkBox.Click += CheckBox_Click;
        }

        private void ExtSelLineStyleItem_Unloaded(object sender, RoutedEventArgs e)
        {
            _checkBox.Click -= CheckBox_Click;
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            // Pulls focus back to the row after a check box click, so Space and the arrows keep
            // working through OnKeyDown.
            this.Focus();
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // Clicking the row focuses it, the precondition for the key handling below.
            this.Focus();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            // Only the row element's own focus counts; when a child control holds focus, the keys
            // are left to it.
            if (IsFocused)
            {
                switch (e.Key)
                {
                    case Key.Space:
                        // Flips the check box and marks Space handled, so it is not routed
                        // further.
                        _checkBox.IsChecked = !_checkBox.IsChecked;
                        e.Handled = true;
                        break;

                    case Key.Up:
                        // Unlike the check box row's search, this one skips every Group row, check
                        // box rows included. For example, from index 3, with a check box row at 2
                        // and a Color row at 1, focus moves to 1.
                        ExtSelGrid parent = GuiUtils.VisualTreeHelper.GetParent<ExtSelGrid>(this, null);
                        if (parent != null)
                        {
                            for (int i = parent.Items.IndexOf(this); i > 0;)
                            {
                                i--;
                                ExtSelItem item = parent.Items[i] as ExtSelItem;
                                if (item != null && item.GetItemType() != ExtSelItemTypeEnum.Group)
                                {
                                    item.Focus();
                                    break;
                                }
                            }
                            e.Handled = true;
                        }
                        break;

                    case Key.Down:
                        ExtSelGrid parent2 = GuiUtils.VisualTreeHelper.GetParent<ExtSelGrid>(this, null);
                        // Forward search to index Count - 1 with the same test; on the last row
                        // focus stays put but the key is still handled.
                        if (parent2 != null)
                        {
                            for (int i = parent2.Items.IndexOf(this); i < parent2.Items.Count - 1;)
                            {
                                i++;
                                ExtSelItem item = parent2.Items[i] as ExtSelItem;
                                if (item != null && item.GetItemType() != ExtSelItemTypeEnum.Group)
                                {
                                    item.Focus();
                                    break;
                                }
                            }
                            e.Handled = true;
                        }
                        break;
                }
            }
        }

        public override ExtSelItemTypeEnum GetItemType()
        {
            // LineStyle is not Group, so this row is a stop for every row type's Up and Down
            // searches.
            return ExtSelItemTypeEnum.LineStyle;
        }
    }
}
