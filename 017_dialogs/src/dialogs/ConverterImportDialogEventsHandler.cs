/*
 * Connects a handler to the owning dialog frame's PropertiesComparisonChecked event through a raw
 * owner pointer, and disconnects it again in Disconnect.
 */
using GuiElements.VarTree;
using GuiElements.Common.Models;

namespace dialogs
{
    class ConverterImportDialogEventsHandler
    {
        /// <summary>
        /// Raw pointer to the owning dialog; Connect sets it.
        /// </summary>
        unsafe ConverterImportDlgWPF* owner_;
        bool ignoreSelection_ = false;

        public ConverterImportDialogEventsHandler()
        {
        }

        public unsafe void Connect(ConverterImportDlgWPF* owner)
        {
            // A null owner is ignored, so any earlier owner and its subscription stay as they
            // were.
            if (owner != null)
            {
                owner_ = owner;
                owner_->Frame.PropertiesComparisonChecked += PropertiesComparisonChecked;
            }
        }

        public unsafe void Disconnect()
        {
            // Until Connect has been given a non-null owner, the pointer is null and nothing is
            // removed.
            if (owner_ != null)
                owner_->Frame.PropertiesComparisonChecked -= PropertiesComparisonChecked;
        }

        void PropertiesComparisonChecked(bool isChecked) { }
    }
}
