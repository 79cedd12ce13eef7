using GuiElements.Common.Models;

namespace GuiElements.Panels.Model
{
    /// <summary>
    /// One found text: its display text, the document frame it is in and the host's parameter id;
    /// a double click opens the frame and reports the item.
    /// </summary>
    public class TextReplaceListItemModel : BaseModel
    {
        private string _text;

        public string Text
        {
            get { return _text; }
            set
            {
                if (_text != value)
                {
                    _text = value;
                    NotifyPropertyChanged(nameof(Text));
                }
            }
        }

        public int FrameId { get; set; }

        public uint ParamId { get; set; }

        public int Index { get; set; }

        public override string ToString()
        {
            return _text ?? string.Empty;
        }
    }
}
