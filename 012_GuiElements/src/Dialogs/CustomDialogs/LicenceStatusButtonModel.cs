/*
 * Button model for a licence status filter. The constructor picks a localized header and an icon
 * glyph for the given status, and stores the status so it can be read later.
 */
using GuiElements.Common.Models;
using GuiElements.Localization.Provider;
using GuiElements.Properties;
using GuiElements.Trees;


namespace GuiElements.Dialogs.CustomDialogs
{
    using Utils = GuiElements.Localization.Provider.Utils;
    public class LicenceStatusButtonModel : FontButtonModel
    {
        public LicenceStatusButtonModel(LicenceStatusEnum status)
        {
            Status = status;
            // Each status gets its own localized header, while NoStatus and Missing share the same
            // glyph code point. A status with no case here leaves Header and IconSymbol unassigned
            // by this constructor.
            switch (Status)
            {
                case LicenceStatusEnum.NoStatus:
                    // NoStatus uses the generic all-items resource string rather than a
                    // filter-specific one.
                    Header = Utils.LocText(Resources.String_All, "Braverio");
                    IconSymbol = char.ConvertFromUtf32(0XEEEE);
                    break;
                case LicenceStatusEnum.Connected:
                    Header = Utils.LocText(Resources.Dialog_LicenceFilter_Connected, "Braverio");
                    IconSymbol = char.ConvertFromUtf32(0XEA54);
                    break;
                case LicenceStatusEnum.Disconnected:
                    Header = Utils.LocText(Resources.Dialog_LicenceFilter_Disconnected, "Braverio");
                    IconSymbol = char.ConvertFromUtf32(0XEA55);
                    break;
                case LicenceStatusEnum.Missing:
                    Header = Utils.LocText(Resources.Dialog_LicenceFilter_Missing, "Braverio");
                    IconSymbol = char.ConvertFromUtf32(0XEEEE);
                    break;
                case LicenceStatusEnum.Error:
                    Header = Utils.LocText(Resources.Dialog_LicenceFilter_Error, "Braverio");
                    IconSymbol = char.ConvertFromUtf32(0XEA24);
                    break;

            }
        }
        /// <summary>
        /// This has a public setter, but changing it later does not update Header or IconSymbol,
        /// which are chosen only in the constructor.
        /// </summary>
        public LicenceStatusEnum Status { get; set; }
    }
}
