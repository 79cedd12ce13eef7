using GuiElements.Common.Models;

namespace GuiElements.Dialogs.CustomDialogs
{
    /// <summary>
    /// Row model for a header with an editable text box; the dialog forwards Text changes to the host.
    /// </summary>
    public class TextBoxLCItemModel : StateAwareModel, ILCItem
    {
        private string _header = string.Empty;
        private string _text = string.Empty;

        public string Header
        {
            get { return _header; }
            set
            {
                if (_header != value)
                {
                    _header = value;
                    NotifyPropertyChanged("Header");
                }
            }
        }

        public string Text
        {
            get { return _text; }
            set
            {
                if (_text != value)
                {
                    _text = value;
                    NotifyPropertyChanged("Text");
                }
            }
        }

        public int TestIndex { get; set; }

        public virtual LCItemType GetItemType() { return LCItemType.TextBox; }
    }

    /// <summary>
    /// Row model for a header with a read-only text and a button that runs Command.
    /// </summary>
    public class TextBoxButtonLCItemModel : TextBoxLCItemModel
    {
        public override LCItemType GetItemType() { return LCItemType.TextBoxButton; }
    }

    /// <summary>
    /// Row model describing one licence: its name, version, author and file.
    /// </summary>
    public class LicenceItemModel : StateAwareModel, ILCItem
    {
        private string _licence = string.Empty;
        private string _version = string.Empty;
        private string _author = string.Empty;
        private string _filePath = string.Empty;

        public string Licence
        {
            get { return _licence; }
            set { if (_licence != value) { _licence = value; NotifyPropertyChanged("Licence"); } }
        }

        public string Version
        {
            get { return _version; }
            set { if (_version != value) { _version = value; NotifyPropertyChanged("Version"); } }
        }

        public string Author
        {
            get { return _author; }
            set { if (_author != value) { _author = value; NotifyPropertyChanged("Author"); } }
        }

        public string FilePath
        {
            get { return _filePath; }
            set { if (_filePath != value) { _filePath = value; NotifyPropertyChanged("FilePath"); } }
        }

        public int TestIndex { get; set; }

        public virtual LCItemType GetItemType() { return LCItemType.Licence; }
    }
}
