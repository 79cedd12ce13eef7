/*
 * Switcher built on the checkbox model. It keeps its own header text instead of sending it to
 * CheckBoxHeader, and it can enter a header mode that hides the base header.
 */
using System.Windows;

namespace GuiElements.Panels.Model
{
    public class ParamSwitcherModel : ParameterCheckBoxModel
    {
        private bool _isHeaderMode;
        private string _header;

        /// <summary>
        /// The base Header moves the text into CheckBoxHeader and blanks the base header; this
        /// override stores the text and notifies directly instead.
        /// </summary>
        public override string Header
        {
            get { return _header; }
            set
            {
                // The comparison is ordinal, so only an exact character match counts as no change.
                if (string.CompareOrdinal(_header, value) != 0)
                {
                    _header = value;
                    NotifyPropertyChanged("Header");
                }
            }
        }

        public bool IsHeaderMode
        {
            get { return _isHeaderMode; }
            private set
            {
                if (_isHeaderMode != value)
                {
                    _isHeaderMode = value;
                    NotifyPropertyChanged("IsHeaderMode");
                }
            }
        }

        /// <summary>
        /// Both methods act only on a real change of mode, so repeated calls do not touch
        /// HeaderVisibility again.
        /// </summary>
        public void ActivateHeaderMode()
        {
            if (!IsHeaderMode)
            {
                IsHeaderMode = true;
                HeaderVisibility = Visibility.Hidden;
            }
        }

        public void DeactivateHeaderMode()
        {
            if (IsHeaderMode)
            {
                IsHeaderMode = false;
                HeaderVisibility = Visibility.Visible;

            }
        }

        public ParamSwitcherModel() : base()
        {
            ;
        }
    }
}
