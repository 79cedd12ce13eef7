/*
 * Holds the bindable state shared by toolbar button models: button type, manual toggle mode,
 * header text, header visibility and overflow placement. Each setter stores the value and raises
 * NotifyPropertyChanged with the property name only when the value actually differs, so repeated
 * assignments of the same value raise no events. The header also serves as the ITestHintable hint.
 * Margin is not stored but computed on each read from the overflow flag.
 */
using System.Windows;
using GuiElements.UIControls;
using GuiUtils.Test;

namespace GuiElements.Common.Models
{
    public abstract class BaseButtonModel : StateAwareModel, ITestHintable
    {
        /// <summary>
        /// Header starts as an empty string rather than null and ManualToggle starts true, while
        /// the other flags keep false and ButtonType keeps its enum default.
        /// </summary>
        protected BaseButtonModel() 
        {
            _header = string.Empty;
            _manualToggle = true;
        }
        
        public ButtonTypeEnum ButtonType
        {
            get { return _buttonType; }
            set
            {
                if (_buttonType != value)
                {
                    _buttonType = value;
                    NotifyPropertyChanged("ButtonType");
                }
            }
        }

        public bool ManualToggle
        {
            get { return _manualToggle; }
            set
            {
                if (_manualToggle != value)
                {
                    _manualToggle = value;
                    NotifyPropertyChanged("ManualToggle");
                }
            }
        }

        public string Header
        {
            get { return _header; }
            set
            {
                if ( _header != value )
                {
                    _header = value;
                    NotifyPropertyChanged("Header");
                }
            }
        }

        /// <summary>
        /// Определяет, нужно ли показывать путь к команде рядом с иконкой
        /// </summary>
        public bool IsHeaderVisible
        {
            get { return _isHeaderVisible; }
            set
            {
                if (_isHeaderVisible != value)
                {
                    _isHeaderVisible = value;
                    NotifyPropertyChanged("IsHeaderVisible");
                }
            }
        }

        public bool IsOverflowItem
        {
            get { return _isOverflowItem; }
            set
            {
                if (value != _isOverflowItem)
                {
                    _isOverflowItem = value;
                    NotifyPropertyChanged("IsOverflowItem");
                }
            }
        }

        #region ВНУТРЕННИЙ ИНТЕРФЕЙС

        /// <summary>
        /// Overflow items get a zero Thickness; any other item reads the application-wide resource
        /// PanelToolBarItemDefaultMargin on every get and unboxes it, so that resource has to hold
        /// a Thickness.
        /// </summary>
        public System.Windows.Thickness Margin
        {
            get
            {
                if (_isOverflowItem)
                    return new Thickness();

                return (System.Windows.Thickness)Application.Current.Resources["PanelToolBarItemDefaultMargin"];
            }
        }

        #endregion ВНУТРЕННИЙ ИНТЕРФЕЙС

        #region ITESTHINTABLE INTERFACE

        /// <summary>
        /// Returns the same backing field as Header, so the hint follows every Header change.
        /// </summary>
        public string GetHint()
        {
            return _header;
        }

        public bool NeedMouseEnterLeaveMessage { get; set; }

        #endregion ITESTHINTABLE INTERFACE

        #region ДАННЫЕ ЧЛЕНЫ

        private ButtonTypeEnum _buttonType;

        private bool _manualToggle;

        private string _header;

        private bool _isOverflowItem;

        private bool _isHeaderVisible;

        #endregion ДАННЫЕ ЧЛЕНЫ

        /// <summary>
        /// Get-only with an initializer, so it is true for every instance and cannot change after
        /// construction.
        /// </summary>
        public bool ForceMonochrome { get; } = true;
    }
}
