/*
 * Provides a grid row for a combo-type parameter, made of a condition combo and a combo of string
 * values, both taken from the control template. The static constructor registers the Value and
 * ValueCollection dependency properties and ties the default style to this type. OnApplyTemplate
 * caches the two template combos. The Loaded handler, which runs after that, selects the entries
 * matching Condition and Value and hooks the condition combo's key handler, and Unloaded unhooks
 * it. Right arrow moves focus from the row to the condition combo and then to the value combo,
 * while Up and Down move between non-group rows of the parent ExtSelGrid.
 */
namespace GuiElements.UIControls
{
	using System;
	using System.Windows;
	using System.Windows.Input;
	using GuiUtils;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using GuiElements.GuiSettings;
    using VisualTreeHelper = GuiUtils.VisualTreeHelper;

	/// <summary>
	/// Combo параметр воздействия
	/// </summary>
    public class ExtSelComboItem : ExtSelItem
	{
        public static readonly DependencyProperty ValueProperty;
        public static readonly DependencyProperty ValueCollectionProperty;

        /// <summary>
        /// Filled by OnApplyTemplate; each is null if the template has no part of that name and
        /// type.
        /// </summary>
        private ComboBoxControl _conditionCombo;
        private ComboBoxControl _valueCombo;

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

		/// <summary>
		/// Инициализирует статические поля и свойства класса <see cref="ExtSelComboItem" />
		/// </summary>
		static ExtSelComboItem()
		{
            // Makes WPF resolve the style, and with it the template holding the PART_ controls, by
            // this type rather than by the base class.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ExtSelComboItem), new FrameworkPropertyMetadata(typeof(ExtSelComboItem)));

            ValueProperty = DependencyProperty.Register("Value",
                typeof(string),
                typeof(ExtSelComboItem),
                new UIPropertyMetadata(string.Empty));

            // No default is registered, so the constructor gives each instance its own collection;
            // a collection placed in registration metadata would be one object shared by every
            // instance.
            ValueCollectionProperty = DependencyProperty.Register("ValueCollection",
                typeof(ObservableCollection<string>),
                typeof(ExtSelComboItem));
        }



        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="ExtSelComboItem"/>.
        /// </summary>
        /// <param name="data">Данные об объекте выбора.</param>
        public ExtSelComboItem(IntPtr data) : base(data)
		{
            // Starts empty; items are added by callers.
            ValueCollection = new ObservableCollection<string>();

            this.Loaded += ExtSelComboItem_Loaded;
            this.Unloaded += ExtSelComboItem_Unloaded;
		}

        /// <summary>
        /// вызывается при применении шаблона
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _conditionCombo = this.GetTemplateChild("PART_ConditionCombo") as ComboBoxControl;
            _valueCombo = this.GetTemplateChild("PART_ValueCombo") as ComboBoxControl;
        }

        private void ExtSelComboItem_Loaded(object sender, RoutedEventArgs e)
        {
            var converter = new ConditionToStringConverter();
            // Condition is converted to its display string and looked up among the combo's items;
            // IndexOf returns -1 when nothing matches, which leaves the combo with no selection.
            _conditionCombo.SelectedIndex = _conditionCombo.Items.IndexOf(converter.Convert(Condition, Condition.GetType(), null, CultureInfo.CurrentCulture));
            // Matching is by exact text, so Value must equal one of the value combo's items to be
            // shown as selected.
            _valueCombo.SelectedIndex = _valueCombo.Items.IndexOf(Value);

			if (ProductInfo.IsTestMode)
			{
				// The grid hands out the running part of the id; for example, a NextUid result of
				// 5 gives "|ExtSelComboItem5|".
				this.Uid = "|ExtSelComboItem" + this.GetParent<ExtSelGrid>().NextUid() + "|";
            }

            // Subscribed here and removed in Unloaded, so a row that is loaded, unloaded and
            // loaded again holds one subscription at a time.
            _conditionCombo.PreviewKeyDown += ConditionCombo_PreviewKeyDown;
        }

        private void ExtSelComboItem_Unloaded(object sender, RoutedEventArgs e)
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
            // Takes keyboard focus on click so that the IsFocused check in OnKeyDown passes and
            // arrow navigation starts from this row.
            Focus();
        }

        /// <summary>
        /// Вызывает событие OnKeyDown.
        /// </summary>
        /// <param name="e">Аргументы события</param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            // IsFocused is true only when the row itself has focus, not one of its combos, so keys
            // pressed inside a combo are not redirected here.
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
                            // Walks backwards from this row, skipping group rows and entries that
                            // are not ExtSelItem; with Items [A, Group, this] the scan checks
                            // index 1 (skipped) and then index 0, focusing A. If no earlier row
                            // qualifies, focus stays put but the key is still marked handled.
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
                            // Scans forwards in the same way and stops after the last item.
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
            // Runs in the tunnelling preview phase, so marking Left and Right handled keeps the
            // condition combo from also acting on them.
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
            return ExtSelItemTypeEnum.Combo;
        }

        /// <summary>
        /// Finds val in ValueCollection and applies that position to the value combo, so it expects
        /// the combo's items to be in the same order as ValueCollection. When val is absent the
        /// index is -1, the selection is cleared and false is returned.
        /// </summary>
        public bool SelectValue(string val)
        {
            int index = ValueCollection.IndexOf(val);
            _valueCombo.SelectedIndex = index;
            return index >= 0;
        }

        /// <summary>
        /// Returns the Value text unchanged.
        /// </summary>
        public override string GetStringValue()
        {
            return Value;
        }
    }
}
