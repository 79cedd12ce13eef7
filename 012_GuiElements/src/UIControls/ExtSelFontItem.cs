/*
 * Represents a font row in an ExtSelGrid made of the row, a condition combo box and a font combo
 * box. OnApplyTemplate caches PART_ConditionCombo and PART_FontComboBox. On Loaded, the condition
 * combo is set to match the inherited Condition, a test-mode Uid may be assigned, and a
 * PreviewKeyDown handler goes onto the condition combo until Unloaded. Right moves focus from the
 * row to the condition combo and then to the font combo, Left from the condition combo goes back
 * to the row, and Up or Down on the focused row jump to the nearest non-Group row. The chosen font
 * is exposed as a string through Value and GetStringValue.
 */
using GuiThemes;
using GuiUtils;
using System;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace GuiElements.UIControls
{
    public class ExtSelFontItem : ExtSelItem
    {
        #region Dependency Properties
        /// <summary>
        /// Holds the font as a string, returned unchanged by GetStringValue; with no metadata it
        /// defaults to null.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(string), typeof(ExtSelFontItem));
        public string Value
        {
            get { return (string)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }
        #endregion

        static ExtSelFontItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ExtSelFontItem), new FrameworkPropertyMetadata(typeof(ExtSelFontItem)));
        }

        private ComboBoxControl _conditionCombo;
        private ComboBoxFontControl _fontCombo;

        public ExtSelFontItem(IntPtr data) : base(data)
        {
            this.Loaded += ExtSelFontItem_Loaded;
            this.Unloaded += ExtSelFontItem_Unloaded;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _conditionCombo = GetTemplateChild("PART_ConditionCombo") as ComboBoxControl;
            _fontCombo = GetTemplateChild("PART_FontComboBox") as ComboBoxFontControl;
        }

        /// <summary>
        /// Depends on OnApplyTemplate having already cached _conditionCombo. Condition is converted
        /// to its display string and matched against the combo's Items; an unmatched string gives
        /// index -1, meaning no selection.
        /// </summary>
        protected void ExtSelFontItem_Loaded(object sender, RoutedEventArgs e)
        {
            ConditionToStringConverter converter = new ConditionToStringConverter();
            _conditionCombo.SelectedIndex = _conditionCombo.Items.IndexOf(converter.Convert(Condition, Condition.GetType(), null, System.Globalization.CultureInfo.CurrentCulture));

            // Test-mode Uid built from the parent grid's counter, for example |ExtSelFontItem3|
            // when NextUid returns 3.
            if (GuiSettings.ProductInfo.IsTestMode)
            {
                Uid = "|ExtSelFontItem" + GuiUtils.VisualTreeHelper.GetParent<ExtSelGrid>(this, null).NextUid() + "|";
            }

            // Paired with the removal in the Unloaded handler, so one handler stays attached per
            // load cycle.
            _conditionCombo.PreviewKeyDown += ConditionCombo_PreviewKeyDown;
        }

        private void ExtSelFontItem_Unloaded(object sender, RoutedEventArgs e)
        {
            _conditionCombo.PreviewKeyDown -= ConditionCombo_PreviewKeyDown;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // Gives the row itself focus, which OnKeyDown requires before acting on any key.
            this.Focus();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            if (this.IsFocused)
            {
                switch (e.Key)
                {
                    case Key.Right:
                        _conditionCombo.Focus();
                        e.Handled = true;
                        break;

                    case Key.Up:
                        // Backward search from this row's index to the first ExtSelItem that is
                        // not Group. For example, from index 2, with a check box row at 1 and a
                        // Color row at 0, focus goes to 0. The key is marked handled even when
                        // nothing is found.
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
                        if (parent2 != null)
                        {
                            // Forward counterpart, stopping at Count - 1; with 4 items and this
                            // row at 1, indexes 2 and 3 are tried in order.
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
        /// The preview phase lets Left and Right be handled before the condition combo acts on
        /// them. Left returns to the row and Right continues to the font combo.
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
                    _fontCombo.Focus();
                    e.Handled = true;
                    break;
            }
        }

        public override ExtSelItemTypeEnum GetItemType()
        {
            // Font is not Group, so other rows' arrow searches can stop here.
            return ExtSelItemTypeEnum.Font;
        }

        /// <summary>
        /// Returns the font string as stored, which is null if Value was never set.
        /// </summary>
        public override string GetStringValue()
        {
            return Value;
        }
    }
}
