/*
 * A bindable model for a license notification in the feed, holding its type, header, text and two
 * command links. Each notifying setter raises a change notification only when the value differs.
 * Setting AcquireMessage also switches the acquire link on or off. MessageFeedControl pops this
 * model from the feed model when its message is hidden.
 */
namespace GuiElements.MessageFeed.Model
{
    using GuiElements.Commands;
    using GuiElements.Common.Models;
    using GuiElements.Panels;

    using GuiUtils.Debug;

    public class LicenseMessageModel : BaseModel
    {
        private string _header = string.Empty;
        private string _message = string.Empty;
        private string _acquireMessage = string.Empty;
        private bool _activateLicenseLinkVisibility;
        private bool _acquireLicenseLinkVisibility;
        private LicenseMessageType _messageType;

        public LicenseMessageType MessageType 
        {
            get { return _messageType; }
            set
            {
                // Setters compare before assigning, so setting an equal value raises no
                // notification.
                if (value != _messageType)
                {
                    _messageType = value;
                    NotifyPropertyChanged("MessageType");
                }
            }
        }
        public string Header
        {
            get { return _header; }
            set
            {
                if (value != _header)
                {
                    _header = value;
                    NotifyPropertyChanged("Header");
                }
            }
        }
        public string Message
        {
            get { return _message; }
            set
            {
                if (value != _message)
                {
                    _message = value;
                    NotifyPropertyChanged("Message");
                }
            }
        }

        public string AcquireMessage
        {
            get { return _acquireMessage; }
            set
            {
                if (value != _acquireMessage)
                {
                    _acquireMessage = value;
                    NotifyPropertyChanged("AcquireMessage");
                    // A non-empty text shows the acquire link, and an empty or null text hides it.
                    // For example, setting "Buy" makes it true, and a later "" makes it false
                    // again.
                    AcquireLicenseLinkVisibility = string.IsNullOrEmpty(value) == false;
                }
            }
        }

        /// <summary>
        /// Both command properties are plain auto-properties, so replacing a command raises no
        /// change notification to bindings.
        /// </summary>
        public CommandParams AcquireLicenseCommand
        {
            get;
            set;
        }

        public bool AcquireLicenseLinkVisibility
        {
            get { return _acquireLicenseLinkVisibility; }
            set
            {
                if (_acquireLicenseLinkVisibility != value)
                {
                    _acquireLicenseLinkVisibility = value;
                    NotifyPropertyChanged("AcquireLicenseLinkVisibility");
                }
            }
        }

        /// <summary>
        /// Unlike the acquire link, the activate link is set only directly and is not derived from
        /// any text.
        /// </summary>
        public bool ActivateLicenseLinkVisibility
        {
            get { return _activateLicenseLinkVisibility; }
            set
            {
                if (_activateLicenseLinkVisibility != value)
                {
                    _activateLicenseLinkVisibility = value;
                    NotifyPropertyChanged("ActivateLicenseLinkVisibility");
                }
            }
        }

        public CommandParams ActivateLicenseCommand
        {
            get;
            set;
        }
    }
}
