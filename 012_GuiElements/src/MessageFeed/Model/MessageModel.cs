namespace GuiElements.MessageFeed.Model
{
    using System;
    using GuiElements.Common.Models;

    /// <summary>
    /// A text message of the message feed.
    /// </summary>
    public class MessageModel : BaseModel, ICloneable
    {
        protected string message;

        public MessageModel()
        {
        }

        public MessageModel(string message)
        {
            this.message = message;
        }

        public string Message
        {
            get { return this.message; }

            set
            {
                if (value != this.message)
                {
                    this.message = value;
                    this.NotifyPropertyChanged("Message");
                }
            }
        }

        public virtual object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
