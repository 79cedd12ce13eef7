using System;
using System.Windows;
using System.Windows.Input;
using GuiElements.Panels.Model;
using GuiSettings = GuiElements.GuiSettings;
using GuiUtils;
using GuiThemes;
using System.Windows.Data;
using System.Globalization;
using System.Windows.Controls;

namespace GuiElements.UIControls
{
    /// <summary>
    /// Style item class for the extended style ListView control.
    /// </summary>
    public class ExtSelStyleItem : ExtSelItem
    {
        /// <summary>
        /// Defines a custom <see cref= "DependencyProperty" /> for the current value.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(int), typeof(ExtSelStyleItem));

        private ComboBoxControl _conditionCombo;

        private ComboBoxStyleControl _styleCombo;

        private ParameterStyleComboBoxModel _styleComboBoxModel;

        /// <summary>
        /// Gets or sets current value.
        /// </summary>
        public int Value
        {
            get
            {
                return (int)GetValue(ValueProperty);
            }
            set
            {
                SetValue(ValueProperty, value);
            }
        }

        static ExtSelStyleItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ExtSelStyleItem), new FrameworkPropertyMetadata(typeof(ExtSelStyleItem)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExtSelStyleItem"/> class.
        /// </summary>
        /// <param name="model">The style combo box model.</param>
        /// <param name="data">The data instance.</param>
        public ExtSelStyleItem(ParameterStyleComboBoxModel model, IntPtr data)
            : base(data)
        {
            Loaded += ExtSelStyleItem_Loaded;
            Unloaded += ExtSelStyleItem_Unloaded;
            _styleComboBoxModel = model;

        }

        /// <summary>
        /// Overrides the <see cref="M:FrameworkElement.OnApplyTemplate"/> method, performing control template application.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _conditionCombo = GetTemplateChild("PART_ConditionCombo") as ComboBoxControl;
            _styleCombo = GetTemplateChild("PART_StyleComboBox") as ComboBoxStyleControl;
            // The row's Value is two-way bound to the model's CurrentStyleId, so changing either
            // one updates the other. This runs here because the template parts only exist after
            // the template is applied.
            _styleCombo.DataContext = _styleComboBoxModel;
            Binding valueBinding = new Binding("CurrentStyleId") { Source = _styleComboBoxModel, Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
            BindingOperations.SetBinding(this, ValueProperty, valueBinding);
        }

        /// <summary>
        /// Handles the Loaded event of the ExtSelStyleItem control.
        /// </summary>
        protected void ExtSelStyleItem_Loaded(object sender, RoutedEventArgs e)
        {
            ConditionToStringConverter converter = new ConditionToStringConverter();
            // The condition is turned into the same display string the combo holds, then matched.
            // If no item matches, IndexOf gives -1 and the combo shows no selection.
            _conditionCombo.SelectedIndex = _conditionCombo.Items.IndexOf(converter.Convert(Condition, Condition.GetType(), null, CultureInfo.CurrentCulture));

            // This runs on every Loaded, so a row that is unloaded and loaded again takes a new
            // number from the grid.
            if (GuiSettings.ProductInfo.IsTestMode)
            {
                Uid = $"|{nameof(ExtSelStyleItem)}{this.GetParent<ExtSelGrid>().NextUid()}|";
            }

            // The handler is attached on Loaded and detached on Unloaded, so repeated load cycles
            // never attach it twice.
            _conditionCombo.PreviewKeyDown += ConditionCombo_PreviewKeyDown;
        }

        /// <summary>
        /// Handles the Unloaded event of the ExtSelStyleItem control.
        /// </summary>
        private void ExtSelStyleItem_Unloaded(object sender, RoutedEventArgs e)
        {
            _conditionCombo.PreviewKeyDown -= ConditionCombo_PreviewKeyDown;
        }

        /// <summary>
        /// Called when the left mouse button is pressed over the component.
        /// </summary>
        protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // The row itself takes focus so that OnKeyDown's arrow navigation applies after a
            // click.
            Focus();
        }

        /// <summary>
        /// Called when a key is pressed.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            // Key events also bubble up from the child combos. Navigation only applies while the
            // row itself holds focus.
            if (!IsFocused)
                return;

            switch (e.Key)
            {
                // Right goes row → condition combo, and the condition combo's Right goes on to the
                // style combo.
                case Key.Right:
                    _conditionCombo.Focus();
                    e.Handled = true;
                    break;
                case Key.Up:
                    {
                        ExtSelGrid parent = this.GetParent<ExtSelGrid>();
                        if (parent != null)
                        {
                            int index = parent.Items.IndexOf(this);

                            // Walks upward past non-ExtSelItem entries and Group rows. For rows
                            // [Style, Group, Style], Up from index 2 focuses index 0. If
                            // nothing is found, focus stays put, but the key is still marked
                            // handled.
                            while (index > 0)
                            {
                                index--;
                                ExtSelItem item = parent.Items[index] as ExtSelItem;
                                if (item != null && item.GetItemType() != ExtSelItemTypeEnum.Group)
                                {
                                    item.Focus();
                                    break;
                                }
                            }
                            e.Handled = true;
                        }

                        return;
                    }
                case Key.Down:
                    {
                        ExtSelGrid parent = this.GetParent<ExtSelGrid>();
                        if (parent != null)
                        {
                            int index = parent.Items.IndexOf(this);

                            // Mirrors the Up case, walking downward to the last index.
                            while (index < parent.Items.Count - 1)
                            {
                                index++;
                                ExtSelItem item = parent.Items[index] as ExtSelItem;
                                if (item != null && item.GetItemType() != ExtSelItemTypeEnum.Group)
                                {
                                    item.Focus();
                                    break;
                                }
                            }
                            e.Handled = true;
                        }

                        return;
                    }
            }
        }

        /// <summary>
        /// Handles the PreviewKeyDown event of the ConditionCombo control.
        /// </summary>
        private void ConditionCombo_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // PreviewKeyDown tunnels before the combo's own key handling, so Left and Right move
            // focus instead of reaching the combo.
            switch (e.Key)
            {
                case Key.Left:
                    Focus();
                    e.Handled = true;
                    break;
                case Key.Right:
                    _styleCombo.Focus();
                    e.Handled = true;
                    break;
            }
        }

        /// <summary>
        /// Returns control's type.
        /// </summary>
        public override ExtSelItemTypeEnum GetItemType()
        {
            return ExtSelItemTypeEnum.Style;
        }

        public ParameterStyleComboBoxModel GetStyleComboBoxModel()
        {
            return _styleComboBoxModel;
        }
    }
}
