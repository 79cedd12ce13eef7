using System.Windows.Input;

namespace KDPackageBuilder_MainApp
{
	/// <summary>
	/// The commands of MainWindow; their handlers are bound in MainWindow.xaml and MainWindow.xaml.cs.
	/// </summary>
	public static class Commands
	{
		public static readonly RoutedUICommand AddMainKDocPathname = new RoutedUICommand(nameof(AddMainKDocPathname), nameof(AddMainKDocPathname), typeof(Commands));

		public static readonly RoutedUICommand ChoiceFolderForSearch = new RoutedUICommand(nameof(ChoiceFolderForSearch), nameof(ChoiceFolderForSearch), typeof(Commands));

		public static readonly RoutedUICommand ImportFoldersForSearchFromMainKDocs = new RoutedUICommand(nameof(ImportFoldersForSearchFromMainKDocs), nameof(ImportFoldersForSearchFromMainKDocs), typeof(Commands));

		public static readonly RoutedUICommand ChoicePackageFolder = new RoutedUICommand(nameof(ChoicePackageFolder), nameof(ChoicePackageFolder), typeof(Commands));

		public static readonly RoutedUICommand BuildKDPackage = new RoutedUICommand(nameof(BuildKDPackage), nameof(BuildKDPackage), typeof(Commands));

		public static readonly RoutedUICommand ShowAboutDlg = new RoutedUICommand(nameof(ShowAboutDlg), nameof(ShowAboutDlg), typeof(Commands));

		public static readonly RoutedUICommand UserCancelOn = new RoutedUICommand(nameof(UserCancelOn), nameof(UserCancelOn), typeof(Commands));

		public static readonly RoutedUICommand SaveBuilderJobData = new RoutedUICommand(nameof(SaveBuilderJobData), nameof(SaveBuilderJobData), typeof(Commands));

		public static readonly RoutedUICommand EnableDebugMenu = new RoutedUICommand(nameof(EnableDebugMenu), nameof(EnableDebugMenu), typeof(Commands));
	}
}
