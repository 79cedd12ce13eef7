/*
 * A Double row of the search filter: a condition combo plus a free text box whose input is checked
 * against the range MinValue to MaxValue. When the row loads, a NumericRangeValidator built from
 * the current bounds is attached to the text box and tied to the value border. The condition combo
 * is preselected from Condition and gets its key handler, which Unloaded removes. Right moves
 * focus from the row to the condition combo and then to the text box, Left returns it to the row,
 * and Up and Down on the row step to the neighbouring non-Group row of the parent ExtSelGrid.
 * SetDoubleValue writes Value only for numbers inside the bounds.
 */
using System.Windows;

namespace GuiElements.UIControls
{
    public class ExtSelDoubleItem : ExtSelItem
    {
        /// <summary>
        /// The number is held as text, starting empty, and that text is what GetStringValue
        /// returns.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(string), typeof(ExtSelDoubleItem), new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// Filled by OnApplyTemplate; _valueBorder is given to the validator, and the other two are
        /// focus targets of the key handlers.
        /// </summary>
        private ComboBoxControl _conditionCombo;
        private RegExTextBox _valueText;
        private System.Windows.Controls.Border _valueBorder;

        public string Value
        {
            get { return (string)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Defaults to double.MinValue, and MaxValue defaults to double.MaxValue, so without
        /// settings every finite number is in range.
        /// </summary>
        public static readonly DependencyProperty MinValueProperty =
            DependencyProperty.Register("MinValue", typeof(double), typeof(ExtSelDoubleItem), new UIPropertyMetadata(double.MinValue));
        public double MinValue
        {
            get { return (double)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        public static readonly DependencyProperty MaxValueProperty =
            DependencyProperty.Register("MaxValue", typeof(double), typeof(ExtSelDoubleItem), new UIPropertyMetadata(double.MaxValue));

        public double MaxValue
        {
            get { return (double)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        /// <summary>
        /// Selects the default style keyed by this type; its template must supply
        /// PART_ConditionCombo, PART_TextBox and PART_ValueBorder.
        /// </summary>
        static ExtSelDoubleItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(ExtSelDoubleItem),
                new FrameworkPropertyMetadata(
                    typeof(ExtSelDoubleItem)));
        }

        public ExtSelDoubleItem(System.IntPtr data)
            : base(data)
        {
            // Validator, selection and key hooks need the applied template and the parent grid, so
            // they wait for Loaded.
            Loaded += ExtSelDoubleItem_Loaded;
            Unloaded += ExtSelDoubleItem_Unloaded;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _conditionCombo = GetTemplateChild("PART_ConditionCombo") as ComboBoxControl;
            _valueText = GetTemplateChild("PART_TextBox") as RegExTextBox;
            _valueBorder = GetTemplateChild("PART_ValueBorder") as System.Windows.Controls.Border;
        }

        protected void ExtSelDoubleItem_Loaded(object sender, RoutedEventArgs e)
        {
            RegExTextBox valueText = GetTemplateChild("PART_TextBox") as RegExTextBox;
            if (valueText != null)
            {
                // Bounds are read once here, so a change to MinValue or MaxValue after load takes
                // effect only at the next Loaded. UIElement takes the cached border, so
                // OnApplyTemplate must already have set it.
                valueText.Validator = new GuiElements.Utils.NumericRangeValidator(MinValue, MaxValue)
                {
                    UIElement = _valueBorder,
                    IsExternalUiElement = true
                };
            }

            ComboBoxControl conditionCombo = GetTemplateChild("PART_ConditionCombo") as ComboBoxControl;
            if (conditionCombo != null)
            {
                ConditionToStringConverter converter = new ConditionToStringConverter();
                // Converts Condition to its display string and selects that combo item; a string
                // that is not in the list gives -1 and no selection.
                conditionCombo.SelectedIndex = conditionCombo.Items.IndexOf(converter.Convert(Condition, Condition.GetType(), null, System.Globalization.CultureInfo.CurrentCulture));
            }

            if (GuiElements.GuiSettings.ProductInfo.IsTestMode)
            {
                // Test mode only: stamps a Uid from the parent grid's counter, for example
                // |ExtSelDoubleItem3| when NextUid yields 3.
                Uid = "|ExtSelDoubleItem" + GuiUtils.VisualTreeHelper.GetParent<ExtSelGrid>(this).NextUid() + "|";
            }
            // Paired with the removal in Unloaded, so repeated load cycles do not stack handlers.
            _conditionCombo.PreviewKeyDown += ConditionCombo_PreviewKeyDown;
        }

        private void ExtSelDoubleItem_Unloaded(object sender, RoutedEventArgs e)
        {
            _conditionCombo.PreviewKeyDown -= ConditionCombo_PreviewKeyDown;
        }

        protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // Focusing the row lets OnKeyDown's IsFocused check pass after a click.
            Focus();
        }

        protected override void OnKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // Arrow keys typed in the text box or the combo bubble up here too; this check limits
            // the handling to the case where the row itself holds focus, so arrows typed in the
            // text box are not taken over.
            if (IsFocused)
            {
                switch (e.Key)
                {
                    case System.Windows.Input.Key.Right:
                        _conditionCombo.Focus();
                        e.Handled = true;
                        break;
                    case System.Windows.Input.Key.Up:
                        {
                            ExtSelGrid parent = GuiUtils.VisualTreeHelper.GetParent<ExtSelGrid>(this);
                            if (parent != null)
                            {
                                // Skip non-row items and Group rows going up. At the top nothing
                                // moves, yet the key is still consumed.
                                int i = parent.Items.IndexOf(this);
                                while (i > 0)
                                {
                                    i--;
                                    ExtSelItem item = parent.Items[i] as ExtSelItem;
                                    if (item != null && item.GetItemType() != (ExtSelItemTypeEnum.Group))
                                    {
                                        item.Focus();
                                        break;
                                    }
                                }
                                e.Handled = true;
                            }
                            break;
                        }
                    case System.Windows.Input.Key.Down:
                        {
                            // Forward twin of Up: with rows [A, Group, B] and focus on A, focus
                            // goes to B. On the last row focus stays put and the key is still
                            // handled.
                            ExtSelGrid parent = GuiUtils.VisualTreeHelper.GetParent<ExtSelGrid>(this);
                            if (parent != null)
                            {
                                int i = parent.Items.IndexOf(this);
                                while (i < parent.Items.Count - 1)
                                {
                                    i++;
                                    ExtSelItem item = parent.Items[i] as ExtSelItem;
                                    if (item != null && item.GetItemType() != (ExtSelItemTypeEnum.Group))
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
        }
        /// <summary>
        /// Moves focus on Left and Right in the preview phase but leaves e.Handled unset, so the
        /// key continues its normal routing after the focus change.
        /// </summary>
        private void ConditionCombo_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            switch (e.Key)
            {
                case System.Windows.Input.Key.Left:
                    Focus();
                    break;
                case System.Windows.Input.Key.Right:
                    _valueText.Focus();
                    break;
            }
        }

        public override ExtSelItemTypeEnum GetItemType()
        {
            return ExtSelItemTypeEnum.Double;
        }

        public override string GetStringValue()
        {
            return Value;
        }

        public void SetDoubleValue(double val)
        {
            // Out-of-range values leave Value unchanged without any signal. NaN fails both
            // comparisons and is dropped, and so are infinities under the default bounds. With
            // bounds 0 to 10, 12.5 is ignored.
            if (val >= MinValue && val <= MaxValue)
            {
                // Convert.ToString formats with the current culture, so 2.5 becomes "2.5" or "2,5"
                // depending on it.
                Value = System.Convert.ToString(val);
            }
        }
    }
}
