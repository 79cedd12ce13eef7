namespace GuiElements.MessageFeed
{
    using System.Windows;

    /// <summary>
    /// A message of the feed that shows its text (the view of MessageModel and LicenseMessageModel
    /// items); it hides itself on a click or after the display timeout.
    /// </summary>
    class TextMessage : BaseMessage
    {
        static TextMessage()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TextMessage), new FrameworkPropertyMetadata(typeof(TextMessage)));
        }
    }
}
