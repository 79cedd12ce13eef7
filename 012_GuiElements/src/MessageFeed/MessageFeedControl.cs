/*
 * An ItemsControl that hosts the notification feed and serves as the callback target for each
 * BaseMessage it contains. Its template must provide a demo-link button, which runs the license
 * command. When a message reports that it is hidden, the control passes that message's model back
 * to the MessageFeedModel in its DataContext. License messages are popped from that model, and all
 * other messages are archived.
 */
namespace GuiElements.MessageFeed
{
    using System.Windows;
    using System.Windows.Controls;
    using GuiElements.ApplicationCommands;
    using GuiElements.ApplicationModels;
    using GuiElements.MessageFeed.Model;
    using GuiUtils;
    using GuiUtils.Debug;

    /// <summary>
    /// Контейнер для показа быстрых сообщений
    /// </summary>
    public class MessageFeedControl : ItemsControl
    {
        public static readonly DependencyProperty IsStartPageProperty;
        public bool IsStartPage
        {
            get { return (bool)GetValue(IsStartPageProperty); }
            set { SetValue(IsStartPageProperty, value); }
        }

        static MessageFeedControl()
        {
            IsStartPageProperty = DependencyProperty.Register("IsStartPage", typeof(bool),
                typeof(MessageFeedControl), new UIPropertyMetadata(false));
            // This makes the control pick up the default style keyed by its own type.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MessageFeedControl), new FrameworkPropertyMetadata(typeof(MessageFeedControl)));
        }

        #region Callback

        /// <summary>
        /// Обработка ApplyTemplate
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The template must contain a Button named PART_DemoLink, because a missing part or an
            // element of another type makes this line or the next one throw.
            var demoLink = (Button)base.GetTemplateChild("PART_DemoLink");
            // Detaching before attaching keeps a single handler when the template is applied more
            // than once.
            demoLink.Click -= demoLink_Click;
            demoLink.Click += demoLink_Click;
        }

        private void demoLink_Click(object sender, RoutedEventArgs e)
        {
            GuiCommands.LicenseCommand.Execute(LicenseCommand.LicenseCommandEnum.Get);
        }

        #endregion

        #region BaseMessage callbacks

        internal void OnMessageHidden(BaseMessage hiddenMessage)
        {
            // Hidden keeps the element's layout slot, whereas the message itself collapsed to
            // Collapsed at the end of its fade-out.
            hiddenMessage.Visibility = System.Windows.Visibility.Hidden;

            // If the DataContext is not a MessageFeedModel, the null-conditional calls below do
            // nothing.
            var modelContext = this.DataContext as MessageFeedModel;
            
            if (hiddenMessage.DataContext is LicenseMessageModel licenseMessage)
            {
                modelContext?.PopLicenseMessage(licenseMessage);
            }
            else
            {
                // A DataContext that is not a MessageModel is passed to Archive as null.
                modelContext?.Archive(hiddenMessage.DataContext as MessageModel);
            }
        }
        #endregion BaseMessage callbacks
    }
}
