using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GuiElements.UIControls
{
    /// <summary>
    /// Button drawn as a hyperlink label. Header is the link text; TwoLineText lets it wrap onto a
    /// second line.
    /// </summary>
    public class LinkLabelControl : Button
    {
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header", typeof(object), typeof(LinkLabelControl),
                new FrameworkPropertyMetadata(null, (d, e) => ((LinkLabelControl)d).OnHeaderChanged(e.OldValue, e.NewValue)));

        public static readonly DependencyProperty TwoLineTextProperty =
            DependencyProperty.Register("TwoLineText", typeof(bool), typeof(LinkLabelControl), new FrameworkPropertyMetadata(false));

        static LinkLabelControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LinkLabelControl), new FrameworkPropertyMetadata(typeof(LinkLabelControl)));
        }

        public LinkLabelControl()
        {
            Cursor = Cursors.Hand;
        }

        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public bool TwoLineText
        {
            get { return (bool)GetValue(TwoLineTextProperty); }
            set { SetValue(TwoLineTextProperty, value); }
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
