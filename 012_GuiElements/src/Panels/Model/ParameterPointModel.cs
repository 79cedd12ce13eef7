/*
 * Models a two-coordinate point parameter as a pair of nested numeric field models, index 0 and
 * index 1. Id, ContextId, input order, visibility, state, initialization and raw values are passed
 * on to both coordinates, and the point's own flags (NaN, valid, changed) are built from theirs.
 * Add replaces a default spin model with a supplied one and subscribes to its change events.
 * Fix-button and selection state then flow back up to the point through
 * NestedModels_PropertyChanged. The send-permission flags combine these results with
 * SpinMessageType.
 */
using System;
using GuiElements.Utils;
using GuiUtils;
namespace GuiElements.Panels.Model
{
    public class ParameterPointModel : ParameterControlModel
    {
        /// <summary>
        /// Copies a new, different Id into both coordinates so they carry the same id as the point;
        /// setting the current value again does nothing.
        /// </summary>
        public override uint Id
        {
            get => base.Id;
            set
            {
                if (value != base.Id)
                {
                    base.Id = value;
                    Coordinate0.Id = value;
                    Coordinate1.Id = value;
                }
            }
        }

        /// <summary>
        /// Holds exactly two entries from construction on; Add only overwrites a slot and never
        /// grows the list.
        /// </summary>
        private readonly System.Collections.Generic.List<ParamNumericFieldModel> _nestedModels;
        private bool _fixButtonEnable;
        private bool? _fixButtonState;
        private bool _needFixButton;

        public ParameterPointModel()
        {
            // Two placeholder spin models keep Coordinate0 and Coordinate1 non-null before Add is
            // called; these defaults are not subscribed to NestedModels_PropertyChanged.
            _nestedModels = new System.Collections.Generic.List<ParamNumericFieldModel> {new ParameterSpinModel(), new ParameterSpinModel()};

            HeaderVerticalAlignment = System.Windows.VerticalAlignment.Top;
        }

        /// <summary>
        /// A null model is ignored. Id and PrParameter are copied at call time; the Id setter later
        /// forwards id changes, but nothing in this class forwards later PrParameter changes.
        /// </summary>
        public void Add(Point2DCoordinateEnum coordinate, ParamNumericFieldModel coordinateModel)
        {
            if (coordinateModel == null) return;

            coordinateModel.Id = Id;
            coordinateModel.FieldNumber = (uint) coordinate;
            coordinateModel.IsPartOfParamPoint = true;
            coordinateModel.PropertyChanged += NestedModels_PropertyChanged;
            coordinateModel.PrParameter = PrParameter;
            // The enum value cast to int picks the slot, so a coordinate whose value is 1 replaces
            // Coordinate1; a value outside 0 and 1 throws from the list indexer.
            _nestedModels[(int) coordinate] = coordinateModel;
        }

        /// <summary>
        /// Returns a new array on each call, so changing the array does not change the stored pair.
        /// </summary>
        public ParamNumericFieldModel[] NestedModelsArray => _nestedModels.ToArray();

        public ParamNumericFieldModel GetCoordinate(Point2DCoordinateEnum coordinate)
        {
            return _nestedModels[(int) coordinate];
        }

        public ParamNumericFieldModel Coordinate0 => _nestedModels[0];

        public ParamNumericFieldModel Coordinate1 => _nestedModels[1];

        public virtual int ValuesListSize => 0;

        /// <summary>
        /// Empty when either coordinate is NaN; otherwise two lines, each holding a coordinate's
        /// field name followed by its own ParamText.
        /// </summary>
        public string ParamText
        {
            get
            {
                if (IsNanValue) return string.Empty;

                var coordinate0Text = $"{Coordinate0.FieldName}{Coordinate0.ParamText}"; //x = #.##
                var coordinate1Text = $"{Coordinate1.FieldName}{Coordinate1.ParamText}"; //y = #.##

                return $"{coordinate0Text}\n{coordinate1Text}";
            }
        }

        /// <summary>
        /// Starts as NewValue and gates IsValueChanged and the IsAllowed... flags below.
        /// </summary>
        private SpinMessageType _spinMessageType = SpinMessageType.NewValue;

        public SpinMessageType SpinMessageType
        {
            get => _spinMessageType;
            set => _spinMessageType = value;
        }

        public bool NeedFixButton
        {
            get => _needFixButton;
            set
            {
                if(value == _needFixButton)
                    return;

                _needFixButton = value;

                NotifyPropertyChanged(nameof(NeedFixButton));
            }
        }

        public bool? FixButtonState
        {
            get => _fixButtonState;
            set
            {
                if (value == _fixButtonState) return;

                _fixButtonState = value;

                NotifyPropertyChanged(nameof(FixButtonState));
            }
        }

        public bool FixButtonEnable
        {
            get => _fixButtonEnable;
            set
            {
                if (value == _fixButtonEnable)
                    return;
                _fixButtonEnable = value;

                NotifyPropertyChanged(nameof(FixButtonEnable));
            }
        }

        private int _contextId = -1;

        /// <summary>
        /// Starts at -1; each different value is copied into both coordinates, and repeating the
        /// current value does nothing.
        /// </summary>
        public override int ContextId
        {
            get => _contextId;
            set
            {
                if (!value.Equals(_contextId))
                {
                    _contextId = value;
                    foreach (var coordinate in _nestedModels)
                    {
                        coordinate.ContextId = _contextId;
                    }
                }
            }
        }

        public bool IsNanValue => Coordinate0.IsNanValue || Coordinate1.IsNanValue;

