using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using GuiElements.Commands;
using GuiElements.Dialogs.CustomDialogs;
using GuiElements.Panels.Model;

namespace GuiElements.Panels.ParameterControls
{
    /// <summary>
    /// View of a tolerance parameter (ParamTolerance): the tolerance control of the tolerance
    /// dialog, filled from the model. A changed tolerance goes back as NEW_VALUE, new angle units
    /// as ANGLE_UNITS_CHANGED and the library button as PROCESS_SELF_EVENT with LibraryButtonId,
    /// each with the parameter's Id. The model asks the view for validity and validator messages.
    /// </summary>
    internal partial class ParamToleranceControl : UserControl
    {
        private ParamTolerance _model;

        public ParamToleranceControl()
        {
            InitializeComponent();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            _model = DataContext as ParamTolerance;
            if (_model == null)
                return;
            // The data base is opened on the first fill, so its path is given before that.
            PART_Tolerance.FullPathToDataBase = _model.PathToDataBase;
            PART_Tolerance.ToleranceParamsChanged += Tolerance_ParamsChanged;
            PART_Tolerance.AngleUnitsChanged += Tolerance_AngleUnitsChanged;
            PART_Tolerance.ToleranceLibraryButtonClicked += Tolerance_LibraryButtonClicked;
            _model.ShowValidatorMessageEvent += PART_Tolerance.ShowValidatorMessage;
            _model.IsValidValueEvent += Model_IsValidValue;
            _model.PropertyChanged += Model_PropertyChanged;
            Dispatcher.BeginInvoke(new System.Action(ShowModelValue), System.Windows.Threading.DispatcherPriority.Loaded);
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (_model == null)
                return;
            PART_Tolerance.ToleranceParamsChanged -= Tolerance_ParamsChanged;
            PART_Tolerance.AngleUnitsChanged -= Tolerance_AngleUnitsChanged;
            PART_Tolerance.ToleranceLibraryButtonClicked -= Tolerance_LibraryButtonClicked;
            _model.ShowValidatorMessageEvent -= PART_Tolerance.ShowValidatorMessage;
            _model.IsValidValueEvent -= Model_IsValidValue;
            _model.PropertyChanged -= Model_PropertyChanged;
            _model = null;
        }

        private void ShowModelValue()
        {
            // The control's parts exist only once its template is applied.
            if (_model != null && PART_Tolerance.IsLoaded)
            {
                _model.DisableEvent();
                PART_Tolerance.CurrentToleranceParams = (ToleranceParams)_model.Value.Clone();
                _model.EnableEvent();
            }
        }

        private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Value")
                ShowModelValue();
            else if (e.PropertyName == "PathToDataBase")
                PART_Tolerance.FullPathToDataBase = _model.PathToDataBase;
        }

        private void Model_IsValidValue()
        {
            _model.IsValidValue = PART_Tolerance.IsValidValue();
        }

        private void Tolerance_ParamsChanged(ToleranceParams value)
        {
            if (_model == null || !_model.IsEnableEvent())
                return;
            _model.DisableEvent();
            _model.Value = value;
            _model.EnableEvent();
            Send(ProcessMessages.NEW_VALUE, 0);
        }

        private void Tolerance_AngleUnitsChanged(AngleUnitsEnum units)
        {
            if (_model == null)
                return;
            _model.AngleUnits = units;
            Send(ProcessMessages.ANGLE_UNITS_CHANGED, (long)units);
        }

        private void Tolerance_LibraryButtonClicked()
        {
            if (_model != null)
                Send(ProcessMessages.PROCESS_SELF_EVENT, _model.LibraryButtonId);
        }

        private void Send(uint message, long lParam)
        {
            if (_model.IsEnableEvent())
                RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new ProcessCommandParams(message, _model.Id, lParam)));
        }
    }
}
