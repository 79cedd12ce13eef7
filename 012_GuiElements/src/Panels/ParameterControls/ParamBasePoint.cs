using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using GuiElements.Commands;
using GuiElements.Panels.Model;
using Anchor = GuiElements.Panels.Model.ParamBasePointModel.BasePointAnchorEnum;

namespace GuiElements.Panels.ParameterControls
{
    /// <summary>
    /// View of a base-point parameter (ParamBasePointModel): nine radio buttons for the corners,
    /// the sides and the centre (the centre only with NinthApex). A chosen anchor is written to
    /// the model and sent as NEW_VALUE with the parameter's Id.
    /// </summary>
    internal class ParamBasePoint : UniformGrid
    {
        private static readonly Anchor[] _anchors =
        {
            Anchor.Left | Anchor.Top, Anchor.Top, Anchor.Right | Anchor.Top,
            Anchor.Left, Anchor.Centre, Anchor.Right,
            Anchor.Left | Anchor.Bottom, Anchor.Bottom, Anchor.Right | Anchor.Bottom
        };

        private readonly RadioButton[] _buttons = new RadioButton[_anchors.Length];
        private ParamBasePointModel _model;

        public ParamBasePoint()
        {
            Columns = 3;
            for (int i = 0; i < _anchors.Length; i++)
            {
                _buttons[i] = new RadioButton { Margin = new Thickness(2), Tag = _anchors[i] };
                _buttons[i].Click += Button_Click;
                Children.Add(_buttons[i]);
            }
            DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (_model != null)
                _model.PropertyChanged -= Model_PropertyChanged;
            _model = DataContext as ParamBasePointModel;
            if (_model != null)
                _model.PropertyChanged += Model_PropertyChanged;
            ShowModel();
        }

        private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ShowModel();
        }

        private void ShowModel()
        {
            for (int i = 0; i < _anchors.Length; i++)
            {
                _buttons[i].IsChecked = _model != null && _model.BasePointAnchor == _anchors[i];
            }
            // The centre is the ninth point, offered only when the model asks for it.
            _buttons[4].Visibility = _model != null && _model.NinthApex ? Visibility.Visible : Visibility.Hidden;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var anchor = (Anchor)((FrameworkElement)sender).Tag;
            if (_model == null || _model.BasePointAnchor == anchor)
                return;
            _model.BasePointAnchor = anchor;
            if (_model.IsEnableEvent())
                RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new ProcessCommandParams(ProcessMessages.NEW_VALUE, _model.Id, 0)));
        }
    }
}
