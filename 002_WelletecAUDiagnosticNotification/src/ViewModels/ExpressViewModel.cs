/*
 * Holds the message, link and header shown by the error solution popup; each setter raises
 * PropertyChanged with its property's name.
 */
namespace Welletec.AU.DiagnosticNotificationPlugin.ViewModels
{
    public class ExpressViewModel : BaseViewModel
    {
        private string errorMessage;
        public string ErrorMessage
        {
            get => errorMessage;
            set
            {
                errorMessage = value;
                OnPropertyChanged("ErrorMessage");
            }
        }
        private string errorUrl;
        public string ErrorUrl
        {
            get => errorUrl;
            set
            {
                errorUrl = value;
                OnPropertyChanged("ErrorUrl");
            }
        }

        private string errorHeader;
        public string ErrorHeader
        {
            get => errorHeader;
            set
            {
                errorHeader = value;
                OnPropertyChanged("ErrorHeader");
            }
        }
        /// <summary>
        /// Assigns through the setters, so each value raises a notification; null arguments are
        /// stored as given.
        /// </summary>
        public ExpressViewModel(string Message, string Url, string Header)
        {
            ErrorMessage = Message;
            ErrorUrl = Url;
            ErrorHeader = Header;
        }
    }
}
