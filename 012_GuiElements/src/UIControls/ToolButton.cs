using System.Windows;

namespace GuiElements.UIControls
{
    /// <summary>
    /// The product's flat icon button: a ToggleButtonBase with a Header. ButtonType Check toggles
    /// IsChecked on click, Radio checks it, Push leaves it (ToggleButtonBase.OnToggle); commands set
    /// with Property.Command reach Command_Executed.
    /// </summary>
    public class ToolButton : ToggleButtonBase
    {
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header", typeof(string), typeof(ToolButton), new FrameworkPropertyMetadata(null));

        static ToolButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ToolButton), new FrameworkPropertyMetadata(typeof(ToolButton)));
        }

        public ToolButton()
        {
        }

        public string Header
        {
            get { return (string)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        /// <summary>
        /// An inaccessible button shows as enabled but does nothing on click.
        /// </summary>
        protected override void OnClick()
        {
            if (!IsAccessible)
            {
                return;
            }
            base.OnClick();
        }

        protected override Size MeasureOverride(Size constraint)
        {
            OnMeasureOverride(constraint);
            return base.MeasureOverride(constraint);
        }

        /// <summary>
        /// Hook run before each measure; derived buttons override it.
        /// </summary>
        protected virtual void OnMeasureOverride(Size sz)
        {
        }

        /// <summary>
        /// The hint the test recorder shows: the tool tip, else the header.
        /// </summary>
        public override string GetHint()
        {
            return ToolTip?.ToString() ?? Header?.ToString();
        }
    }
}
