/*
 * Progress bar with a brush for its indicator, Coral by default. Its cancel handler disables the
 * template's Part_Cancel element and then queues the bound ProgressModel's CancelClicked callback.
 */
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using GuiElements.MessageFeed.Model;

namespace GuiElements.UIControls
{
    /// <summary>
    /// Interaction logic for MessageFeedProgressBar.xaml
    /// </summary>
    public partial class MessageFeedProgressBar : ProgressBar
    {
        static MessageFeedProgressBar()
        {
            IndicatorBrushProperty = DependencyProperty.Register("IndicatorBrush", typeof(Brush), typeof(MessageFeedProgressBar), new UIPropertyMetadata(Brushes.Coral)); 
        }
        
        public MessageFeedProgressBar()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty IndicatorBrushProperty;

        public Brush IndicatorBrush
        {
            get => (Brush)GetValue(IndicatorBrushProperty);
            set => SetValue(IndicatorBrushProperty, value);
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Nothing happens unless the DataContext is a ProgressModel.
            if (DataContext is ProgressModel progressModel)
            {
                // Disabling the element first stops a second click from queueing another cancel
                // while the first is pending.
                if(GetTemplateChild("Part_Cancel") is UIElement element)
                    element.IsEnabled = false;
                // The callback is queued on the application dispatcher at Normal priority, so it
                // runs after this click handler returns. Nothing is invoked when CancelClicked is
                // null.
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() => progressModel.CancelClicked?.Invoke()));
            }
        }
    }
}
