/*
 * Builds, without showing it, a dialog that asks for a configuration name. A DialogBuilder is
 * sized, given a NameRenameComboDlg as content, a caption, a positive button with the caller's
 * label and a localized cancel button, and then returned for the caller to show. The existing
 * names go in as the content's DataContext, while the character limit, label and icon are set on
 * the content as attached properties of SingleComboDialog.
 */
using System.Collections.Generic;
using System.Windows;
using GuiElements.Localization.Provider;
using GuiElements.Properties;

namespace GuiElements.Dialogs.InputDialogs
{
    using Utils = GuiElements.Localization.Provider.Utils;
    public static class InputDialogsFactory
    {
        /// <summary>
        /// Фабричный метод для создания диалогового окна ввода имени выполняемой в нем операции
        /// </summary>
        /// <param name="caption">Заголовок окна</param>
        /// <param name="label">Заголовок поля ввода имени</param>
        /// <param name="defaultText">Текст по умолчанию в поле</param>
        /// <param name="userConfigsNames">Список имен пользовательских конфигураций</param>
        public static DialogBuilder GetConfigurationNameInputDialog(string caption, string label,
            string defaultText, string confirmButton, IEnumerable<string> userConfigsNames = null, int maxInputCharsCount = 128)
        {
            var dialogBuilder = new DialogBuilder();
            dialogBuilder.SetMinWidth(Internal.InputDialog_MessageDialogMinWidth);
            dialogBuilder.SetMaxWidth(Internal.InputDialog_MessageDialogMaxWidth);
            dialogBuilder.SetMinHeight(Internal.InputDialog_MessageDialogMinHeight);
            // The height cap is half the screen work area, so a work area 1040 units tall gives
            // 520.
            dialogBuilder.SetMaxHeight(SystemParameters.WorkArea.Height * 0.5);

            var dlg = new NameRenameComboDlg(defaultText);
            SingleComboDialog.SetMaxInputCharsCount(dlg, maxInputCharsCount);
            SingleComboDialog.SetLabel(dlg, label);
            // IconSymbol is string-typed, so the code point is turned into a one-character string.
            SingleComboDialog.SetIconSymbol(dlg, char.ConvertFromUtf32((int)'\xf6c4'));
            dlg.DataContext = userConfigsNames;

            dialogBuilder.SetContent(dlg);
            dialogBuilder.SetCaption(caption, true);
            dialogBuilder.SetPositiveButton(confirmButton, true, false);
            dialogBuilder.SetCancelButton(Utils.LocText(Resources.DialogButton_Cancel, "Braverio"), false, true);
            return dialogBuilder;
        }
    }
}
