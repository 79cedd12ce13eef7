/*
 * Models a color slider whose stops are ColorSliderItemModel items placed along a numeric range.
 * GetColorAtPosition finds the stops on each side of a position and blends their colors linearly.
 * The other methods find, delete or select stops by Id, where at most one stop is selected through
 * SelectItem.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;
using GuiElements.Commands;

namespace GuiElements.Panels.Model
{
    public class ParamColorSliderModel : ParameterControlModel
    {
        private ObservableCollection<ColorSliderItemModel> _items;
        private double _value;
        private double _min;
        /// <summary>
        /// The range defaults to 0 to 100 when the parameterless constructor is used.
        /// </summary>
        private double _max = 100;
        private Color _defaultColor;
        
        public ParamColorSliderModel() {
            _items = new ObservableCollection<ColorSliderItemModel>();
            _defaultColor = Colors.Transparent;
        }

        /// <summary>
        /// Runs the parameterless constructor first, so the item collection and default color exist
        /// before Min and Max are set.
        /// </summary>
        public ParamColorSliderModel(double min, double max) : this() {
            Min = min;
            Max = max;
        }

        public double Value {
            get { return _value; }
            set {
                if (value != this._value) {
                    this._value = value;
                    NotifyPropertyChanged("Value");
                }
            }
        }

        public double Min
        {
            get { return _min; }
            set
            {
                if (value != this._min)
                {
                    this._min = value;
                    NotifyPropertyChanged("Min");
                }
            }
        }

        public double Max
        {
            get { return _max; }
            set
            {
                if (value != this._max)
                {
                    this._max = value;
                    NotifyPropertyChanged("Max");
                }
            }
        }

        public Color DefaultColor
        {
            get { return _defaultColor; }

            set
            {
                if (value != this._defaultColor)
                {
                    this._defaultColor = value;
                    NotifyPropertyChanged("DefaultColor");
                }
            }
        }
        
        /// <summary>
        /// Resets the value to 0 and removes all stops; Min, Max and DefaultColor are kept.
        /// </summary>
        public override void ClearValue() {
            Value = 0;
            Items.Clear();
        }
        
        public ColorSliderItemModel GetItem(uint id) {
            foreach (ColorSliderItemModel item in _items)
            {
                if (item.Id == id)
                {
                    return item;
                }
            }
            return null;
        }
        
        /// <summary>
        /// Returns right after Remove, because a foreach over an ObservableCollection that changed
        /// would throw on the next step. Only the first stop with a matching Id is removed.
        /// </summary>
        public void DeleteColor(uint id)
        {
            foreach (ColorSliderItemModel item in _items)
            {
                if (item.Id == id)
                {
                    _items.Remove(item);
                    return;
                }
            }
        }
        
        public ColorSliderItemModel SelectedItem()
        {
            foreach (ColorSliderItemModel item in _items)
            {
                if (item.IsSelected)
                {
                    return item;
                }
            }
            return null;
        }
        
        /// <summary>
        /// Selects the stop with the given Id and deselects every other stop; an unknown Id leaves
        /// no stop selected.
        /// </summary>
        public void SelectItem(uint id)
        {
            foreach (ColorSliderItemModel item in _items)
            {
                if (item.Id == id)
                {
                    item.IsSelected = true;
                }
                else
                {
                    item.IsSelected = false;
                }
            }
        }

        /// <summary>
        /// Blends between the nearest stop below pos and the nearest stop at or above pos.
        /// Positions outside the stops take the color of the end stop, and a position exactly on a
        /// stop returns that stop's color. With no stops, Items.Min throws.
        /// </summary>
        public Color GetColorAtPosition(double pos)
        {
            // Both bounds start at the outer stops. If several stops share the same extreme value,
            // First picks the earliest one.
            ColorSliderItemModel lower = Items.Where(w => w.Value == Items.Min(m => m.Value)).First();
            ColorSliderItemModel upper = Items.Where(w => w.Value == Items.Max(m => m.Value)).First();
            
            foreach (ColorSliderItemModel item in _items)
            {
                if (item.Value < pos)
                {
                    if (item.Value > lower.Value)
                    {
                        lower = item;    
                    }
                }
                if (item.Value >= pos)
                {
                    if (item.Value <= upper.Value)
                    {
                        upper = item;    
                    }
                }
            }

            Color color = new Color();
            double left = lower.Value;
            double right = upper.Value;

            // Happens when pos lies beyond either end or both bounds are the same stop, and it
            // avoids dividing by zero.
            if (right == left)
            {
                return lower.Color;
            }

            // Each channel is weighted by distance. For example, with black at 0 and white at 100
            // and pos 25, R = (255·25 + 0·75) / 100 = 63.75, which Convert.ToByte rounds to 64.
            color.A = Convert.ToByte((upper.Color.A * (pos - left) + lower.Color.A * (right - pos)) / (right - left));
            color.R = Convert.ToByte((upper.Color.R * (pos - left) + lower.Color.R * (right - pos)) / (right - left));
            color.G = Convert.ToByte((upper.Color.G * (pos - left) + lower.Color.G * (right - pos)) / (right - left));
            color.B = Convert.ToByte((upper.Color.B * (pos - left) + lower.Color.B * (right - pos)) / (right - left));

            return color;
        }

        public ObservableCollection<ColorSliderItemModel> Items {
            get { return _items; }
        }
    }

    /// <summary>
    /// A bare pair of a color and an int Id; nothing in this class uses it.
    /// </summary>
    public class ColorItem {
        public Color Color;
        public int Id;
    }
}
