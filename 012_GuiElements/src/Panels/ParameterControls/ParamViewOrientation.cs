using System.ComponentModel;
using System.Windows;
using GuiElements.Commands;
using GuiElements.Common.Types;
using GuiElements.Panels.Model;
using GuiElements.UIControls;

namespace GuiElements.Panels.ParameterControls
{
    /// <summary>
    /// View of a view-orientation parameter (ParamViewOrientationModel): the nine direction
    /// buttons, each sending NEW_VALUE with the parameter's Id and its orientation in lParam. The
    /// chosen orientation is written to the model first; the unfold button follows IsUnfoldVisible.
    /// </summary>
    internal class ParamViewOrientation : ViewOrientation
    {
        private ParamViewOrientationModel _model;

        public ParamViewOrientation()
        {
            DataContextChanged += OnDataContextChanged;
            AddHandler(Property.CommandExecutedEvent, new RoutedEventHandler(OnCommandExecuted));
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (_model != null)
                _model.PropertyChanged -= Model_PropertyChanged;
            _model = DataContext as ParamViewOrientationModel;
            if (_model == null)
                return;
            _model.PropertyChanged += Model_PropertyChanged;
            SetCmdTop(Command(ViewOrientationEnum.Top));
            SetCmdLeft(Command(ViewOrientationEnum.Left));
            SetCmdFront(Command(ViewOrientationEnum.Front));
            SetCmdRight(Command(ViewOrientationEnum.Right));
            SetCmdRear(Command(ViewOrientationEnum.Rear));
            SetCmdBottom(Command(ViewOrientationEnum.Bottom));
            SetCmdIsometry(Command(ViewOrientationEnum.Isometry));
            SetCmdDimetry(Command(ViewOrientationEnum.Dimetry));
            SetCmdUnfold(Command(ViewOrientationEnum.Unfold));
            UpdateUnfold();
        }

        private CommandParams Command(ViewOrientationEnum orientation)
        {
            return new ProcessCommandParams(ProcessMessages.NEW_VALUE, _model.Id, (long)orientation);
        }

        private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsUnfoldVisible")
                UpdateUnfold();
            else if (e.PropertyName == "Id")
                OnDataContextChanged(this, default(DependencyPropertyChangedEventArgs));
        }

        private void UpdateUnfold()
        {
            Children[Children.Count - 1].Visibility = _model.IsUnfoldVisible ? Visibility.Visible : Visibility.Collapsed;
        }

        private void OnCommandExecuted(object sender, RoutedEventArgs e)
        {
            var command = Property.GetCommand((DependencyObject)e.OriginalSource) as ProcessCommandParams;
            if (_model == null || command == null || command.WParam != _model.Id)
                return;
            if (!_model.IsEnableEvent())
            {
                e.Handled = true;
                return;
            }
            _model.ViewOrientation = (ViewOrientationEnum)command.LParam;
        }
    }
}
