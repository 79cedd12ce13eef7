namespace WpfWindow.Messages
{
    /// <summary>
    /// Base of the handlers that carry one message or command id to the host's main window.
    /// </summary>
    public class MessageHandler
    {
        readonly uint id_;

        public MessageHandler(uint id)
        {
            id_ = id;
        }

        protected uint Arg()
        {
            return id_;
        }
    }
}
