/*
 * Groups three nested numeric field models, one per coordinate x, y and z, under a single
 * parameter control, and forwards settings such as the parameter pointer, input order, context,
 * visibility, state, validators and panel init down to them. Coordinates are addressed by index 0
 * to 2, and the per-index methods ignore larger indices. Add replaces a default coordinate model
 * and subscribes to its PropertyChanged, so predefined-input selection flows back up to this
 * control. A state set on one coordinate reaches the base control only once all three coordinates
 * agree.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace GuiElements.Panels.Model
{
    public class ParameterPoint3DModel : ParameterControlModel
    {
        public enum CoordId : int { x, y, z };

        /// <summary>
        /// Always holds exactly three entries: the constructor creates them and Add only replaces
        /// one by index, so indices 0 to 2 are valid at any time.
        /// </summary>
        private readonly List<ParamNumericFieldModel> _nestedModels;

        /// <summary>
        /// ToArray builds a new array on each read, so replacing elements of the result does not
        /// change the nested list.
        /// </summary>
        public ParamNumericFieldModel[] NestedModelsArray => _nestedModels.ToArray();

        /// <summary>
        /// Three lines in x, y, z order, each made of a coordinate's field name followed by its own
        /// parameter text.
        /// </summary>
        public string ParamText
        {
            get
            {
                string coord1 = ParamTextById(CoordId.x);
                string coord2 = ParamTextById(CoordId.y);
                string coord3 = ParamTextById(CoordId.z);
                return $"{coord1}\n{coord2}\n{coord3}";
            }
        }

        public override nint PrParameter
        {
            get => base.PrParameter;

            set
            {
                base.PrParameter = value;
                _nestedModels[0].PrParameter = value;
                _nestedModels[1].PrParameter = value;
                _nestedModels[2].PrParameter = value;
            }
        }

        public override double PredefinedInputOrder
        {
            get => base.PredefinedInputOrder;

            // The coordinates take fractional steps after the point's own order, e.g. 5 gives x 5,
            // y 5.1 and z 5.2, so they sort in x, y, z order.
            set
            {
                base.PredefinedInputOrder = value;
                _nestedModels[0].PredefinedInputOrder = value;
                _nestedModels[1].PredefinedInputOrder = value + 0.1;
                _nestedModels[2].PredefinedInputOrder = value + 0.2;
            }
        }

        /// <summary>
        /// Starts at -1; because the setter forwards only on change, assigning -1 before any other
        /// value leaves the nested models untouched.
        /// </summary>
        private int _contextId = -1;
        public override int ContextId
        {
            get => _contextId;

            set
            {
                if(_contextId != value)
                {
                    _contextId = value;
                    foreach(var m in _nestedModels)
                    {
                        m.ContextId = _contextId;
                    }
                }
            }
        }

        public ParameterPoint3DModel() : base()
        {
            // Default spin models keep every index usable before any Add call.
            _nestedModels = new List<ParamNumericFieldModel>()
            {
                new ParameterSpinModel(),
                new ParameterSpinModel(),
                new ParameterSpinModel()
            };
            HeaderVerticalAlignment = VerticalAlignment.Top;
        }

        /// <summary>
        /// Out-of-range indices and null models are ignored; the new model takes this control's Id,
        /// field number and tolerance command before it replaces the old entry.
        /// </summary>
        public void Add(uint index, ParamNumericFieldModel coordinateModel)
        {
            if (coordinateModel != null && index < 3)
            {
                coordinateModel.Id = Id;
                coordinateModel.NeedFixButton = coordinateModel.NeedFixButton;
                coordinateModel.FieldNumber = index;
                coordinateModel.ToleranceClickCommand = ToleranceClickCommand;
                coordinateModel.PropertyChanged += NestedModels_PropertyChanged;
                _nestedModels[(int)index] = coordinateModel;
            }
        }

        /// <summary>
        /// Overrides the Id that Add copied from the parent, and re-copies the tolerance command.
        /// </summary>
        public void SetCoordinateID(uint index, uint id)
        {
            if (index < 3)
            {
                _nestedModels[(int)index].Id = id;
                _nestedModels[(int)index].ToleranceClickCommand = ToleranceClickCommand;
            }
        }

        /// <summary>
        /// Each handle goes to the coordinate at the matching position: first to x, second to y,
        /// third to z.
        /// </summary>
        public void SetPointValue(nint coord1, nint coord2, nint coord3)
        {
            _nestedModels[0].SetValue(coord1);
            _nestedModels[1].SetValue(coord2);
            _nestedModels[2].SetValue(coord3);
        }

        public void GetPointValue(nint coord1, nint coord2, nint coord3)
        {
            _nestedModels[0].GetValue(coord1);
            _nestedModels[1].GetValue(coord2);
            _nestedModels[2].GetValue(coord3);
        }

        public override void SetVisibility(bool visibility)
        {
            base.SetVisibility(visibility);
            _nestedModels[0].Visibility = visibility ? Visibility.Visible : Visibility.Collapsed;
            _nestedModels[1].Visibility = visibility ? Visibility.Visible : Visibility.Collapsed;
            _nestedModels[2].Visibility = visibility ? Visibility.Visible : Visibility.Collapsed;
        }

        public override void SetState(ProcessControlState state)
        {
            base.SetState(state);
            _nestedModels[0].SetState(state);
            _nestedModels[1].SetState(state);
            _nestedModels[2].SetState(state);
        }

        /// <summary>
        /// After one coordinate changes, the base state follows only when all three match; e.g. x
        /// and y in A with z set to B leave the base as it was, and setting z back to A makes the
        /// base A.
        /// </summary>
        public void SetCoordinateState(uint index, ProcessControlState state)
        {
            if (index < 3)
            {
                _nestedModels[(int)index].SetState(state);
                if (_nestedModels[0].State == _nestedModels[1].State && _nestedModels[0].State == _nestedModels[2].State)
                {
                    base.SetState(_nestedModels[0].State);
                }
            }
        }

        public void SetCoordinateTolerance(uint index, bool visibility)
        {
            if (index < 3)
            {
                _nestedModels[(int)index].ToleranceIndicator = visibility;
            }
        }

        /// <summary>
        /// Only the y coordinate takes angle units, and only when it is an angle model; the base
        /// control and the other coordinates are not updated.
        /// </summary>
        public override void SetAngleUnits(AngleUnitsEnum angleUnits)
        {
            if (_nestedModels[1] is ParameterAngleModel)
            {
                _nestedModels[1].SetAngleUnits(angleUnits);
            }
        }

        /// <summary>
        /// x keeps the passed instance while y and z get clones, so the three fields do not share
        /// one validator object.
        /// </summary>
        public void SetValidator(Utils.Validator validator)
        {
            _nestedModels[0].Validator = validator;
            _nestedModels[1].Validator = (Utils.Validator)validator.Clone();
            _nestedModels[2].Validator = (Utils.Validator)validator.Clone();
        }

        public void SetCoordinateValidator(uint index, Utils.Validator validator)
        {
            if (index < 3)
            {
                _nestedModels[(int)index].Validator = validator;
            }
        }

        public void SetFixButton(bool needFixButton)
        {
            _nestedModels[0].NeedFixButton = needFixButton;
            _nestedModels[1].NeedFixButton = needFixButton;
            _nestedModels[2].NeedFixButton = needFixButton;
        }

        public override void AddToPredefinedInput()
        {
            // Enqueues the three coordinate models rather than this control, and nothing happens
            // when the order is uint.MaxValue or no handler is attached.
            if (PredefinedInputOrder < uint.MaxValue)
            {
                AddToPredefinedInputSequence?.Invoke(_nestedModels[0]);
                AddToPredefinedInputSequence?.Invoke(_nestedModels[1]);
                AddToPredefinedInputSequence?.Invoke(_nestedModels[2]);
            }
        }

        public string ParamTextById(CoordId id)
        {
            switch (id)
            {
                case CoordId.x:
                    return $"{_nestedModels[0].FieldName}{_nestedModels[0].ParamText}";
                case CoordId.y:
                    return $"{_nestedModels[1].FieldName}{_nestedModels[1].ParamText}";
                case CoordId.z:
                    return $"{_nestedModels[2].FieldName}{_nestedModels[2].ParamText}";
            }
            // Reached only for a value outside the three enum members.
            return string.Empty;
        }

        public override void Init(ApplicationModels.GroupsPanelModel panel)
        {
            base.Init(panel);
            _nestedModels[0].Init(panel);
            _nestedModels[1].Init(panel);
            _nestedModels[2].Init(panel);
        }

        public void SetSpinMessageType(SpinMessageType messageType)
        {
            _nestedModels[0].SpinMessageType = messageType;
            _nestedModels[1].SpinMessageType = messageType;
            _nestedModels[2].SpinMessageType = messageType;
        }

        /// <summary>
        /// Only models passed through Add are subscribed, so the default spin models never trigger
        /// this handler.
        /// </summary>
        private void NestedModels_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsSelectedPredefinedInputItem")
            {
                // The point counts as selected while any one of its coordinates is selected.
                IsSelectedPredefinedInputItem = _nestedModels[0].IsSelectedPredefinedInputItem || _nestedModels[1].IsSelectedPredefinedInputItem || _nestedModels[2].IsSelectedPredefinedInputItem;
            }
        }
    }
}
