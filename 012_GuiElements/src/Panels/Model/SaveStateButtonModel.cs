using System.Runtime.InteropServices;
using GuiElements.Commands;
using GuiElements.Common.Models;

namespace GuiElements.Panels.Model
{
    ///
    /// Модель для кнопки, сохраняющей состояние.
    ///
    public class SaveStateButtonModel : ParameterControlModel
    {
        private bool _isChecked;
        private uint _id;

        ///
        /// Получить или задать дополнительный атрибут панели свойств, определяющий для параметра - кнопки его код.
        ///
        public override uint Id
        {
            // Command is rebuilt only when a different code is assigned. Assigning the current
            // code keeps the existing Command object.
            get => _id;
            set
            {
                if (value != _id)
                {
                    _id = value;
                    Command = new WmCommandParams(_id);
                }
            }
        }

        ///
        /// Получить или задать команду для кнопки, сохраняющей ее состояние.
        ///
        public CommandParams Command { get; set; }

        ///
        /// Получить или задать признак, нажата ли кнопка.
        ///
        public bool IsChecked
        {
            get => _isChecked;
            set
            {
                if (_isChecked != value)
                {
                    _isChecked = value;
                    NotifyPropertyChanged("IsChecked");
                }
            }
        }

        public override void SetValue(System.IntPtr intPtr)
        {
            // A null pointer leaves IsChecked unchanged.
            if (intPtr != System.IntPtr.Zero)
            {
                // Reads one byte from native memory. Any nonzero byte means checked.
                IsChecked = System.Convert.ToBoolean(Marshal.ReadByte(intPtr));
            }
        }

        /// <summary>
        /// Writes 1 or 0 into a single byte. Returns false and writes nothing when the pointer is
        /// null.
        /// </summary>
        public override bool GetValue(System.IntPtr intPtr)
        {
            bool result = false;
            if (intPtr != System.IntPtr.Zero)
            {
                Marshal.WriteByte(intPtr, System.Convert.ToByte(IsChecked));
                result = true;
            }
            return result;
        }

    }
}
