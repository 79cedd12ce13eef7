using System.Collections.Generic;
using GuiElements.Utils;

namespace GuiElements.Panels.Model
{
    /// <summary>
    /// Ячейка параметра: вещественное число, вводимое или выбираемое из списка значений
    /// </summary>
    public sealed class ParamPropCellNumericCombo : ParamPropCellBase
    {
        private readonly List<double> _items = new List<double>();
        private double? _value;

        public ParamPropCellNumericCombo(bool sorted, bool addExisting, Validator validator, double spin, string regExMask)
            : base()
        {
            Sorted = sorted;
            AddExisting = addExisting;
            Validator = validator;
            Spin = spin;
            RegExMask = regExMask;
        }

        public override object Clone()
        {
            var clone = new ParamPropCellNumericCombo(Sorted, AddExisting, Validator?.Clone() as Validator, Spin, RegExMask);
            clone._items.AddRange(_items);
            clone._value = _value;
            return clone;
        }

        public override ParamPropCellTypeEnum ParamPropCellType
        {
            get { return ParamPropCellTypeEnum.NumericComboIndex; }
        }

        /// <summary> The list keeps its values in ascending order. </summary>
        public bool Sorted { get; }

        /// <summary> A value entered in the field is added to the list. </summary>
        public bool AddExisting { get; }

        public Validator Validator { get; }

        public double Spin { get; }

        public IReadOnlyList<double> Items => _items;

        public void AddItem(double item)
        {
            if (_items.Contains(item))
                return;
            _items.Add(item);
            if (Sorted)
                _items.Sort();
            NotifyPropertyChanged(nameof(Items));
        }

        public double? Value
        {
            get { return _value; }
            set
            {
                if (_value != value)
                {
                    _value = value;
                    if (value.HasValue && AddExisting)
                        AddItem(value.Value);
                    NotifyPropertyChanged(nameof(Value));
                }
            }
        }
    }
}
