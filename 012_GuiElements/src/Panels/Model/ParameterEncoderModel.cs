using GuiElements.Utils;

namespace GuiElements.Panels.Model
{
    /// <summary>
    /// Модель энкодера (поворотного регулятора) параметра с проверкой значения.
    /// </summary>
    public class ParameterEncoderModel : ParameterControlModel
    {
        private Validator _validator;

        public Validator Validator
        {
            get => _validator;
            set
            {
                if (value == _validator) return;
                _validator = value;
                NotifyPropertyChanged(nameof(Validator));
            }
        }
    }
}
