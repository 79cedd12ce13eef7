/*
 * A Text row of the search filter: a condition combo followed by a plain text box that holds
 * Value, with no validator. Unlike the numeric rows, Loaded and Unloaded use the parts cached by
 * OnApplyTemplate and skip the condition setup when the combo part is missing. Right on the
 * focused row goes to the condition combo, Right there goes to the text box, and Left returns to
 * the row; both combo moves mark the key handled. Up and Down on the row move to the neighbouring
 * non-Group row of the parent ExtSelGrid.
 */
using System.Windows;

namespace GuiElements.UIControls
{
    public class ExtSelTextItem : ExtSelItem
    {
        /// <summary>
        /// Free text, empty by default, returned unchanged by GetStringValue.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(string), typeof(ExtSelTextItem), new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// Cached by OnApplyTemplate. Here the text box part is named PART_ValueText, not
        /// PART_TextBox as in the numeric rows.
        /// </summary>
        private ComboBoxControl _conditionCombo;
        private TextBoxControl _valueText;

        public string Value
        {
            get { return (string)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Default style keyed by this type; its template must supply the two parts.
        /// </summary>
        static ExtSelTextItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(ExtSelTextItem),
                new FrameworkPropertyMetadata(
                    typeof(ExtSelTextItem)));
        }

        public ExtSelTextItem(System.IntPtr data)
            : base(data)
        {
            Loaded += ExtSelTextItem_Loaded;
            Unloaded += ExtSelTextItem_Unloaded;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _conditionCombo = GetTemplateChild("PART_ConditionCombo") as ComboBoxControl;
            _valueText = GetTemplateChild("PART_ValueText") as TextBoxControl;
        }

        private void ExtSelTextItem_Loaded(object sender, RoutedEventArgs e)
        {
            // Guarded so that a template without PART_ConditionCombo still loads; in that case
            // neither the selection nor the key hook is set up.
            if (_conditionCombo != null)
            {
                ConditionToStringConverter converter = new ConditionToStringConverter();
                // The display string of Condition is looked up among the items; when it is absent,
                // -1 leaves the combo unselected.
                _conditionCombo.SelectedIndex = _conditionCombo.Items.IndexOf(converter.Convert(Condition, Condition.GetType(), null, System.Globalization.CultureInfo.CurrentCulture));
                // Attached inside the guard, and Unloaded uses the same guard, so subscribe and
                // unsubscribe stay paired.
                _conditionCombo.PreviewKeyDown += ConditionCombo_PreviewKeyDown;
            }

            if (GuiElements.GuiSettings.ProductInfo.IsTestMode)
            {
                // In test mode the Uid comes from the parent grid's counter, for example
                // |ExtSelTextItem2| when NextUid yields 2.
                Uid = "|ExtSelTextItem" + GuiUtils.VisualTreeHelper.GetParent<ExtSelGrid>(this).NextUid() + "|";
            }
        }

        private void ExtSelTextItem_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_conditionCombo != null)
            {
                _conditionCombo.PreviewKeyDown -= ConditionCombo_PreviewKeyDown;
            }
        }

        protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // Focuses the row so that its arrow-key handling in OnKeyDown applies after a click.
            Focus();
        }

        protected override void OnKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // Keys that bubble up from the text box or the combo are ignored here; only a focused
            // row reacts.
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
                                // Walk upward past non-row items and Group rows. With rows [A,
                                // Group, B], Up on B focuses A. At the first row nothing moves,
                                // but the key is still handled.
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
                            ExtSelGrid parent = GuiUtils.VisualTreeHelper.GetParent<ExtSelGrid>(this);
                            if (parent != null)
                            {
                                // Forward scan that matches Up: with rows [A, Group, B], focus
                                // moves from A to B. On the last row the key is handled without
                                // moving focus.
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
        /// Handled in the preview phase and marked handled, so Left and Right move focus and never
        /// reach the combo.
        /// </summary>
        private void ConditionCombo_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            switch (e.Key)
            {
                case System.Windows.Input.Key.Left:
                    Focus();
                    e.Handled = true;
                    break;
                case System.Windows.Input.Key.Right:
                    _valueText.Focus();
                    e.Handled = true;
                    break;
            }
        }

        public override ExtSelItemTypeEnum GetItemType()
        {
            // Reports Text, so Up/Down navigation from other rows stops on this row instead of
            // skipping it as a Group.
            return ExtSelItemTypeEnum.Text;
        }

        public override string GetStringValue()
        {
            return Value;
        }
    }
}
