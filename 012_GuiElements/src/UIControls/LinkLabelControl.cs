using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GuiElements.UIControls
{
    /// <summary>
    /// Button drawn as a hyperlink label. Header is the link text; TwoLineText is the template's
    /// PART_TwoLineText block, which lets the text wrap onto a second line.
    /// </summary>
    public class LinkLabelControl : Button
    {
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header", typeof(string), typeof(LinkLabelControl),
                new FrameworkPropertyMetadata(null, (d, e) => ((LinkLabelControl)d).OnHeaderChanged(e.OldValue, e.NewValue)));

        static LinkLabelControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LinkLabelControl), new FrameworkPropertyMetadata(typeof(LinkLabelControl)));
        }

        public LinkLabelControl()
        {
            Cursor = Cursors.Hand;
        }

        public string Header
        {
            get { return (string)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        /// <summary>
        /// The text block of the template; null before the template is applied.
        /// </summary>
        internal TwoLineTextBlock TwoLineText { get; private set; }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            TwoLineText = GetTemplateChild("PART_TwoLineText") as TwoLineTextBlock;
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
