/*
 * Holds a single text value for data binding in a grouped register view, first set through the
 * internal constructor.
 */
using GuiElements.Common.Models;

namespace GuiElements.ParamModels
{
    class GroupRegisterStringCellModel : BaseModel
    {
        #region bindings properties
        private string _value;

        internal GroupRegisterStringCellModel(string value)
        {
            Value = value;
        }

        public string Value
        {
            get => _value;
            // Notifies on every assignment, even an unchanged one.
            set
            {
                _value = value;
                NotifyPropertyChanged(nameof(Value));
            }
        }
        #endregion bindings properties
    }
}
