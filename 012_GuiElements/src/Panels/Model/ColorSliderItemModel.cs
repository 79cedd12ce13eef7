/*
 * A single color stop of a color slider, holding its position, color, selection state and a link
 * to the slider that owns it. Each setter except Parent raises PropertyChanged only when the value
 * actually changes.
 */
using System.Windows.Media;
using GuiElements.Commands;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiUtils;

namespace GuiElements.Panels.Model
{
    public class ColorSliderItemModel : BaseModel
    {
        /// <summary>
        /// A public int field, compared against uint ids by the owning slider's GetItem,
        /// DeleteColor and SelectItem.
        /// </summary>
        public int Id;
        private bool _isSelected;
        private bool _isDocBackgroundColor;
        private Color _color;
        private double _value;
        private ParamColorSliderModel _parent;

        public ColorSliderItemModel() {
            _isSelected = false;
            _isDocBackgroundColor = false;
            // New stops start unselected and black.
            _color = Colors.Black;
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected != value) {
                    _isSelected = value;
                    NotifyPropertyChanged("IsSelected");
                }
            }
        }

        public bool IsDocBackgroundColor
        {
            get { return _isDocBackgroundColor; }
            set
            {
                if (_isDocBackgroundColor != value)
                {
                    _isDocBackgroundColor = value;
                    NotifyPropertyChanged("IsDocBackgroundColor");
                }
            }
        }

        public Color Color
        {
            get { return _color; }
            set
            {
                if(_color != value)
                {
                    _color = value;
                    NotifyPropertyChanged("Color");
                }
            }
        }

        public double Value
        {
            get { return _value; }
            set
            {
                // Compared through FormatValue.IsDifferent rather than !=, so whether a tiny
                // change notifies depends on that helper.
                if (FormatValue.IsDifferent(value, _value))
                {
                    _value = value;
                    NotifyPropertyChanged("Value");
                }
            }
        }

        public ParamColorSliderModel Parent
        {
            // Parent is a plain reference and raises no notification when set.
            get { return _parent; }
            set { _parent = value; }
        }
    }
}
