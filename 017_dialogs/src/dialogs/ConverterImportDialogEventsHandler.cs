using GuiElements.VarTree;
using GuiElements.Common.Models;

namespace dialogs
{
    class ConverterImportDialogEventsHandler
    {
        /// <summary>
        /// Raw pointer to the owning dialog; it is not set here.
        /// </summary>
        unsafe ConverterImportDlgWPF* owner_;
        /// <summary>
        /// Starts false, so selection events are handled until it is set.
        /// </summary>
        bool ignoreSelection_ = false;

        public ConverterImportDialogEventsHandler()
        {
        }

        void PropertiesComparisonChecked(bool isChecked) { }
    }
}
