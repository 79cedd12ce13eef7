namespace GuiElements.ApplicationModels
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using GuiElements.Common.Models;
    using GuiElements.MessageFeed.Model;

    /// <summary>
    /// The message feed of one layout manager (window): the messages shown now, the ones already
    /// read (archive) and the progress message. Licence notices are shown in the same feed.
    /// </summary>
    public class MessageFeedModel : BaseModel
    {
        private static readonly Dictionary<int, MessageFeedModel> _models = new Dictionary<int, MessageFeedModel>();

        private readonly ObservableCollection<object> _messages = new ObservableCollection<object>();
        private readonly ObservableCollection<MessageModel> _archive = new ObservableCollection<MessageModel>();
        private readonly ProgressModel _progressMessage = new ProgressModel();

        /// <summary>
        /// The feed of the layout manager with the given id; created on first use.
        /// </summary>
        public static MessageFeedModel Model(int layoutManagerId)
        {
            MessageFeedModel model;
            if (!_models.TryGetValue(layoutManagerId, out model))
            {
                model = new MessageFeedModel();
                _models[layoutManagerId] = model;
            }

            return model;
        }

        public ObservableCollection<object> Messages
        {
            get { return this._messages; }
        }

        public ObservableCollection<MessageModel> ArchivedMessages
        {
            get { return this._archive; }
        }

        public ProgressModel ProgressMessage
        {
            get { return this._progressMessage; }
        }

        public void Push(string message)
        {
            this.Push(new MessageModel(message));
        }

        public void Push(MessageModel message)
        {
            this._messages.Add(message);
        }

        public void PushLicenseMessage(LicenseMessageModel message)
        {
            this._messages.Add(message);
        }

        /// <summary>
        /// A message that was hidden (read or timed out) leaves the feed for the archive.
        /// </summary>
        public void Archive(MessageModel message)
        {
            if (message != null && this._messages.Remove(message))
            {
                this._archive.Add(message);
            }
        }

        public void PopLicenseMessage(LicenseMessageModel message)
        {
            this._messages.Remove(message);
        }
    }
}
