/*
 * Subscribes LibraryButtonClick to the owner dialog's Frame event through a stored pointer, and
 * Disconnect removes it again; a null owner is ignored.
 */
using System.Windows;

namespace dialogs {
    partial class DefaultTextStyleDialogEventsHandler {
        unsafe DefaultTextStyleDlgWPF* owner_;
        public unsafe void Connect(DefaultTextStyleDlgWPF* owner) {
            if (owner != null) {
                owner_ = owner;
                owner_->Frame.LibraryButtonClick += new RoutedEventHandler(LibraryButtonClick);
            }
        }
        /// <summary>
        /// This acts only after a Connect call with a non-null owner.
        /// </summary>
        public unsafe void Disconnect() {
            if (owner_ != null) {
                owner_->Frame.LibraryButtonClick -= new RoutedEventHandler(LibraryButtonClick);
            }
        }
    }
}
