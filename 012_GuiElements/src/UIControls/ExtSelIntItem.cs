/*
 * An Int row of the search filter, built like the Double row but with int bounds: a condition
 * combo followed by a validated text box. On Loaded the text box receives a NumericRangeValidator
 * over MinValue and MaxValue, and the condition combo is preselected from Condition and gets its
 * key handler; Unloaded detaches that handler. Right moves focus from the row to the condition
 * combo and then to the text box, and Left returns it to the row. Up and Down on the row move to
 * the neighbouring non-Group row of the parent ExtSelGrid. SetIntValue stores numbers inside the
 * bounds as text.
 */
using System.Windows;

namespace GuiElements.UIControls
{
    public class ExtSelIntItem : ExtSelItem
    {
        /// <summary>
        /// Stored as a string, empty by default. The validator checks what the user types, while
        /// SetIntValue writes only in-range numbers.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(string), typeof(ExtSelIntItem), new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// Captured in OnApplyTemplate and used by the key handlers and the validator setup.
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
        /// The defaults span the whole int range, so until bounds are set every int passes
        /// SetIntValue.
        /// </summary>
        public static readonly DependencyProperty MinValueProperty =
            DependencyProperty.Register("MinValue", typeof(int), typeof(ExtSelIntItem), new UIPropertyMetadata(int.MinValue));
        public int MinValue
        {
            get { return (int)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        public static readonly DependencyProperty MaxValueProperty =
            DependencyProperty.Register("MaxValue", typeof(int), typeof(ExtSelIntItem), new UIPropertyMetadata(int.MaxValue));

        public int MaxValue
        {
            get { return (int)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        /// <summary>
        /// Uses the default style keyed by this type, whose template must provide
        /// PART_ConditionCombo, PART_TextBox and PART_ValueBorder.
        /// </summary>
        static ExtSelIntItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(ExtSelIntItem),
                new FrameworkPropertyMetadata(
                    typeof(ExtSelIntItem)));
        }

        public ExtSelIntItem(System.IntPtr data)
            : base(data)
        {
            // Validator, selection and key hooks need the applied template and the parent grid, so
            // they wait for Loaded.
            Loaded += ExtSelIntItem_Loaded;
            Unloaded += ExtSelIntItem_Unloaded;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _conditionCombo = GetTemplateChild("PART_ConditionCombo") as ComboBoxControl;
            _valueText = GetTemplateChild("PART_TextBox") as RegExTextBox;
            _valueBorder = GetTemplateChild("PART_ValueBorder") as System.Windows.Controls.Border;
        }

        protected void ExtSelIntItem_Loaded(object sender, RoutedEventArgs e)
        {
            RegExTextBox valueText = GetTemplateChild("PART_TextBox") as RegExTextBox;
            if (valueText != null)
            {
                // The validator works on doubles, so the int bounds are widened, and every int
                // converts exactly. The bounds are taken at load time, so later changes wait for
                // the next Loaded, and OnApplyTemplate must already have cached the border.
                valueText.Validator = new GuiElements.Utils.NumericRangeValidator((double)MinValue, (double)MaxValue)
                {
                    UIElement = _valueBorder,
                    IsExternalUiElement = true
                };
            }

            ComboBoxControl conditionCombo = GetTemplateChild("PART_ConditionCombo") as ComboBoxControl;
            if (conditionCombo != null)
            {
                ConditionToStringConverter converter = new ConditionToStringConverter();
                // Looks up the display string of Condition among the combo items; a string that
                // does not match gives index -1, which clears the selection.
                conditionCombo.SelectedIndex = conditionCombo.Items.IndexOf(converter.Convert(Condition, Condition.GetType(), null, System.Globalization.CultureInfo.CurrentCulture));
            }

            if (GuiElements.GuiSettings.ProductInfo.IsTestMode)
            {
                // In test mode builds a Uid from the parent grid's counter, for example
                // |ExtSelIntItem7| when NextUid yields 7.
                Uid = "|ExtSelIntItem" + GuiUtils.VisualTreeHelper.GetParent<ExtSelGrid>(this).NextUid() + "|";
            }
            
            // Removed again in Unloaded, which keeps exactly one subscription for each loaded
            // period.
            _conditionCombo.PreviewKeyDown += ConditionCombo_PreviewKeyDown;
        }

        private void ExtSelIntItem_Unloaded(object sender, RoutedEventArgs e)
        {
            _conditionCombo.PreviewKeyDown -= ConditionCombo_PreviewKeyDown;
        }

        protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // Puts focus on the row so that OnKeyDown then handles the arrow keys.
            Focus();
        }

        protected override void OnKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // Keys from the combo and the text box bubble up too; only keys that arrive while the
            // row itself is focused are acted on.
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
                                // Step back over non-row items and Group rows to the nearest
                                // usable one. The key counts as handled even when nothing earlier
                                // qualifies.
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
                            // Down scans forward the same way: with rows [A, Group, B], focus
                            // moves from A to B. On the last row focus stays put and the key is
                            // still handled.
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
        /// Changes focus in the preview phase without setting e.Handled, so after the move the key
        /// keeps routing as usual.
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
            return ExtSelItemTypeEnum.Int;
        }

        public override string GetStringValue()
        {
            return Value;
        }

        public void SetIntValue(int val)
        {
            // Values outside the bounds are dropped without notice and Value keeps its old text.
            // With bounds 1 to 100, 0 and 101 are ignored while 42 is stored.
            if (val >= MinValue && val <= MaxValue)
            {
                // Stores the decimal text, so 42 becomes "42".
                Value = System.Convert.ToString(val);
            }
        }
    }
}
