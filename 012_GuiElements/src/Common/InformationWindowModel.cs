using GuiElements.Common.Models;
using System;
using System.Windows;

namespace GuiElements.Common
{
    /// <summary>
    /// Модель информационного окна.
    /// </summary>
    public class InformationWindowModel : BaseModel, ILayoutObjectLateral
    {
        private string _header;
        private string _text;
        private bool _isAvailable;
        private double _minWidth;
        private double _maxWidth;
        private double _width;
        private double _minHeight;
        private double _maxHeight;
        private double _height;
        private Action _closeButtonClick;

        /// <summary>
        /// Конструктор.
        /// </summary>
        public InformationWindowModel()
        {
            // The identifier is what the layout manager matches this object by, so renaming it
            // detaches any saved placement stored under the old name.
            LayoutObjectID = "LOBJ_InformationDlg";
            DefaultLayoutParameters = new LayoutParameters()
            {
                LayoutDockModern = LayoutDockEnum.Roaming,
                HubIndexModern = 0,
                StrandIndexModern = 0,
                TabIndexModern = LayoutParameters.UndefinedTabIndex,
                RoamingPosition = RoamingPositionEnum.RightBottom,
                CreateNearCursor = false,
                // В переносном окне не сохранять маркер невидимости и не включать другие окна в Z-Order.
                Temporary = true,
            };
            
            // Custom and default parameters start as the same instance, so a change to one
            // object's fields shows through both until CustomLayoutParameters is replaced.
            CustomLayoutParameters = DefaultLayoutParameters;
        }


        #region Члены интерфейса ILayoutObject

        /// <summary>
        /// Событие, возникающее при изменении состояния доступности информационного окна.
        /// </summary>
        public event EventHandler AvailableChanged;

        /// <summary>
        /// Уникальный текстовый идентификатор доступного объекта.
        /// </summary>
        public string LayoutObjectID
        {
            get;
            set;
        }

        /// <summary>
        /// Произвольные параметры размещения объекта в переносном окне или в области закрепления.
        /// </summary>
        public LayoutParameters CustomLayoutParameters
        {
            get;
            set;
        }

        /// <summary>
        /// Дефолтные параметры размещения объекта в переносном окне или в области закрепления.
        /// </summary>
        public LayoutParameters DefaultLayoutParameters
        {
            get;
            set;
        }

