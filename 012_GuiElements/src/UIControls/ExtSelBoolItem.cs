/*
 * A Bool row of the search filter: the user picks a condition, then a value from a fixed list of
 * three entries, which are blank, localized Yes and localized No. OnApplyTemplate finds the
 * template parts that the keyboard path uses. Right on the focused row moves to the condition
 * combo, Right there moves to the value combo, and Left there returns to the row. On Loaded the
 * combos are preselected from Condition and Value and the condition combo's key handler is
 * attached; Unloaded detaches it. Up and Down on the row jump to the neighbouring non-Group row of
 * the parent ExtSelGrid.
 */
using System.Windows;
using System.Collections.ObjectModel;

namespace GuiElements.UIControls
{
    public class ExtSelBoolItem : ExtSelItem
    {
        /// <summary>
        /// Holds the displayed text of the choice, not a bool. It starts empty, which matches the
        /// blank first entry of ValueCollection.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(string), typeof(ExtSelBoolItem), new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// Set in OnApplyTemplate and used by the key handlers, so those handlers depend on the
        /// template having been applied.
        /// </summary>
        private ComboBoxControl _conditionCombo;
        private ComboBoxControl _valueCombo;

        public string Value
        {
            get { return (string)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Read-only list of the value choices; the wrapper stops outside code from adding or
        /// removing entries.
        /// </summary>
        public static readonly DependencyProperty ValueCollectionProperty =
            DependencyProperty.Register("ValueCollection", typeof(ReadOnlyObservableCollection<string>), typeof(ExtSelBoolItem));

        public ReadOnlyObservableCollection<string> ValueCollection
        {
            get { return (ReadOnlyObservableCollection<string>)GetValue(ValueCollectionProperty); }
            set { SetValue(ValueCollectionProperty, value); }
        }

        /// <summary>
        /// Ties the row to the default style keyed by this exact type, whose template must provide
        /// PART_ConditionCombo and PART_ValueCombo.
        /// </summary>
        static ExtSelBoolItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(ExtSelBoolItem),
                new FrameworkPropertyMetadata(
                    typeof(ExtSelBoolItem)));
        }

        public ExtSelBoolItem(System.IntPtr data)
            : base(data)
        {
            // The entries are the empty string, then Yes, then No, each passed through LocText.
            // SetBoolValue builds its text with the same calls, so the strings it writes appear in
            // this list.
            ObservableCollection<string> col = new ObservableCollection<string>() { "", GuiElements.Localization.Provider.Utils.LocText(GuiElements.Properties.Resources.DialogButton_Yes, "Braverio"), GuiElements.Localization.Provider.Utils.LocText(GuiElements.Properties.Resources.DialogButton_No, "Braverio") };
            ValueCollection = new ReadOnlyObservableCollection<string>(col);

            // Setup that needs the visual tree and the parent grid waits for these handlers.
            Loaded += ExtSelBoolItem_Loaded;
            Unloaded += ExtSelBoolItem_Unloaded;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The as casts leave a field null when a part is missing or has another type.
            _conditionCombo = GetTemplateChild("PART_ConditionCombo") as ComboBoxControl;
            _valueCombo = GetTemplateChild("PART_ValueCombo") as ComboBoxControl;
        }

        private void ExtSelBoolItem_Loaded(object sender, RoutedEventArgs e)
        {
            ComboBoxControl conditionCombo = GetTemplateChild("PART_ConditionCombo") as ComboBoxControl;
            if (conditionCombo != null)
            {
                ConditionToStringConverter converter = new ConditionToStringConverter();
                // The Condition enum is turned into its display string and looked up among the
                // combo items. If the string is not there, IndexOf returns -1 and nothing is
                // selected.
                conditionCombo.SelectedIndex = conditionCombo.Items.IndexOf(converter.Convert(Condition, Condition.GetType(), null, System.Globalization.CultureInfo.CurrentCulture));
            }

            ComboBoxControl valueCombo = GetTemplateChild("PART_ValueCombo") as ComboBoxControl;
            if (valueCombo != null)
            {
                // Matches by text, so Value must equal one of the ValueCollection entries; the
                // default empty Value selects the blank first entry at index 0.
                valueCombo.SelectedIndex = valueCombo.Items.IndexOf(Value);
            }

            if (GuiElements.GuiSettings.ProductInfo.IsTestMode)
            {
                // In test mode each row gets a Uid from the parent grid's counter, for example
                // |ExtSelBoolItem5| when NextUid yields 5.
                Uid = "|ExtSelBoolItem" + GuiUtils.VisualTreeHelper.GetParent<ExtSelGrid>(this).NextUid() + "|";
            }

            // Attached on every Loaded and removed on every Unloaded, so a row that is unloaded
            // and loaded again keeps a single subscription.
            _conditionCombo.PreviewKeyDown += ConditionCombo_PreviewKeyDown;
        }

        private void ExtSelBoolItem_Unloaded(object sender, RoutedEventArgs e)
        {
            _conditionCombo.PreviewKeyDown -= ConditionCombo_PreviewKeyDown;
        }


        protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // Gives the row itself keyboard focus, which OnKeyDown requires before it reacts to
            // arrow keys.
            Focus();
        }

        protected override void OnKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // Key events from the combos bubble up to here; this check limits arrow handling to
            // the case where the row itself, not a child, holds focus.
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
                                // Move up past non-row items and Group rows. At the first row
                                // focus stays put but the key is still marked handled.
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
                            // Mirror of Up: with rows [A, Group, B], Down on A focuses B. On the
                            // last row nothing moves, but the key is still marked handled.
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
        /// Runs in the preview phase, before the combo sees the key, and marks it handled, so Left
        /// and Right only move focus and never reach the combo.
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
                    _valueCombo.Focus();
                    e.Handled = true;
                    break;
            }
        }

        public override ExtSelItemTypeEnum GetItemType()
        {
            return ExtSelItemTypeEnum.Bool;
        }

        public override string GetStringValue()
        {
            return Value;
        }

        public void SetBoolValue(bool val)
        {
            // Maps true to the localized Yes text and false to No, never to the blank entry, so on
            // its next Loaded the value combo selects index 1 or 2.
            Value = val ? GuiElements.Localization.Provider.Utils.LocText(GuiElements.Properties.Resources.DialogButton_Yes, "Braverio") : GuiElements.Localization.Provider.Utils.LocText(GuiElements.Properties.Resources.DialogButton_No, "Braverio");
        }
    }
}
