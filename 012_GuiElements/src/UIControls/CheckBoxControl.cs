using System.Windows;
using System.Windows.Controls;

namespace GuiElements.UIControls
{
    /// <summary>
    /// The product's check box; Header is shown beside the box when no Content is given.
    /// </summary>
    public class CheckBoxControl : CheckBox
    {
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header", typeof(object), typeof(CheckBoxControl),
                new FrameworkPropertyMetadata(null, (d, e) => ((CheckBoxControl)d).OnHeaderChanged(e.OldValue, e.NewValue)));

        static CheckBoxControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CheckBoxControl), new FrameworkPropertyMetadata(typeof(CheckBoxControl)));
        }

        public CheckBoxControl()
        {
        }

        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        private void OnHeaderChanged(object oldValue, object newValue)
        {
            if (Content == null || Equals(Content, oldValue))
            {
                Content = newValue;
            }
        }
    }
}