        /// <summary>
        /// Информационное окно доступно.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()]
        public bool IsAvailable
        {
            get => _isAvailable;
            set
            {
                // The event is raised only on a real change; assigning the current value again
                // stays silent.
                if (_isAvailable != value)
                {
                    _isAvailable = value;
                    AvailableChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Состояние доступности объекта устанавливается вручную.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()]
        public bool IsCustomAvailability
        {
            // Availability is never set by hand for this window; writes are ignored and the getter
            // always returns false.
            get => false;
            set { }
        }

        /// <summary>
        /// Синхронный объект (его доступ управляется пользователем).
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()]
        public bool IsSynchronous
        {
            get { return false; }
        }

        /// <summary>
        /// Создает представитель объекта для переносного окна или для размещения в области закрепления.
        /// </summary>
        public FrameworkElement ProvideRoamingControl()
        {
            // Sizes, header and close action are copied once when the control is built; changes
            // made to the model afterwards do not reach an existing control through these
            // assignments.
            return new RoamingContentControl
            {
                DataContext = this,
                Header = Header, 
                MinWidth = MinWidth, MaxWidth = MaxWidth, Width = Width,
                MinHeight = MinHeight, MaxHeight = MaxHeight, Height = Height, 
                CloseButtonClick = CloseButtonClick, 
            };             
        }

        #region Сериализация-десериализация

        /// <summary>
        /// Сохраняет состояние видимости объекта.
        /// </summary>
        public virtual void SerializeVisibility(string docType)
        {
        }

        /// <summary>
        /// Загружает состояние видимости объекта.
        /// </summary>
        public virtual void DeserializeVisibility(string docType)
        {
        }

        #endregion Сериализация-десериализация

        #endregion Члены интерфейса ILayoutObject

        #region Члены интерфейса ILayoutObjectLateral

        /// <summary>
        /// Фоновая вкладка.
        /// </summary>
        public bool IsBackgroundTab
        {
            // This window is never a background tab; the setter exists only to satisfy the
            // interface and discards the value.
            get => false;
            set { }
        }

        /// <summary>
        /// Отношение к показу на строке вкладок панели закрепления.
        /// </summary>
        public LayoutObjectAdoptionEnum Adoption
        {
            get;
            set;
        }

        /// <summary>
        /// Уникальный идентификатор панели закрепления (это любая панель, на которой размещается объект).
        /// </summary>
        public uint PanelID
        {
            get;
            set;
        }

        /// <summary>
        /// Произвольные данные по отображению объекта в переносном окне или в области закрепления.
        /// </summary>
        public object[] ExtendedData
        {
            get;
            set;
        }

        #endregion Члены интерфейса ILayoutObjectLateral

        /// <summary>
        /// Заголовок.
        /// </summary>
        public string Header
        {
            // Unlike Text, Header raises no change notification, so it has to be set before
            // ProvideRoamingControl to appear in the control.
            get => _header;
            set
            {
                _header = value;
            }
        }

        /// <summary>
        /// Текст информационного окна.
        /// </summary>
        public string Text
        {
            get => _text;
            set
            {
                // Notification fires only when the text actually differs, so repeated assignment
                // of the same string does not refresh bindings.
                if (_text != value)
                {
                    _text = value;
                    NotifyPropertyChanged("Text");
                }
            }
        }

        /// <summary>
        /// Иконка.
        /// </summary>
        public string Icon { get; set; }

        /// <summary>
        /// Минимальная ширина для контрола.
        /// </summary>
        public double MinWidth
        {
            get => _minWidth;
            set
            {
                // Every size setter stores the scaled value, so reading a size back returns the
                // scaled number, not the one assigned; assigning that result again scales it a
                // second time.
                _minWidth = GuiThemes.ScaleHelper.ScaleDefaultValue(value);
                NotifyPropertyChanged("MinWidth");
            }
        }

        /// <summary>
        /// Максимальная ширина для контрола.
        /// </summary>
        public double MaxWidth
        {
            get => _maxWidth;
            set
            {
                _maxWidth = GuiThemes.ScaleHelper.ScaleDefaultValue(value);
                NotifyPropertyChanged("MaxWidth");
            }
        }

        /// <summary>
        /// Ширина для контрола.
        /// </summary>
        public double Width
        {
            get => _width;
            set
            {
                _width = GuiThemes.ScaleHelper.ScaleDefaultValue(value);
                NotifyPropertyChanged("Width");
            }
        }

        /// <summary>
        /// Минимальная высота для контрола.
        /// </summary>
        public double MinHeight
        {
            get => _minHeight;
            set
            {
                _minHeight = GuiThemes.ScaleHelper.ScaleDefaultValue(value);
                NotifyPropertyChanged("MinHeight");
            }
        }

        /// <summary>
        /// Максимальная высота для контрола.
        /// </summary>
        public double MaxHeight
        {
            get => _maxHeight;
            set
            {
                _maxHeight = GuiThemes.ScaleHelper.ScaleDefaultValue(value);
                NotifyPropertyChanged("MaxHeight");
            }
        }

        /// <summary>
        /// Высота для контрола.
        /// </summary>
        public double Height
        {
            get => _height;
            set
            {
                _height = GuiThemes.ScaleHelper.ScaleDefaultValue(value);
                NotifyPropertyChanged("Height");
            }
        }

        /// <summary>
        /// Действие по кнопке закрытия окна.
        /// </summary>
        public Action CloseButtonClick
        {
            get { return _closeButtonClick; }
            set 
            {
                // Assigning the same action again still raises a notification, because there is no
                // equality check here.
                _closeButtonClick = value;
                NotifyPropertyChanged("CloseButtonClick"); 
            }
        }
    }
}
