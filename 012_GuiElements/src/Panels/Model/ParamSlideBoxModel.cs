/*
 * Models a slide-box parameter shown inside a native window host. It sets the height to 20 and
 * keeps create and destroy callbacks for the hosted control. Its two flags notify only on real
 * change, and the visibility check starts shown.
 */
using GuiElements.ControlHost;

namespace GuiElements.Panels.Model
{
    public class ParamSlideBoxModel : ParamWndHostModel
    {
        #region Constructors

        public ParamSlideBoxModel() : base()
        {
            Height = 20;
        }

        #endregion

        #region Fields

        public CreateControlDelegate CreateCallBack;

        public DestroyControlDelegate<uint> DestroyCallBack;

        private bool _hide;
        private bool _showCheck = true;

        #endregion

        #region Properties

        public bool Hide
        {
            get { return _hide; }
            set
            {
                if (_hide != value)
                {
                    _hide = value;
                    NotifyPropertyChanged("Hide");
                }
            }
        }

        public bool ShowVisibilityCheck
        {
            get { return _showCheck; }
            set
            {
                if (_showCheck != value)
                {
                    _showCheck = value;
                    NotifyPropertyChanged("ShowVisibilityCheck");
                }
            }
        }

        /// <summary>
        /// Set from inside the assembly, without a change notification.
        /// </summary>
        internal ParControlHost WndHost { get; set; }

        #endregion
    }
}
