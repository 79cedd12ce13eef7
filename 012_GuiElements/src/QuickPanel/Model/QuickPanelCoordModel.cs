/*
 * Holds the X and Y values of a coordinate entry field and the regex mask for typed input. Each
 * coordinate set rounds the value with FormatValue.Round and always notifies, while the mask
 * notifies only on a change.
 */
using GuiElements.ApplicationModels;
using GuiElements.Commands;
using GuiElements.Common;
using GuiElements.Common.Models;

namespace GuiElements.QuickPanel.Model
{
    /// <summary>
    /// Модель поля ввода координат
    /// </summary>
    public class QuickPanelCoordModel : StateAwareModel
    {
        #region Private Data

        private double _coordX;
        private double _coordY;
        private string _inputMask;

        #endregion

        public QuickPanelCoordModel()
        {
            // The default mask allows an optional minus, digits, then an optional point with more
            // digits. Empty input, "-" and "1." also match, so partial input stays valid while
            // typing.
            _inputMask = @"^-?[0-9]*(?:\.[0-9]*)?$";
        }

        #region Properties

        public double CoordX
        {
            get { return _coordX; }
            set { _coordX = GuiUtils.FormatValue.Round(value); NotifyPropertyChanged("CoordX"); }
        }

        public double CoordY
        {
            get { return _coordY; }
            set { _coordY = GuiUtils.FormatValue.Round(value); NotifyPropertyChanged("CoordY"); }
        }

        public string Mask
        {
            get { return _inputMask; }
            set
            {
                if (value != _inputMask)
                {
                    _inputMask = value;
                    NotifyPropertyChanged("Mask");
                }
            }
        }

        #endregion
    }
}
