/*
 * Name entry content whose check rejects empty text, while a name equal to an existing item only
 * yields a warning and is still accepted.
 */
using System.Windows;
using System.Windows.Media;
using GuiElements.Localization.Provider;
using GuiElements.Properties;

namespace GuiElements.Dialogs.InputDialogs
{
    using Utils = GuiElements.Localization.Provider.Utils;
    class NameRenameComboDlg : SingleComboDialog
    {
        public NameRenameComboDlg(string defaultText)
            : base(defaultText)
        {
            // Window.GetWindow finds the host window only after loading, so the accent brush is
            // set in Loaded rather than in the constructor.
            Loaded += (whocares, whateva) =>
            {
                Property.SetAccentBrush(Window.GetWindow(this), (Brush)Application.Current.Resources["MessageCentreInfoIconBrush"]);
            };

            Uid = "NameRenameComboDlg|";
        }

        protected override bool IsNameValid(out string errorMessage)
        {
            errorMessage = null;

            if (string.IsNullOrEmpty(comboBox.Text))
            {
                errorMessage = Utils.LocText(GuiElements.Properties.Resources.Dialog_Validation_NameEmpty, "Braverio");
                return false;
            }

            foreach (string str in Items)
            {
                // The comparison is ordinal and uses the trimmed text, so " Alpha " matches an
                // item "Alpha" but "alpha" does not; the loop stops at the first match.
                if (string.CompareOrdinal(str, comboBox.Text.Trim()) == 0)
                {
                    errorMessage = string.Format(Utils.LocText(GuiElements.Properties.Resources.Dialog_Validation_LayoutOverwrite, "Braverio"), str);
                    break;
                }
            }
            return true;
        }
    }
}
