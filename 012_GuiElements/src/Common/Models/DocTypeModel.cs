/*
 * Describes a document type for the UI: its id, base id, header, and an icon glyph with its font.
 * The constructor seeds the glyph and font from application resources, so it needs
 * Application.Current to be set with those keys loaded.
 */
namespace GuiElements.Common.Models
{
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Media;
    public class DocTypeModel : INotifyPropertyChanged
    {
        private string _id;

        private string _header;

        private string _icon;

        private FontFamily _iconFont;

        public event PropertyChangedEventHandler PropertyChanged;

        public DocTypeModel()
        {
            // The direct casts throw InvalidCastException if a resource holds a different type. A
            // missing key leaves the field null.
            this._iconFont = (FontFamily)Application.Current.Resources["GlyphDefaultFont"];
            this._icon = (string)Application.Current.Resources["DefaultIcon"];
        }

        /// <summary>
        /// Assigning these properties raises no PropertyChanged, so a bound view sees a new value
        /// only when it reads the property again.
        /// </summary>
        public string Id
        {
            get => this._id;
            set => this._id = value;
        }

        public string BaseId { get; set; }

        public string Header
        {
            get => this._header;
            set => this._header = value;
        }

        public string Icon
        {
            get => this._icon;
            set => this._icon = value;
        }

        public string TemplateIcon { get; set; }

        public FontFamily IconFont
        {
            get => this._iconFont;
            set => this._iconFont = value;
        }

        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
