using System;
using GuiElements.ControlHost;
using GuiElements.Panels.Model;

namespace GuiElements.Panels.Model
{
    ///
    /// Модель расширений для ActiveX
    ///
    public class ParamUserControlModel : ParamWndHostModel
    {
        private bool _fixHeight;
        private string _clsID = string.Empty;

        ///
        /// Конструктор
        ///
        public ParamUserControlModel()
        {
            // Unless changed, the hosted ActiveX control keeps a height of 20 and is not resized
            // to follow the control.
            AutoSize = false;
            Height = 20;
        }

        ///
        /// Получить или задать идентификатор ActiveX
        ///
        public string ClsID
        {
            // Raises ClsID only when the identifier actually changes, so writing the same value
            // twice sends no notification.
            get => _clsID;
            set
            {
                if (_clsID != value)
                {
                    _clsID = value;
                    NotifyPropertyChanged("ClsID");
                }
            }
        }

        ///
        /// Получить или задать флаг фиксации высоты
        ///
        public bool FixHeight
        {
            get => _fixHeight;
            set
            {
                if (_fixHeight != value)
                {
                    _fixHeight = value;
                    NotifyPropertyChanged("FixHeight");
                }
            }
        }

        ///
        /// Получить или задать признак расширения ActiveX по размерам контрола
        ///
        public bool AutoSize { get; set; }

        ///
        /// Получить указатель на IUnknown
        ///
        public IntPtr IUnknownPtr => IUnknown;

        ///
        /// Получить или задать указатель на IUnknown
        ///
        internal IntPtr IUnknown { get; set; }

        ///
        /// Получить или задать указатель на ActiveX
        ///
        internal AxControl ActiveXCtrl { get; set; }

        /// <summary>
        /// Only the identifier is reset. FixHeight, AutoSize and the IUnknown and ActiveX
        /// references keep their values.
        /// </summary>
        public override void ClearValue()
        {
            ClsID = string.Empty;
        }

    }
}
