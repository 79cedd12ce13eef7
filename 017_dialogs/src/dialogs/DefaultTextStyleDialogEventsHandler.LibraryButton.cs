using System.Windows;

namespace dialogs {
    partial class DefaultTextStyleDialogEventsHandler {
        unsafe void LibraryButtonClick(object sender, RoutedEventArgs e) {
            owner_->ShowStyleLibrary();
        }
    }
}
