/*
 * Plain data holders: a tutorial entry with a header, a path and command parameters, and a set of
 * display options for angle units, the tolerance button, zeros and decimal places.
 */
using GuiElements.Commands;

namespace GuiElements.ApplicationModels
{
    public class TutorialItem
    {
        private string _header;
        public string Header
        {
            get { return _header; }
            // The setters only assign and raise no change notification, so the inequality check
            // just skips an identical assignment.
            set
            {
                if (_header != value)
                {
                    _header = value;
                }
            }
        }

        private string _path;
        public string Path
        {
            get { return _path; }
            set
            {
                if (_path != value)
                {
                    _path = value;
                }
            }
        }

        private WmCommandParams _param;
        public WmCommandParams Param
        {
            get { return _param; }
            set
            {
                if (_param != value)
                {
                    _param = value;
                }
            }
        }
    }

    /// <summary>
    /// Public fields with no validation; DecimalPlaces accepts any int.
    /// </summary>
    public class UISysOptions
    {
        public GuiElements.Panels.AngleUnitsEnum AngleUnits;
        public bool ShowToleranceButton;
        public bool ShowZero;
        public int DecimalPlaces;
    }
}
