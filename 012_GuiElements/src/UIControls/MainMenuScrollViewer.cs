/*
 * Menu scroll viewer whose template supplies line-up and line-down repeat buttons, each enabled
 * only when there is content to scroll in that direction. The vertical scroll bar is set back to
 * Auto on every scroll change and render.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace GuiElements.UIControls
{
    /// <summary>
    /// Interaction logic for MainMenuScrollViewer.xaml
    /// </summary>
    public partial class MainMenuScrollViewer : ScrollViewer
    {
        private RepeatButton _lineDown;
        private RepeatButton _lineUp;

        public MainMenuScrollViewer()
        {
            InitializeComponent();
            Unloaded += MainMenuScrollViewer_Unloaded;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _lineDown = GetTemplateChild("PART_lineDown") as RepeatButton;
            _lineUp = GetTemplateChild("PART_lineUp") as RepeatButton;
        }

        protected override void OnScrollChanged(ScrollChangedEventArgs e)
        {
            base.OnScrollChanged(e);

            // Example: offset 0, viewport 100 and extent 250 enable line-down. At offset 150 the
            // sum equals 250, so it is disabled. Line-up is enabled for any offset above 0.
            _lineDown.IsEnabled = VerticalOffset + ViewportHeight < ExtentHeight;
            _lineUp.IsEnabled = VerticalOffset > 0;
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
        }

        private void MainMenuScrollViewer_Unloaded(object sender, RoutedEventArgs e)
        {
            // Disabled on unload, and set back to Auto by the next scroll change or render.
            VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
        }

        private void RepeatButton_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marks the press handled so it does not route on to ancestors.
            e.Handled = true;
        }
    }
}
