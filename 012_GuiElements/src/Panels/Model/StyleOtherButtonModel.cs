/*
 * Gives a combobox entry style id -1, the value ParameterStyleComboBoxModel starts CurrentStyleId
 * at, and a localized header.
 */
using GuiElements.Localization.Provider;

namespace GuiElements.Panels.Model
{
    public class StyleOtherButtonModel : ParameterStyleComboItemModel
    {

        /// <summary>
        /// Constructor
        /// </summary>
        public StyleOtherButtonModel()
        {
            StyleId = -1;
            Header = GuiElements.Localization.Provider.Utils.LocText(Properties.Resources.String_OtherStyle, "Braverio");
        }
    }
}
