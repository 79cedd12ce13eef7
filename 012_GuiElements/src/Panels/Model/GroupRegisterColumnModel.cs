using GuiElements.Common.Models;

namespace GuiElements.Panels.Model
{
    /// <summary>
    /// Колонка регистра групп: заголовок и ширина.
    /// </summary>
    public class GroupRegisterColumnModel : BaseModel
    {
        private string _header;
        private double _width;
        private double _minWidth;

        public string Header
        {
            get => _header;
            set
            {
                if (value == _header) return;
                _header = value;
                NotifyPropertyChanged(nameof(Header));
            }
        }

        public double Width
        {
            get => _width;
            set
            {
                if (value.Equals(_width)) return;
                _width = value;
                NotifyPropertyChanged(nameof(Width));
            }
        }

        public double MinWidth
        {
            get => _minWidth;
            set
            {
                if (value.Equals(_minWidth)) return;
                _minWidth = value;
                NotifyPropertyChanged(nameof(MinWidth));
            }
        }
    }
}
