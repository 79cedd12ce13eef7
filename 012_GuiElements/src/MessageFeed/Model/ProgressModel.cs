namespace GuiElements.MessageFeed.Model
{
    using System.Windows;
    using GuiElements.Common.Models;

    /// <summary>
    /// The progress message of the feed: shown while a long operation runs; the cancel button of
    /// the progress bar calls CancelClicked.
    /// </summary>
    public class ProgressModel : MessageModel
    {
        private Visibility _messageVisibility = Visibility.Collapsed;
        private double _value;

        public CancelClickDelegate CancelClicked { get; set; }

        public Visibility MessageVisibility
        {
            get { return this._messageVisibility; }

            set
            {
                if (value != this._messageVisibility)
                {
                    this._messageVisibility = value;
                    this.NotifyPropertyChanged("MessageVisibility");
                }
            }
        }

        public double Value
        {
            get { return this._value; }

            set
            {
                if (value != this._value)
                {
                    this._value = value;
                    this.NotifyPropertyChanged("Value");
                }
            }
        }
    }
}
