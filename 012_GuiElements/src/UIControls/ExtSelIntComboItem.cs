/*
 * Provides a grid row for a parameter whose value is an integer, chosen or typed in a combo next
 * to a condition combo. Dependency properties hold the value text, the offered values and an
 * inclusive integer range. OnApplyTemplate caches the template parts. The Loaded handler installs
 * a range validator on the value combo, selects the entries matching Value and Condition, and
 * hooks the condition combo's key handler, which Unloaded removes. Arrow keys move focus from the
 * row to the condition combo and on to the value combo, and between non-group rows of the parent
 * ExtSelGrid. SetIntValue stores a number as text only when it is in range.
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
    /// Combo параметр воздействия, содержащий целочисленное значение
    /// </summary>
    public class ExtSelIntComboItem : ExtSelItem
    {
        public static readonly DependencyProperty ValueProperty;
        public static readonly DependencyProperty ValueCollectionProperty;
        /// <summary>
        /// Inclusive range used by the validator and by SetIntValue; the defaults int.MinValue and
        /// int.MaxValue admit every int.
        /// </summary>
        public static readonly DependencyProperty MinValueProperty;
        public static readonly DependencyProperty MaxValueProperty;

        private ComboBoxControl _conditionCombo;
        private RegExComboBox _valueCombo;
        /// <summary>
        /// Passed to the validator as its external display element.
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

        public int MinValue
        {
            get { return (int)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        public int MaxValue
        {
            get { return (int)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        /// <summary>
        /// Инициализирует статические поля и свойства класса <see cref="ExtSelIntComboItem" />
        /// </summary>
        static ExtSelIntComboItem()
        {
            // Makes WPF pick the style and template with the PART_ controls by this type.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ExtSelIntComboItem), new FrameworkPropertyMetadata(typeof(ExtSelIntComboItem)));

            ValueProperty = DependencyProperty.Register("Value",
                typeof(string),
                typeof(ExtSelIntComboItem),
                new UIPropertyMetadata(string.Empty));

            // Left without a default so that the constructor can give each row its own collection.
            ValueCollectionProperty = DependencyProperty.Register("ValueCollection",
                typeof(ObservableCollection<string>),
                typeof(ExtSelIntComboItem));

            MinValueProperty = DependencyProperty.Register("MinValue",
                typeof(int),
                typeof(ExtSelIntComboItem),
                new UIPropertyMetadata(int.MinValue));

            MaxValueProperty = DependencyProperty.Register("MaxValue",
                typeof(int),
                typeof(ExtSelIntComboItem),
                new UIPropertyMetadata(int.MaxValue));
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="ExtSelIntComboItem"/>.
        /// </summary>
        /// <param name="data">Данные об объекте выбора.</param>
        public ExtSelIntComboItem(IntPtr data) : base(data)
        {
            // A fresh, empty list per row, so rows never share offered values.
            ValueCollection = new ObservableCollection<string>();

            this.Loaded += ExtSelIntComboItem_Loaded;
            this.Unloaded += ExtSelIntComboItem_Unloaded;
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
        /// Fetches the template parts afresh and skips each step whose part is missing.
        /// </summary>
        protected void ExtSelIntComboItem_Loaded(object sender, RoutedEventArgs e)
        {
            RegExComboBox combo = this.GetTemplateChild("PART_ValueCombo") as RegExComboBox;

            if (combo != null)
            {
                // The validator captures MinValue and MaxValue as they are at load time, so later
                // changes to the bounds apply only after the next Loaded.
                combo.Validator = new NumericRangeValidator(MinValue, MaxValue)
                {
                    UIElement = _valueBorder,
                    IsExternalUiElement = true
                };

                // The value is matched by exact text among the combo's items; no match leaves the
                // combo unselected.
                combo.SelectedIndex = combo.Items.IndexOf(Value);
            }

            var comboBoxControl = this.GetTemplateChild("PART_ConditionCombo") as ComboBoxControl;
            if (comboBoxControl != null)
            {
                var converter = new ConditionToStringConverter();
                // The condition's display string is looked up among the condition combo's items,
                // giving -1 (no selection) when absent.
                comboBoxControl.SelectedIndex = comboBoxControl.Items.IndexOf(converter.Convert(Condition, Condition.GetType(), null, CultureInfo.CurrentCulture));
            }

            if (ProductInfo.IsTestMode)
            {
                // For example, a NextUid result of 5 gives "|ExtSelIntComboItem5|".
                this.Uid = "|ExtSelIntComboItem" + this.GetParent<ExtSelGrid>().NextUid() + "|";
            }

            // Subscribed per load and removed in Unloaded, so one handler is active while the row
            // is loaded.
            _conditionCombo.PreviewKeyDown += ConditionCombo_PreviewKeyDown;
        }

        private void ExtSelIntComboItem_Unloaded(object sender, RoutedEventArgs e)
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
            // Focusing on click lets the IsFocused check in OnKeyDown pass, so arrow keys act
            // right after the click.
            Focus();
        }

        /// <summary>
        /// Вызывает событие OnKeyDown.
        /// </summary>
        /// <param name="e">Аргументы события</param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            // Only keys received while the row itself has focus are handled here.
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
                            // Searches backwards for the nearest row that is an ExtSelItem and not
                            // a group; with Items [A, Group, this] it lands on A. If none exists,
                            // focus stays but the key is consumed.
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
                            // Searches forwards the same way, up to the last item.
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
            // Preview handling lets Left and Right move focus before the condition combo can act
            // on them.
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
            return ExtSelItemTypeEnum.ComboInt;
        }

        /// <summary>
        /// Stores val only if it lies within MinValue..MaxValue inclusive, otherwise it is ignored.
        /// With Min 1 and Max 100, 42 becomes "42" and 0 leaves Value unchanged.
        /// </summary>
        public void SetIntValue(int val)
        {
            if (val >= MinValue && val <= MaxValue)
            {
                Value = Convert.ToString(val);
            }
        }

        /// <summary>
        /// Returns the stored text; callers parse it themselves if they need the number.
        /// </summary>
        public override string GetStringValue()
        {
            return Value;
        }
    }
}