        public bool IsValidValue => Coordinate0.IsValidValue && Coordinate1.IsValidValue;

        public bool IsValueChanged
        {
            get
            {
                // SpinNewValue counts as a change even when neither coordinate changed.
                return Coordinate0.IsValueChanged || Coordinate1.IsValueChanged || _spinMessageType == SpinMessageType.SpinNewValue;
            }
        }

        public bool IsExpressionChanged => Coordinate0.IsExpressionChanged || Coordinate1.IsExpressionChanged;

        public bool IsAllowedSendNewValueOnEnter => !IsNanValue && IsValidValue;

        public bool IsAllowedSendNewValueOnLostFocus => !IsNanValue && IsValidValue && (IsValueChanged || IsExpressionChanged);

        /// <summary>
        /// Same as the lost-focus rule, but only while the spin message type is NewValue.
        /// </summary>
        public bool IsAllowedSendNewValueOnCoordinateLostFocus => IsAllowedSendNewValueOnLostFocus && _spinMessageType == SpinMessageType.NewValue;

        /// <summary>
        /// Spin sending is off entirely when the type is No.
        /// </summary>
        public bool IsAllowedSendNewValueOnSpin => _spinMessageType != SpinMessageType.No && !IsNanValue && IsValidValue;

        /// <summary>
        /// Coordinate1 gets value + 0.1 so it orders just after Coordinate0; for example, 3 gives 3
        /// and 3.1.
        /// </summary>
        public override double PredefinedInputOrder
        {
            get => base.PredefinedInputOrder;
            set
            {
                base.PredefinedInputOrder = value;
                Coordinate0.PredefinedInputOrder = value;
                Coordinate1.PredefinedInputOrder = value + 0.1;
            }
        }


        public override bool IsVisible
        {
            get => base.IsVisible;
            set
            {
                Coordinate0.IsVisible = value;
                Coordinate1.IsVisible = value;
                base.IsVisible = value;
            }
        }

        /// <summary>
        /// Queues the two coordinates, 0 then 1, rather than the point itself; a null delegate
        /// queues nothing.
        /// </summary>
        public override void AddToPredefinedInput()
        {
            if (PredefinedInputOrder < uint.MaxValue)  //Not empty PredefinedInputOrder field
            {
                AddToPredefinedInputSequence?.Invoke(Coordinate0);
                AddToPredefinedInputSequence?.Invoke(Coordinate1);
            }
        }

        public override void SetState(ProcessControlState state)
        {
            base.SetState(state);

            Coordinate0.SetState(state);
            Coordinate1.SetState(state);
        }

        public override void SetVisibility(bool visibility)
        {
            base.SetVisibility(visibility);

            // False maps to Collapsed, so hidden coordinates also give up their layout space.
            Coordinate0.Visibility = visibility ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            Coordinate1.Visibility = visibility ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Only coordinates that are ParameterAngleModel receive the units; other coordinates keep
        /// theirs.
        /// </summary>
        public override void SetAngleUnits(AngleUnitsEnum angleUnits)
        {
            if (Coordinate0 is ParameterAngleModel)
            {
                Coordinate0.SetAngleUnits(angleUnits);
            }

            if (Coordinate1 is ParameterAngleModel)
            {
                Coordinate1.SetAngleUnits(angleUnits);
            }
        }

        public void SetValidator(Validator validator)
        {
            Coordinate0.Validator = validator;
            // Coordinate1 receives the result of Clone rather than the same reference; a null
            // validator throws here.
            Coordinate1.Validator = (Validator)validator.Clone();
        }

        public void SetCoordinateTolerance(Point2DCoordinateEnum coordinate, bool visibility)
        {
            GetCoordinate(coordinate).ToleranceIndicator = visibility;
        }

        public override void Init(GuiElements.ApplicationModels.GroupsPanelModel panel)
        {
            base.Init(panel);

            Coordinate0.Init(panel);
            Coordinate1.Init(panel);
        }

        public void InitParamExpression(Point2DCoordinateEnum coordinate)
        {
            GetCoordinate(coordinate).InitParamExpression();
        }

        /// <summary>
        /// coord1 is read into Coordinate0 and coord2 into Coordinate1; the pointers are passed on
        /// unchanged.
        /// </summary>
        public void SetPointValue(IntPtr coord1, IntPtr coord2)
        {
            Coordinate0.SetValue(coord1);
            Coordinate1.SetValue(coord2);
        }

        public void GetPointValue(IntPtr coord1, IntPtr coord2)
        {
            Coordinate0.GetValue(coord1);
            Coordinate1.GetValue(coord2);
        }

        /// <summary>
        /// FixButtonEnable becomes true only when both coordinates enable it. FixButtonState copies
        /// the value of whichever coordinate raised the event. The selection becomes true when
        /// either coordinate is selected. The cases match on the point's own property names, which
        /// are the same names the nested models raise.
        /// </summary>
        private void NestedModels_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(FixButtonEnable):
                    FixButtonEnable = Coordinate0.FixButtonEnable && Coordinate1.FixButtonEnable;
                    break;
                case nameof(FixButtonState):
                    FixButtonState = ((ParamNumericFieldModel)sender).FixButtonState;
                    break;
                case nameof(IsSelectedPredefinedInputItem):
                    IsSelectedPredefinedInputItem = Coordinate0.IsSelectedPredefinedInputItem || Coordinate1.IsSelectedPredefinedInputItem;
                    break;
            }
        }
    }
}
