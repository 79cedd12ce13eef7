/*
 * A parameterless callback type for a cancel click in the message feed.
 */
namespace GuiElements.MessageFeed.Model
{
	public delegate void CancelClickDelegate();
}
