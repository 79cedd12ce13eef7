/*
 * Models a view-orientation parameter panel. It holds the current orientation and whether the
 * Unfold button is shown, and each property raises a change notification only when its value
 * actually changes.
 */
using GuiElements.Common.Types;


namespace GuiElements.Panels.Model
{
    /// <summary>
    /// Модель для панели элемента ввода параметра с ориентацией вида
    /// </summary>
    public class ParamViewOrientationModel : ParameterControlModel
    {
        private ViewOrientationEnum _viewOrientation;
        private bool _isUnfoldVisible;

        #region Constructor

        /// <summary>
        /// The orientation starts at the enum's zero value and the unfold flag at false until set.
        /// </summary>
        public ParamViewOrientationModel()
        {
        }

        #endregion Constructor

        #region ParameterControlModel methods

        /// <summary>
        /// Resets only the orientation; the unfold flag keeps its value. A notification is raised
        /// only if the orientation was not already Undefined.
        /// </summary>
        public override void ClearValue()
        {
            ViewOrientation = ViewOrientationEnum.Undefined;
        }

        #endregion ParameterControlModel methods

        #region Properties

        /// <summary>
        /// Идентификатор текущей позиции
        /// </summary>
        public ViewOrientationEnum ViewOrientation
        {
            get { return _viewOrientation; }
            set
            {
                // Equal assignments are skipped, so re-selecting the current orientation raises no
                // notification.
                if (value != _viewOrientation)
                {                    
                    _viewOrientation = value;
                    NotifyPropertyChanged("ViewOrientation");                    
                }
            }
        }

        /// <summary>
        ///  Доступно ли кнопка "Развернуть"
        /// </summary>
        public bool IsUnfoldVisible
        {
            get { return _isUnfoldVisible; }
            set
            {
                if (value != _isUnfoldVisible)
                {
                    _isUnfoldVisible = value;
                    NotifyPropertyChanged("IsUnfoldVisible");
                }
            }
        }

        #endregion Properties
    }
}
