using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using GuiElements.Dialogs.BaseDialogControls;

namespace GuiElements.Dialogs.CustomDialogs
{
    /// <summary>
    /// Parameters of a numbered list: the numbering type (arabic, roman, latin, russian letters
    /// in upper or lower case, or none). The host reads NumberType, also handed back by GetData.
    /// </summary>
    public class ListParamDlg : UserControl, IBaseDialogControl
    {
        public enum NumberTypeEnum
        {
            None,
            Arabic,
            RomeHigh,
            RomeLow,
            LatinHigh,
            LatinLow,
            RusHigh,
            RusLow
        }

        public static readonly DependencyProperty NumberTypeProperty = DependencyProperty.Register("NumberType", typeof(NumberTypeEnum), typeof(ListParamDlg),
            new PropertyMetadata(NumberTypeEnum.Arabic, (d, e) => ((ListParamDlg)d).NumberTypeChanged?.Invoke((NumberTypeEnum)e.NewValue)));

        public event Action<NumberTypeEnum> NumberTypeChanged;

        private readonly ComboBox _numberTypeBox;

        public ListParamDlg()
        {
            _numberTypeBox = new ComboBox { ItemsSource = Enum.GetValues(typeof(NumberTypeEnum)), MinWidth = 200, Margin = new Thickness(8) };
            var converter = new NumberTypeToStringConverter();
            var itemTemplate = new DataTemplate();
            var text = new FrameworkElementFactory(typeof(TextBlock));
            text.SetBinding(TextBlock.TextProperty, new Binding { Converter = converter });
            itemTemplate.VisualTree = text;
            _numberTypeBox.ItemTemplate = itemTemplate;
            _numberTypeBox.SetBinding(System.Windows.Controls.Primitives.Selector.SelectedItemProperty,
                new Binding(nameof(NumberType)) { Source = this, Mode = BindingMode.TwoWay });
            Content = _numberTypeBox;
        }

        public NumberTypeEnum NumberType
        {
            get { return (NumberTypeEnum)GetValue(NumberTypeProperty); }
            set { SetValue(NumberTypeProperty, value); }
        }

        public virtual bool PositiveButtonClick() => true;
        public virtual bool NegativeButtonClick() => true;
        public virtual bool CancelButtonClick() => true;
        public virtual bool AdditionalButtonClick() => true;
        public virtual void HelpButtonClick() { }
        public virtual object GetData() => NumberType;
        public virtual UIElement GetElementToFocus() => _numberTypeBox;
        public void OnParentNotify(IntPtr wParam, IntPtr lParam) { }
    }
}
