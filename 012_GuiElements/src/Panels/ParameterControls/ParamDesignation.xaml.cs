using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GuiElements.Panels.Model;

namespace GuiElements.Panels.ParameterControls
{
    /// <summary>
    /// View of a designation (ParamDesignationModel, PropertyDesignationModel): the whole text,
    /// and a popup with one field per part. Clicking the text or the edit button opens the popup
    /// (the model's TextClicked and BtnClicked do the same, SetCaretPos places the caret in a
    /// part); closing it after an edit sends the model's NewValueCommand.
    /// </summary>
    internal partial class ParamDesignation : UserControl
    {
        private IDesignationControlModel _model;
        private bool _changed;

        public ParamDesignation()
        {
            InitializeComponent();
            AddHandler(TextBox.TextChangedEvent, new TextChangedEventHandler(Part_TextChanged));
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            _model = DataContext as IDesignationControlModel;
            if (_model == null)
                return;
            _model.BtnClicked = () => OpenPopup(DesignationField.BaseText, -1);
            _model.TextClicked = position => OpenPopup(DesignationField.BaseText, position);
            _model.SetCaretPos = SetCaretPos;
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (_model == null)
                return;
            _model.BtnClicked = null;
            _model.TextClicked = null;
            _model.SetCaretPos = null;
            _model = null;
        }

        private void Overall_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (IsEnabled && _model != null)
                _model.TextClicked?.Invoke(PART_Overall.CaretIndex);
        }

        private void EditButton_Click(object sender, RoutedEventArgs e)
        {
            _model?.BtnClicked?.Invoke();
        }

        private void OpenPopup(DesignationField field, int position)
        {
            _changed = false;
            PART_Popup.IsOpen = true;
            SetCaretPos(field, position);
        }

        private void SetCaretPos(DesignationField field, int position)
        {
            TextBox box = FieldBox(field);
            if (box == null)
                return;
            box.Focus();
            box.CaretIndex = position < 0 || position > box.Text.Length ? box.Text.Length : position;
        }

        private TextBox FieldBox(DesignationField field)
        {
            switch (field)
            {
                case DesignationField.BaseText: return PART_BaseText;
                case DesignationField.FirstSeparator: return PART_FirstSeparator;
                case DesignationField.EmbodimentNumber: return PART_Number;
                case DesignationField.MidSeparator: return PART_MidSeparator;
                case DesignationField.AdditionalNumber: return PART_AdditionalNumber;
                case DesignationField.LastSeparator: return PART_LastSeparator;
                case DesignationField.DocumentKey: return PART_DocumentKey;
                default: return PART_Overall;
            }
        }

        private void Part_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (PART_Popup.IsOpen)
                _changed = true;
        }

        private void Popup_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Escape)
            {
                if (e.Key == Key.Escape)
                    _changed = false;
                PART_Popup.IsOpen = false;
                e.Handled = true;
            }
        }

        private void Popup_Closed(object sender, System.EventArgs e)
        {
            // The parts are written to the model when their boxes lose focus; the host then
            // builds the whole text again.
            if (Keyboard.FocusedElement is TextBox box)
                box.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
            if (_changed && _model != null && _model.NewValueCommand != null && _model.IsEnableEvent())
                RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, _model.NewValueCommand));
            _changed = false;
        }
    }
}
