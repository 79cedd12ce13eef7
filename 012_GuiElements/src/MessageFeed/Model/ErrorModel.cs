/*
 * A feed message model for errors that adds a severity and a help identifier to the base message.
 * Each of its two setters raises a change notification only when the value actually changes. Clone
 * builds a copy from the base class's clone plus these two fields.
 */
namespace GuiElements.MessageFeed.Model
{
    using System.Diagnostics;

    public class ErrorModel : MessageModel, System.ICloneable
    {
        #region Fields

        private TraceEventType _errorType;
        private int _helpId;

        #endregion Fields

        #region Constructors

        public ErrorModel()
        {
        }

        /// <summary>
        /// This constructor copies only the message field from the given model, so Clone carries
        /// over no other base state.
        /// </summary>
        private ErrorModel(MessageModel messageModel)
        {
            this.message = messageModel.Message;
        }

        #endregion Constructors

        #region Public Methods

        public override object Clone()
        {
            // The base clone supplies the message text, and the initializer then copies the error
            // type and help id directly into the backing fields, so no change notifications fire.
            var model = new ErrorModel(base.Clone() as MessageModel)
            {
                _errorType = this._errorType,
                _helpId = this._helpId
            };

            return model;
        }

        #endregion Public Methods

        #region Public Properties

        public TraceEventType ErrorType
        {
            get { return this._errorType; }

            set
            {
                if (value != this._errorType)
                {
                    this._errorType = value;
                    this.NotifyPropertyChanged("ErrorType");
                }
            }
        }

        /// <summary>
        /// Идентификатор ошибки для вывода ссылки на описание ошибки на сервере
        /// </summary>
        public int HelpId
        {
            get { return this._helpId; }

            set
            {
                if (value != this._helpId)
                {
                    this._helpId = value;
                    this.NotifyPropertyChanged("HelpId");
                }
            }
        }

        #endregion Public Properties
    }
}
