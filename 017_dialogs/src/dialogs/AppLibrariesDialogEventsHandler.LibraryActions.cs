using System.Windows;

namespace dialogs {
    partial class AppLibrariesDialogEventsHandler {
        // The library actions are the native dialog's: each click is handed to the owner.
        unsafe void DeleteAppLibButtonClick(object sender, RoutedEventArgs e) {
            owner_->DeleteAppLib();
        }
        unsafe void AppLibTurnOnOffButtonClick(object sender, RoutedEventArgs e) {
            owner_->TurnOnOffAppLib();
        }
        unsafe void AppLibConfigButtonClick(object sender, RoutedEventArgs e) {
            owner_->ConfigAppLib();
        }
        unsafe void AppLibHelpButtonClick(object sender, RoutedEventArgs e) {
            owner_->AppLibHelp();
        }
    }
}
