/*
 * Represents a color row in an ExtSelGrid made of the row itself, a condition combo box and a
 * color box, with keyboard focus moving among them. OnApplyTemplate caches the PART_ConditionCombo
 * and PART_ColorBox template parts. On Loaded, the condition combo's selection is set from the
 * inherited Condition, a test-mode Uid may be assigned, and a PreviewKeyDown handler is attached
 * to the combo; Unloaded removes it. Right moves focus from the row to the condition combo and
 * then to the color box, and Left from the combo returns to the row. Up or Down on the focused row
 * jump to the nearest non-Group row in the parent grid.
 */
using System;
using System.Text;
using GuiUtils;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using GuiThemes;
using System.Windows.Media.Media3D;
using System.Globalization;

namespace GuiElements.UIControls
{
    public class ExtSelColorItem : ExtSelItem
    {
        #region Dependency Properties
        /// <summary>
        /// Transparent is the registered default and is assigned again in the constructor, so a new
        /// row starts with a local Transparent value.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(Color), typeof(ExtSelColorItem), new UIPropertyMetadata(Colors.Transparent));
        public Color Value
        {
            get { return (Color)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Defaults to true; no code in this class reads it.
        /// </summary>
        public static readonly DependencyProperty DefaultColorVisibleProperty =
            DependencyProperty.Register("DefaultColorVisible", typeof(bool), typeof(ExtSelColorItem), new UIPropertyMetadata(true));
        public bool DefaultColorVisible
        {
            get { return (bool)GetValue(DefaultColorVisibleProperty); }
            set { SetValue(DefaultColorVisibleProperty, value); }
        }
        #endregion

        static ExtSelColorItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ExtSelColorItem), new FrameworkPropertyMetadata(typeof(ExtSelColorItem)));
        }

        private ComboBoxControl _conditionCombo;
        private ColorBox _colorCombo;

        public ExtSelColorItem(IntPtr data) : base(data)
        {
            Value = Colors.Transparent;
            this.Loaded += ExtSelColorItem_Loaded;
            this.Unloaded += ExtSelColorItem_Unloaded;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _conditionCombo = GetTemplateChild("PART_ConditionCombo") as ComboBoxControl;
            _colorCombo = GetTemplateChild("PART_ColorBox") as ColorBox;
        }

        private void ExtSelColorItem_Loaded(object sender, RoutedEventArgs e)
        {
            ComboBoxControl conditionCombo = GetTemplateChild("PART_ConditionCombo") as ComboBoxControl;
            if (conditionCombo != null)
            {
                ConditionToStringConverter converter = new ConditionToStringConverter();
                // The inherited Condition is turned into its display string by
                // ConditionToStringConverter and looked up among the combo's Items. If no item
                // equals that string, IndexOf yields -1, which leaves the combo with no selection.
                conditionCombo.SelectedIndex = conditionCombo.Items.IndexOf(converter.Convert(Condition, Condition.GetType(), null, CultureInfo.CurrentCulture));
            }

            // In test mode the row gets a Uid built from the parent grid's counter; if NextUid
            // returned 7, the Uid would be |ExtSelColorItem7|.
            if (GuiSettings.ProductInfo.IsTestMode)
            {
                Uid = "|ExtSelColorItem" + GuiUtils.VisualTreeHelper.GetParent<ExtSelGrid>(this, null).NextUid() + "|";
            }

            // Attached here and detached in the Unloaded handler, so one handler is active per
            // load cycle.
            _conditionCombo.PreviewKeyDown += ConditionCombo_PreviewKeyDown;
        }

        private void ExtSelColorItem_Unloaded(object sender, RoutedEventArgs e)
        {
            _conditionCombo.PreviewKeyDown -= ConditionCombo_PreviewKeyDown;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // Focusing the row on click satisfies the IsFocused test that OnKeyDown needs before
            // acting on keys.
            Focus();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            if (IsFocused)
            {
                switch (e.Key)
                {
                    case Key.Right:
                        // Right hands focus to the condition combo, the first step of the row's
                        // left-to-right chain.
                        _conditionCombo.Focus();
                        e.Handled = true;
                        break;

                    case Key.Up:
                        // Searches backwards from the row's own index and focuses the first
                        // ExtSelItem whose type is not Group, so check box rows are passed over.
                        // For example, from index 5, with Group rows at 4 and 3 and a Font row at
                        // 2, focus moves to 2. At index 0 nothing moves, but the key is still
                        // handled.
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
                        // Forward search up to index Count - 1 using the same non-Group test; on
                        // the last row the key is handled without moving focus.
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

        /// <summary>
        /// Runs in the preview phase, so Left and Right are handled before the combo sees them.
        /// Left returns to the row and Right moves on to the color box; other keys pass through
        /// untouched.
        /// </summary>
        private void ConditionCombo_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Left:
                    Focus();
                    e.Handled = true;
                    break;
                case Key.Right:
                    _colorCombo.Focus();
                    e.Handled = true;
                    break;
            }
        }

        public override ExtSelItemTypeEnum GetItemType()
        {
            // Color is not Group, so this row is a stop for the Up and Down searches of every row
            // type.
            return ExtSelItemTypeEnum.Color;
        }
    }
}
