/*
 * Provides a grid row for a parameter whose value is a real number, chosen or typed in a combo
 * next to a condition combo. Dependency properties hold the value text, the list of offered values
 * and the allowed range. OnApplyTemplate caches the template parts. The Loaded handler then
 * attaches a range validator to the value combo, selects the entries matching Value and Condition,
 * and hooks the condition combo's key handler, which Unloaded removes. Arrow keys move focus
 * between the row, the condition combo and the value combo, and between non-group rows of the
 * parent ExtSelGrid. SetDoubleValue writes Value only when the number lies in range.
 */
namespace GuiElements.UIControls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using GuiUtils;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using GuiElements.GuiSettings;
    using GuiElements.Utils;
    using Convert = System.Convert;
    using VisualTreeHelper = GuiUtils.VisualTreeHelper;

    /// <summary>
    /// Combo параметр воздействия, содержащий вещественное значение
    /// </summary>
    public class ExtSelDoubleComboItem : ExtSelItem
    {
        public static readonly DependencyProperty ValueProperty;
        public static readonly DependencyProperty ValueCollectionProperty;
        /// <summary>
        /// The inclusive bounds used by the validator and by SetDoubleValue; the defaults
        /// double.MinValue and double.MaxValue accept every finite number.
        /// </summary>
        public static readonly DependencyProperty MinValueProperty;
        public static readonly DependencyProperty MaxValueProperty;

        private ComboBoxControl _conditionCombo;
        private RegExComboBox _valueCombo;
        /// <summary>
        /// Handed to the validator as its external display element.
        /// </summary>
        private Border _valueBorder;

        public string Value
        {
            get { return (string)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public ObservableCollection<string> ValueCollection
        {
            get { return (ObservableCollection<string>)GetValue(ValueCollectionProperty); }
            set { SetValue(ValueCollectionProperty, value); }
        }

        public double MinValue
        {
            get { return (double)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        public double MaxValue
        {
            get { return (double)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        /// <summary>
        /// Инициализирует статические поля и свойства класса <see cref="ExtSelDoubleComboItem" />
        /// </summary>
        static ExtSelDoubleComboItem()
        {
            // Lets WPF find the style and template holding the PART_ controls by this type.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ExtSelDoubleComboItem), new FrameworkPropertyMetadata(typeof(ExtSelDoubleComboItem)));

            ValueProperty = DependencyProperty.Register("Value",
                typeof(string),
                typeof(ExtSelDoubleComboItem),
                new UIPropertyMetadata(string.Empty));

            // No default is registered, so each instance receives its own collection in the
            // constructor instead of sharing one from metadata.
            ValueCollectionProperty = DependencyProperty.Register("ValueCollection",
                typeof(ObservableCollection<string>),
                typeof(ExtSelDoubleComboItem));

            MinValueProperty = DependencyProperty.Register("MinValue",
                typeof(double),
                typeof(ExtSelDoubleComboItem),
                new UIPropertyMetadata(double.MinValue));

            MaxValueProperty = DependencyProperty.Register("MaxValue",
                typeof(double),
                typeof(ExtSelDoubleComboItem),
                new UIPropertyMetadata(double.MaxValue));
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="ExtSelDoubleComboItem"/>.
        /// </summary>
        /// <param name="data">Данные об объекте выбора.</param>
        public ExtSelDoubleComboItem(IntPtr data) : base(data)
        {
            // Each row gets its own empty list of offered values.
            ValueCollection = new ObservableCollection<string>();

            this.Loaded += ExtSelDoubleComboItem_Loaded;
            this.Unloaded += ExtSelDoubleComboItem_Unloaded;
        }

        /// <summary>
        /// вызывается при применении шаблона
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _conditionCombo = this.GetTemplateChild("PART_ConditionCombo") as ComboBoxControl;
            _valueCombo = this.GetTemplateChild("PART_ValueCombo") as RegExComboBox;
            _valueBorder = this.GetTemplateChild("PART_ValueBorder") as Border;
        }

        /// <summary>
        /// Reads the template parts again instead of using the cached fields, and skips each block
        /// whose part is missing.
        /// </summary>
        protected void ExtSelDoubleComboItem_Loaded(object sender, RoutedEventArgs e)
        {
            RegExComboBox combo = this.GetTemplateChild("PART_ValueCombo") as RegExComboBox;

            if (combo != null)
            {
                // The validator is built from MinValue and MaxValue as they are when the row
                // loads, so bounds changed later reach it only on the next Loaded. The value
                // border is passed so the validator has an element outside the combo to work with.
                combo.Validator = new NumericRangeValidator(MinValue, MaxValue)
                {
                    UIElement = _valueBorder,
                    IsExternalUiElement = true
                };

                // Matching is by exact text; a Value that is not among the items leaves the combo
                // unselected (index -1).
                combo.SelectedIndex = combo.Items.IndexOf(Value);
            }

            var comboBoxControl = this.GetTemplateChild("PART_ConditionCombo") as ComboBoxControl;
            if (comboBoxControl != null)
            {
                var converter = new ConditionToStringConverter();
                // Condition is shown by its converted display string, looked up among the
                // condition combo's items.
                comboBoxControl.SelectedIndex = comboBoxControl.Items.IndexOf(converter.Convert(Condition, Condition.GetType(), null, CultureInfo.CurrentCulture));
            }

            if (ProductInfo.IsTestMode)
            {
                // For example, a NextUid result of 5 gives "|ExtSelDoubleComboItem5|".
                this.Uid = "|ExtSelDoubleComboItem" + this.GetParent<ExtSelGrid>().NextUid() + "|";
            }

            // Paired with the removal in Unloaded, so repeated load and unload cycles keep a
            // single subscription.
            _conditionCombo.PreviewKeyDown += ConditionCombo_PreviewKeyDown;
        }

        private void ExtSelDoubleComboItem_Unloaded(object sender, RoutedEventArgs e)
        {
            _conditionCombo.PreviewKeyDown -= ConditionCombo_PreviewKeyDown;
        }

        /// <summary>
        /// Вызывает событие OnMouseLeftButtonDown.
        /// </summary>
        /// <param name="e">Аргументы события</param>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // Focusing the row on click makes the IsFocused check in OnKeyDown pass, so arrow keys
            // work right after a click.
            Focus();
        }

        /// <summary>
        /// Вызывает событие OnKeyDown.
        /// </summary>
        /// <param name="e">Аргументы события</param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            // Only reacts when the row itself holds focus; keys pressed while a child combo is
            // focused are handled elsewhere.
            if (this.IsFocused)
            {
                switch (e.Key)
                {
                    case Key.Right:
                        _conditionCombo.Focus();
                        e.Handled = true;
                        break;
                    case Key.Up:
                        ExtSelGrid grid = this.GetParent<ExtSelGrid>();

                        if (grid != null)
                        {
                            // Moves back to the nearest earlier row that is an ExtSelItem and not
                            // a group. With Items [A, Group, this] it skips index 1 and focuses A
                            // at index 0. When nothing qualifies, focus does not move, yet the key
                            // is still handled.
                            int index = grid.Items.IndexOf(this);

                            while (index > 0)
                            {
                                index--;
                                ExtSelItem item = grid.Items[index] as ExtSelItem;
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
                        grid = this.GetParent<ExtSelGrid>();

                        if (grid != null)
                        {
                            // Moves forward to the nearest later qualifying row, stopping at the
                            // last item.
                            int index = grid.Items.IndexOf(this);

                            while (index < grid.Items.Count - 1)
                            {
                                index++;
                                ExtSelItem item = grid.Items[index] as ExtSelItem;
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

        private void ConditionCombo_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Handled in the preview phase so the condition combo does not also process Left and
            // Right.
            switch (e.Key)
            {
                case Key.Left:
                    this.Focus();
                    e.Handled = true;
                    break;
                case Key.Right:
                    _valueCombo.Focus();
                    e.Handled = true;
                    break;
            }
        }

        /// <summary>
        /// Возвращает тип
        /// </summary>
        public override ExtSelItemTypeEnum GetItemType()
        {
            return ExtSelItemTypeEnum.ComboDouble;
        }

        /// <summary>
        /// Writes Value only when val lies within MinValue..MaxValue inclusive; values outside the
        /// range are silently ignored. With Min 0 and Max 10, 10 becomes "10" and 12 leaves Value
        /// unchanged. NaN fails both comparisons and is ignored. Convert.ToString uses the current
        /// culture, so 2.5 may become "2,5".
        /// </summary>
        public void SetDoubleValue(double val)
        {
            if (val >= MinValue && val <= MaxValue)
            {
                Value = Convert.ToString(val);
            }
        }

        /// <summary>
        /// Returns the Value text as stored, without parsing it.
        /// </summary>
        public override string GetStringValue()
        {
            return Value;
        }
    }
}
