using System.ComponentModel;

namespace Welletec.AU.Announce
{
    /// <summary>
    /// One announcement: the image file name (in the Announce cache folder), its title, text and
    /// link. IsChecked marks the item shown; the rotation sets it, so it notifies.
    /// </summary>
    public class Content : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private string filename;
        public string FileName
        {
            get => filename;
            set
            {
                filename = value;
                OnPropertyChanged("FileName");
            }
        }
        private string title;
        public string Title
        {
            get => title;
            set
            {
                title = value;
                OnPropertyChanged("Title");
            }
        }
        private string body;
        public string Body
        {
            get => body;
            set
            {
                body = value;
                OnPropertyChanged("Body");
            }
        }
        private string link;
        public string Link
        {
            get => link;
            set
            {
                link = value;
                OnPropertyChanged("Link");
            }
        }
        private bool ischecked;
        public bool IsChecked
        {
            get => ischecked;
            set
            {
                ischecked = value;
                OnPropertyChanged("IsChecked");
            }
        }
    }
}
