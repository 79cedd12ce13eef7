/*
 * Represents one check box row in an ExtSelGrid and manages its keyboard and mouse focus.
 * OnApplyTemplate finds the PART_CheckBox template part. The Loaded and Unloaded handlers attach
 * and detach a Click handler on it, so a click hands focus back to the row. While the row itself
 * holds focus, Space toggles the check box, and Up or Down move focus to the nearest eligible row
 * in the parent grid's Items. GetItemType reports the row as Group, which is the value other rows
 * test when they skip rows during arrow navigation.
 */
using System;
using GuiUtils;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using GuiThemes;

namespace GuiElements.UIControls
{
    public class ExtSelCheckBoxItem : ExtSelItem
    {
        #region Dependency Properties
        /// <summary>
        /// Value and Header are registered without metadata, so Value starts false and Header
        /// starts null; no code in this class reads either property.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(bool), typeof(ExtSelCheckBoxItem));
        public bool Value
        {
            get { return (bool)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header", typeof(string), typeof(ExtSelCheckBoxItem));
        public string Header
        {
            get { return (string)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }
        #endregion

        static ExtSelCheckBoxItem()
        {
            // Points the default style key at this type, so the theme style, and with it the
            // template holding PART_CheckBox, is looked up for ExtSelCheckBoxItem rather than for
            // the base class.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ExtSelCheckBoxItem), new FrameworkPropertyMetadata(typeof(ExtSelCheckBoxItem)));
        }

        private CheckBoxControl _checkBox;

        public ExtSelCheckBoxItem(IntPtr data) : base(data)
        {
            this.Loaded += ExtSelCheckBoxItem_Loaded;
            this.Unloaded += ExtSelCheckBoxItem_Unloaded;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _checkBox = GetTemplateChild("PART_CheckBox") as CheckBoxControl;
        }

        private void ExtSelCheckBoxItem_Loaded(object sender, RoutedEventArgs e)
        {
            // This relies on OnApplyTemplate having already set _checkBox. Adding the handler on
            // Loaded and removing it on Unloaded keeps one Click handler attached per load cycle.
            _checkBox.Click += CheckBox_Click;
        }

        private void ExtSelCheckBoxItem_Unloaded(object sender, RoutedEventArgs e)
        {
            _checkBox.Click -= CheckBox_Click;
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            // Moves focus back onto the row after a click on the check box, so the IsFocused test
            // in OnKeyDown passes and Space and the arrows keep working.
            this.Focus();
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // A click anywhere on the row gives the row itself focus, which OnKeyDown needs before
            // it acts on any key.
            this.Focus();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            // IsFocused is true only when the row element itself has focus, not a child control,
            // so keys typed while the check box holds focus are left to it.
            if (IsFocused)
            {
                switch (e.Key)
                {
                    case Key.Space:
                        // Inverts the template check box's checked state and marks the key
                        // handled, so it is not processed further along the route.
                        _checkBox.IsChecked = !_checkBox.IsChecked;
                        e.Handled = true;
                        break;

                    case Key.Up:
                        // The loop starts at this row's own index and steps back before testing,
                        // so the row never selects itself. For example, from index 4, with rows 3
                        // and 2 being Group rows that are not check boxes and row 1 a Color row,
                        // focus lands on row 1. At index 0 nothing is tried, yet the key is still
                        // marked handled once a parent grid is found.
                        ExtSelGrid parent = GuiUtils.VisualTreeHelper.GetParent<ExtSelGrid>(this, null);
                        if (parent != null)
                        {
                            // Up searches the rows above for one that is not a Group, or is a check
                            // box row. Because this row reports Group, other rows also skip it when
                            // moving with the arrows.
                            for (int i = parent.Items.IndexOf(this); i > 0; )
                            {
                                i--;
                                ExtSelItem item = parent.Items[i] as ExtSelItem;
                                if (item != null && (item.GetItemType() != ExtSelItemTypeEnum.Group || item is ExtSelCheckBoxItem))
                                {
                                    item.Focus();
                                    break;
                                }
                            }
                            e.Handled = true;
                        }
                        break;

                    case Key.Down:
                        // Mirror of the Up search, stepping forward up to index Count - 1. With 6
                        // items and this row at 3, rows 4 and 5 are tried in that order; on the
                        // last row the key is handled without moving focus.
                        ExtSelGrid parent2 = GuiUtils.VisualTreeHelper.GetParent<ExtSelGrid>(this, null);
                        if (parent2 != null)
                        {
                            for (int i = parent2.Items.IndexOf(this); i < parent2.Items.Count - 1; )
                            {
                                i++;
                                ExtSelItem item = parent2.Items[i] as ExtSelItem;
                                if (item != null && (item.GetItemType() != ExtSelItemTypeEnum.Group || item is ExtSelCheckBoxItem))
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

        /// <summary>
        /// Only check box rows, through the extra is-test in their own searches, stop on a Group
        /// row of this type.
        /// </summary>
        public override ExtSelItemTypeEnum GetItemType()
        {
            return ExtSelItemTypeEnum.Group;
        }
    }
}
