/*
 * Holds the text of a hyperlink parameter control and a flag for reserving check-box space, with
 * change notifications from the base model. SetValue fills the text from a native UTF-16 string
 * pointer.
 */
using System;
using System.Runtime.InteropServices;
using GuiElements.Common.Models;


namespace GuiElements.Panels.Model
{
    public class ParamHyperLinkModel : ParameterControlModel
    {
        #region Properties

        /// <summary>
        /// Значение гиперссылки
        /// </summary>
        private string _value;

        /// <summary>
        /// Признак необходимости отображения безработного контрола на позиции контрола с CheckBox
        /// </summary>
        private bool _hasCheckBoxMargin;

        public string Value
        {
            get { return _value; }
            set
            {
                // The check compares against the incoming value, but null is stored as an empty
                // string. Setting null while the text is already empty still passes the check and
                // raises a second notification with unchanged text.
                if (value != _value)
                {
                    _value = value ?? String.Empty;
                    NotifyPropertyChanged("Value");
                }
            }
        }

        /// <summary>
        /// Свойство для установки значение поля ставить ли дополнительный отступ
        /// или нет.
        /// </summary>
        public bool HasCheckBoxMargin
        {
            get { return _hasCheckBoxMargin; }
            set
            {
                if (_hasCheckBoxMargin != value)
                {
                    _hasCheckBoxMargin = value;
                    NotifyPropertyChanged("HasCheckBoxMargin");
                }
            }
        }
        #endregion

        #region Constructors

        public ParamHyperLinkModel()
        {
            _value = String.Empty;
            _hasCheckBoxMargin = false;
        }
        #endregion

        #region Public methods

        public override void SetValue(IntPtr intPtr)
        {
            // A zero pointer is ignored and the old text stays. Otherwise the string is read up to
            // its terminating null character and set through Value, so listeners are notified.
            if (intPtr != IntPtr.Zero)
            {
                Value = Marshal.PtrToStringUni(intPtr);
            }
        }

        #endregion
    }
}
