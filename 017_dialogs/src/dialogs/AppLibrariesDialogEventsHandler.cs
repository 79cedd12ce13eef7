/*
 * Attaches five click handlers to the owner dialog's AppFrame events and detaches them again,
 * reaching the dialog through a stored unmanaged pointer. Connect records the pointer and
 * subscribes, and Disconnect unsubscribes through that same pointer, so it has an effect only
 * after a Connect call with a non-null argument.
 */
using System.Windows;

namespace dialogs {
    partial class AppLibrariesDialogEventsHandler {
        unsafe AppLibrariesDlgWPF* owner_;
        public unsafe void Connect(AppLibrariesDlgWPF* A_0) {
            // A null argument leaves any earlier owner and its subscriptions as they were.
            if (A_0 != null) {
                owner_ = A_0;
                (*owner_).AppFrame.AddAppLibButtonClick += new RoutedEventHandler(AddAppLibButtonClick);
                (*owner_).AppFrame.DeleteAppLibButtonClick += new RoutedEventHandler(DeleteAppLibButtonClick);
                (*owner_).AppFrame.AppLibTurnOnOffButtonClick += new RoutedEventHandler(AppLibTurnOnOffButtonClick);
                (*owner_).AppFrame.AppLibConfigButtonClick += new RoutedEventHandler(AppLibConfigButtonClick);
                (*owner_).AppFrame.AppLibHelpButtonClick += new RoutedEventHandler(AppLibHelpButtonClick);
            }
        }
        /// <summary>
        /// Removing with freshly created delegates works because C# delegates compare equal by
        /// target and method.
        /// </summary>
        public unsafe void Disconnect() {
            if (owner_ != null) {
                (*owner_).AppFrame.AddAppLibButtonClick -= new RoutedEventHandler(AddAppLibButtonClick);
                (*owner_).AppFrame.DeleteAppLibButtonClick -= new RoutedEventHandler(DeleteAppLibButtonClick);
                (*owner_).AppFrame.AppLibTurnOnOffButtonClick -= new RoutedEventHandler(AppLibTurnOnOffButtonClick);
                (*owner_).AppFrame.AppLibConfigButtonClick -= new RoutedEventHandler(AppLibConfigButtonClick);
                (*owner_).AppFrame.AppLibHelpButtonClick -= new RoutedEventHandler(AppLibHelpButtonClick);
            }
        }
        void AddAppLibButtonClick(object sender, RoutedEventArgs e) {
        }
    }
}
