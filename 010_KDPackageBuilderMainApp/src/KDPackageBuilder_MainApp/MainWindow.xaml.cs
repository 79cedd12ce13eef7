/*
 * Runs a package build from a tabbed window: the config tab collects main document paths, search
 * folders, a target package folder and a filename structure, and PrepareBuilderJobData copies them
 * into the shared Settings.Default.BuildParameters object. The build command then switches to the
 * state tab and starts the background builder. The builder reports progress as XML strings whose
 * root element names the step, and BackgroundBuilder_ProgressChanged maps each one onto the
 * process or report info block. On completion the report tab is shown and the window is brought
 * forward. Settings are repaired in the constructor, the filename-structure mapping is built on
 * ContentRendered, and the user's choices are saved on Closed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Welletec.Toolkit;
using Welletec.KDPackageBuilder;
using Microsoft.Win32;
using System.Xml.Linq;
using ShlWApi;
using System.Windows.Interop;
using KDPackageBuilder_MainApp.Properties;

namespace KDPackageBuilder_MainApp
{
	/// <summary>
	/// Логика взаимодействия для MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window
	{
		#region Constructor and private fields

		/// <summary>
		/// Passed unchanged to the background builder on every build start.
		/// </summary>
		private BuilderSettingsHelper _builderSettings = new BuilderSettingsHelper();

		/// <summary>
		/// Maps each item position in packageFilenameStructure to its TypeId, so the combo box
		/// order need not match the enum order. It is filled in Window_ContentRendered. An item
		/// whose name matches no case keeps the enum's default value.
		/// </summary>
		private KDocFilenameStructure.TypeId[] _packageFilenameStructureTypesIndexes;

		/// <summary>
		/// One instance is reused for every build; its two event handlers are attached once, in the
		/// constructor.
		/// </summary>
		private BackgroundKDPackageBuilder _backgroundBuilder = new BackgroundKDPackageBuilder();

		/// <summary>
		/// Read once from the command line and forwarded to every build run.
		/// </summary>
		private bool _enableUITester;

		/// <summary>
		/// Counts "Found_kdoc_processing_start" messages in the current build;
		/// BuildKDPackage_Execute resets it to zero before each run.
		/// </summary>
		private uint _numberOfTestedKDocs;

		public MainWindow()
		{
			InitializeComponent();
			
			_backgroundBuilder.ProgressChanged += BackgroundBuilder_ProgressChanged;
			_backgroundBuilder.RunWorkerCompleted += BackgroundBuilder_RunWorkerCompleted;

			// Replaces missing persisted objects with empty ones, so the rest of the window can
			// dereference BuildParameters and PackageFoldersList without null checks; existing
			// folder lists are pruned of folders that no longer exist.
			if (KDPackageBuilder_MainApp.Properties.Settings.Default.BuildParameters == null)
				KDPackageBuilder_MainApp.Properties.Settings.Default.BuildParameters = new KDPackageBuildParameters();

			if (KDPackageBuilder_MainApp.Properties.Settings.Default.PackageFoldersList == null)
				KDPackageBuilder_MainApp.Properties.Settings.Default.PackageFoldersList = new FoldersList();
			else
				KDPackageBuilder_MainApp.Properties.Settings.Default.PackageFoldersList.RemoveNonExistsFolder();

			CommandBindings.Add(new CommandBinding(Commands.EnableDebugMenu, (sender, e) => { mainHelpMenu.ShowDebugMenu = true; }));

			// "TraceBufferingMode" counts only together with "EnableTracer": with
			// TraceBufferingMode alone, buffering mode and the debug menu are left untouched.
			var cmdLine = new CommandLineParser(Environment.GetCommandLineArgs());
			if (cmdLine.ContainsKey("EnableTracer"))
			{
				mainHelpMenu.ShowDebugMenu = true;
				mainHelpMenu.EnableTracer = true;
				mainHelpMenu.EnableTraceBufferingMode = cmdLine.ContainsKey("TraceBufferingMode");
			}

			_enableUITester = cmdLine.ContainsKey("EnableUITester");
		}

		#endregion

		#region Native methods

		/// <summary>
		/// Отображает справку HtmlHelp
		/// </summary>
		/// <param name="caller">Идентификатор окна для отображения справки</param>
		/// <param name="file">Путь к файлу справки</param>
		/// <param name="command">Параметр отображения справки</param>
		/// <param name="data">Зарезервирован</param>
		/// <returns></returns>
		[DllImport("hhctrl.ocx", EntryPoint = "HtmlHelpW", CharSet = CharSet.Unicode)]
		protected static extern int HtmlHelp(
			  int caller,
			  string file,
			  uint command,
			  uint data
			);

		#endregion

		#region Event handlers FormLoad, ContentRendered, Closing and Closed

		private void Window_ContentRendered(object sender, EventArgs e)
		{
			// IsChecked is a nullable bool, so the custom-folder radio button is set to the
			// negation of the main-folders one, and null stays null.
			searchInCustomFolderRadioButton.IsChecked = !onlySearchInMainKDocsFoldersRadioButton.IsChecked;
			packageFolderComboBox.IsSynchronizedWithCurrentItem = true;
			// A SortDescription with an empty property name sorts the items by their own values,
			// here the folder path strings.
			packageFolderComboBox.Items.SortDescriptions.Add(new SortDescription("", ListSortDirection.Ascending));
			// Selects the last used folder only when it is non-empty and still exists; if it is
			// not among the items, IndexOf yields -1 and nothing is selected.
			packageFolderComboBox.SelectedIndex = (Settings.Default.LastPackageFolder.Length > 0 && Directory.Exists(Settings.Default.LastPackageFolder)) 
				?  packageFolderComboBox.Items.IndexOf(Settings.Default.LastPackageFolder) : -1;

			_packageFilenameStructureTypesIndexes = new KDocFilenameStructure.TypeId[packageFilenameStructure.Items.Count];
			for (int i = 0; i < packageFilenameStructure.Items.Count; i++)
			{
				var item = packageFilenameStructure.Items[i] as ComboBoxItem;
				switch (item.Name)
				{
					case nameof(cbiSrcFilename):
						_packageFilenameStructureTypesIndexes[i] = KDocFilenameStructure.TypeId.SrcFilename;
						break;
					case nameof(cbiIdentifier):
						_packageFilenameStructureTypesIndexes[i] = KDocFilenameStructure.TypeId.Identifier;
						break;
					case nameof(cbiTitle):
						_packageFilenameStructureTypesIndexes[i] = KDocFilenameStructure.TypeId.Title;
						break;
					case nameof(cbiIdentifier_Title):
						_packageFilenameStructureTypesIndexes[i] = KDocFilenameStructure.TypeId.Identifier_Title;
						break;
					case nameof(cbiTitle_Identifier):
						_packageFilenameStructureTypesIndexes[i] = KDocFilenameStructure.TypeId.Title_Identifier;
						break;
				}
			}
			// Restores the saved structure type by looking up its position; a type with no
			// matching item gives -1, leaving the box unselected.
			packageFilenameStructure.SelectedIndex = Array.IndexOf(_packageFilenameStructureTypesIndexes, Settings.Default.BuildParameters.KDPackageSettings.KDocFilenameStructureType);

			var delimitersEnumerator = Settings.Default.BuildParameters.KDPackageSettings.GetKDocFilenameStructureDelimitersEnumerator();
			// The enumerator is reset before iteration so every delimiter is added, starting from
			// the first.
			delimitersEnumerator.Reset();
			while(delimitersEnumerator.MoveNext())
				packageFilenameDelimiter.Items.Add(delimitersEnumerator.Current);

			// Selects the saved delimiter, or nothing (-1) if it is not in the list.
			packageFilenameDelimiter.SelectedIndex = packageFilenameDelimiter.Items.IndexOf(Settings.Default.BuildParameters.KDPackageSettings.KDocFilenameStructureDelimiter);
		}

		private void Window_Closing(object sender, CancelEventArgs e)
		{
			// Closing is refused while the state tab is shown, that is, while a build is running.
			e.Cancel = TabControl.SelectedIndex == (int)TabPageIndex.STATE;
		}

		private void Window_Closed(object sender, EventArgs e)
		{
			Settings.Default.LastPackageFolder = packageFolderComboBox.Text;
			// A missing delimiter selection is stored as null; the index guard below is needed
			// because -1 would be outside the mapping array.
			Settings.Default.BuildParameters.KDPackageSettings.KDocFilenameStructureDelimiter = (string)packageFilenameDelimiter.SelectedItem;
			if (packageFilenameStructure.SelectedIndex >= 0)
				Settings.Default.BuildParameters.KDPackageSettings.KDocFilenameStructureType = _packageFilenameStructureTypesIndexes[packageFilenameStructure.SelectedIndex];
			Settings.Default.Save();
		}

		#endregion

		#region Help and AboutDlg commands handlers

		private void RestoreWindow()
		{
			// Setting Topmost and then clearing it raises the window above others without leaving
			// it pinned on top; the Normal state restores it if it was minimized.
			Topmost = true;
			WindowState = WindowState.Normal;
			UpdateLayout();
			Activate();
			Topmost = false;
		}

		private void Help_Execute(object sender, ExecutedRoutedEventArgs e)
		{
			// The help file is looked up in the localization resource folder under the
			// application's file name with ".chm"; if it is absent, the command does nothing.
			string filePath = Path.Combine((Application.Current as App).Localizer.LocalizationResourcePath, App.AppFilenameWithoutExtension + ".chm");
			if (File.Exists(filePath))
				HtmlHelp(0, filePath, 0, 0);
		}

		private void ShowAboutDlg_Execute(object sender, ExecutedRoutedEventArgs e)
		{
			var dlg = new AboutDlg();
			dlg.Owner = this;
			dlg.ShowDialog();
		}

		private void ShowAboutDlg_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			// The About dialog is disabled while a build is running.
			e.CanExecute = TabControl.SelectedIndex != (int)TabPageIndex.STATE;
		}
		#endregion

		#region Event handlers for _backgroundWorker

		private void BackgroundBuilder_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			// UserState must be an XML string; Parse throws on anything else, and each
			// Element(...).Value below throws if that element is missing. Root names that match no
			// case are ignored.
			var xmlBuildState = XDocument.Parse(e.UserState as string);

			string requestName = xmlBuildState.Root.Name.ToString();

			switch (requestName)
			{
				case "BraverioRpcController_try_create_KServer":
					processPage_InfoBlock.SetStage(ProcessPage_InfoBlock.Stage.waitingConnectToKSInvisible);
					break;
				case "BraverioRPCServer_version_of_used_ksInvisible":
					processPage_InfoBlock.KSInvisibleVersion = xmlBuildState.Root.Element("str_ksInvisible_version_info").Value;
					break;
				case "KDPackageBuilder_ballast_register_start":
					processPage_InfoBlock.SetStage(ProcessPage_InfoBlock.Stage.registerBallastFiles);
					processPage_InfoBlock.NumberOfBallastFilesFound = "0";
					break;
				case "KDPackageBuilder_ballast_register_continue":
				case "KDPackageBuilder_ballast_register_complete":
					processPage_InfoBlock.NumberOfBallastFilesFound = xmlBuildState.Root.Element("uint_NumberOfFiles").Value;
					break;
				case "KDPackageBuilder_main_kdoc_processing_start":
					processPage_InfoBlock.SetStage(ProcessPage_InfoBlock.Stage.mainKDocsProcessing);
					break;
				case "KDPackageBuilder_package_intermediate_statistics":
					processPage_InfoBlock.NumberOfPackageKDocs = xmlBuildState.Root.Element("uint_Number_of_KDocs_in_package").Value;
					break;
				case "KDPackageBuilder_kdocs_with_ref_on_package_kdocs_find_start":
					processPage_InfoBlock.SetStage(ProcessPage_InfoBlock.Stage.kdocsWithRefOnPackageKDocsFind);
					break;
				case "KDPackageBuilder_Found_kdoc_processing_start":
					// The tested-document count is kept in this window and incremented once per
					// message, not read from the message.
					_numberOfTestedKDocs++;
					processPage_InfoBlock.NumberOfTestedKDocs = _numberOfTestedKDocs.ToString();
					break;
				case "KDPackageBuilder_rebuild_external_reference_start":
					processPage_InfoBlock.SetStage(ProcessPage_InfoBlock.Stage.rebuildExternalReference);
					processPage_InfoBlock.NumberOfRemainingKDocsToRebuildExtRef = xmlBuildState.Root.Element("uint_Number_of_KDocs").Value;
					break;
				case "KDPackageBuilder_rebuild_external_reference_kdocs_remaining_number":
					processPage_InfoBlock.NumberOfRemainingKDocsToRebuildExtRef = xmlBuildState.Root.Element("uint_Number_of_KDocs").Value;
					break;
				case "KDPackageBuilder_build_report":
					processPage_InfoBlock.SetStage(ProcessPage_InfoBlock.Stage.reportProcessing);
					break;
				case "KDPackageBuilder_archive_start":
					processPage_InfoBlock.SetStage(ProcessPage_InfoBlock.Stage.archivateProcessing);
					processPage_InfoBlock.NumberOfRemainingKDocsToBeAddedToArchive = xmlBuildState.Root.Element("uint_Number_of_files").Value;
					break;
				case "KDPackageBuilder_archive_continue":
					processPage_InfoBlock.NumberOfRemainingKDocsToBeAddedToArchive = xmlBuildState.Root.Element("uint_Number_of_files").Value;
					break;
				case "KDPackageBuilder_complete_normally":
					reportPage_InfoBlock.SetPackageBuildCompleteNormallyState(
						xmlBuildState.Root.Element("uint_Elapsed_time_hours").Value,
						xmlBuildState.Root.Element("uint_Elapsed_time_minutes").Value,
						xmlBuildState.Root.Element("uint_Elapsed_time_seconds").Value,
						xmlBuildState.Root.Element("uint_Number_of_files_in_package").Value,
						xmlBuildState.Root.Element("uint_Number_of_problem_files").Value);
					break;
				// Both abnormal-completion messages share the same handling: known str_What codes
				// are replaced by localized messages, and any other code is shown verbatim.
				case "BraverioRpcServer_complete_abnormally":
				case "KDPackageBuilder_complete_abnormally":
					switch (xmlBuildState.Root.Element("str_What").Value)
					{
						case "CanceledByUser":
							reportPage_InfoBlock.SetPackageBuildCompleteAbnormallyState((Application.Current as App).Localizer.TranslateString(Properties.Resources.Mess_CanceledByUser));
							break;
						case "IncompleteSourceData":
							reportPage_InfoBlock.SetPackageBuildCompleteAbnormallyState((Application.Current as App).Localizer.TranslateString(Properties.Resources.Mess_IncompleteSourceData));
							break;
						case "UnsupportedKSInvisibleVersion":
							reportPage_InfoBlock.SetPackageBuildCompleteAbnormallyState((Application.Current as App).Localizer.TranslateString(Properties.Resources.Mess_UnsupportedKSInvisibleVersion));
							break;
						case "ksInvisible.exe is not found":
							reportPage_InfoBlock.SetPackageBuildCompleteAbnormallyState((Application.Current as App).Localizer.TranslateString(Properties.Resources.Mess_KSInvisibleIsNotFound));
							break;
						case "ksInvisible.exe start failure":
							reportPage_InfoBlock.SetPackageBuildCompleteAbnormallyState((Application.Current as App).Localizer.TranslateString(Properties.Resources.Mess_KSInvisibleStartFailure));
							break;
						case "PackageFileNameLength_TooBig":
							reportPage_InfoBlock.SetPackageBuildCompleteAbnormallyState((Application.Current as App).Localizer.TranslateString(Properties.Resources.Mess_PackageFileNameLength_TooBig));
							break;
						default:
							reportPage_InfoBlock.SetPackageBuildCompleteAbnormallyState(xmlBuildState.Root.Element("str_What").Value);
							break;
					}
					break;
				// The remaining wait time arrives as text after CancelAsync; once this wait state
				// is set, UserCancelOn_CanExecute disables further cancel requests.
				case "BackgroundKDPackageBuilder_cancel_build_start":
					processPage_InfoBlock.SetCancellingWaitState(xmlBuildState.Root.Element("uint_remaining_time").Value);
					break;
				case "BackgroundKDPackageBuilder_cancel_build_wait":
					processPage_InfoBlock.ChangeWaitingTime(xmlBuildState.Root.Element("uint_remaining_time").Value);
					break;
			}
		}

		private void BackgroundBuilder_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// When the worker raises an error, its message is shown only if it is not blank, and
			// the log button is hidden. Otherwise the log button is shown and the report block
			// keeps whatever the progress messages set.
			processPage_InfoBlock.Reset();
			if (e.Error != null)
			{
				if (!string.IsNullOrWhiteSpace(e.Error.Message))
					reportPage_InfoBlock.SetPackageBuildCompleteAbnormallyState(e.Error.Message);
				openKDPackageBuilderLogButton.Visibility = System.Windows.Visibility.Collapsed;
			}
			else
				openKDPackageBuilderLogButton.Visibility = System.Windows.Visibility.Visible;

			TabControl.SelectedIndex = (int)TabPageIndex.REPORT;
			RestoreWindow();
		}
		#endregion

		#region AddMainKDocPathname commands handlers
		private void AddMainKDocPathname_Execute(object sender, ExecutedRoutedEventArgs e)
		{
			var dlg = new OpenFileDialog();
			dlg.CheckFileExists = true;
			dlg.CheckPathExists = true;
			dlg.FileName = String.Empty;
			// The filter index is restored from settings and written back after a successful
			// choice, so the last chosen document type is preselected next time.
			dlg.FilterIndex = KDPackageBuilder_MainApp.Properties.Settings.Default.Index_LastKDocTypeFilter;
			// Filter_KDocs is the caption; the patterns come from KDocExtension: all documents first,
			// then one entry per document type.
			var patterns = Settings.Default.KDocExtension.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries).Select(ext => "*." + ext).ToArray();
			// For example, a KDocExtension of ".a.b" gives patterns "*.a" and "*.b" and the filter
			// "caption|*.a;*.b|*.a|*.a|*.b|*.b".
			dlg.Filter = (Application.Current as App).Localizer.TranslateString(Properties.Resources.Filter_KDocs) + "|" + string.Join(";", patterns)
				+ string.Concat(patterns.Select(pattern => "|" + pattern + "|" + pattern));
			if (dlg.ShowDialog(this) == true)
			{
				// The file is added only if it still exists when the dialog closes.
				if (File.Exists(dlg.FileName))
					mainKDocsListBox.Add(dlg.FileName);
				KDPackageBuilder_MainApp.Properties.Settings.Default.Index_LastKDocTypeFilter = dlg.FilterIndex;
			}
		}
		#endregion

		#region ChoiceFolderForSearch and ImportFoldersForSearchFromMainKDocs commands handlers
		private void ChoiceFolderForSearch_Execute(object sender, ExecutedRoutedEventArgs e)
		{
			var folderBrowserClrWrapper = new FolderBrowserClrWrapper();
			// The folder browser is given this window's native handle as its owner and starts at
			// the last added folder, or at the user's documents folder when there is none.
			var hwndSource = (HwndSource)HwndSource.FromVisual(this);
			string pathname = folderBrowserClrWrapper.SelectFolderPathname(hwndSource.Handle, foldersForSearchListBox.LastPathname ?? Environment.GetFolderPath(Environment.SpecialFolder.Personal), (Application.Current as App).Localizer.TranslateString(Properties.Resources.FoderBrowserDescription));
			// An empty result, as when the dialog is dismissed, adds nothing.
			if (!string.IsNullOrEmpty(pathname))
				foldersForSearchListBox.Add(pathname);
		}

		private void ImportFoldersForSearchFromMainKDocs_Execute(object sender, ExecutedRoutedEventArgs e)
		{
			// Adds the parent folder of every main document path.
			foreach (var pathname in mainKDocsListBox)
				foldersForSearchListBox.Add(Path.GetDirectoryName(pathname));
		}

		private void ImportFoldersForSearchFromMainKDocs_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			// Enabled only on the config tab when at least one main document is listed; the null
			// check covers the list control not yet being assigned.
			e.CanExecute = mainKDocsListBox != null && !mainKDocsListBox.IsEmpty && TabControl.SelectedIndex == (int)TabPageIndex.CONFIG;
		}
		#endregion

		#region ChoicePackageFolder command handler
		private void ChoicePackageFolder_Execute(object sender, ExecutedRoutedEventArgs e)
		{
			var choisePackageFolderDlg = new ShlWApi.FolderBrowserClrWrapper();
			var hwndSource = (HwndSource)HwndSource.FromVisual(this);
			// Starts browsing at the folder currently typed, or at the user's documents folder
			// when the text is empty.
			string pathname = choisePackageFolderDlg.SelectFolderPathname(hwndSource.Handle, packageFolderComboBox.Text.Length == 0 ? Environment.GetFolderPath(Environment.SpecialFolder.Personal) : packageFolderComboBox.Text, (Application.Current as App).Localizer.TranslateString(Properties.Resources.FoderBrowserDescription));
			// The combo box text changes only when the folders list reports that it accepted the
			// path.
			if (KDPackageBuilder_MainApp.Properties.Settings.Default.PackageFoldersList.Add(pathname))
				packageFolderComboBox.Text = pathname;
			packageFolderComboBox.Items.SortDescriptions.Add(new SortDescription("", ListSortDirection.Ascending)); 
		}
		#endregion

		private void Close_Execute(object sender, ExecutedRoutedEventArgs e)
		{
			this.Close();
		}

		private void PackageFilenameStructure_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Both controls are checked because the handler can run before either field has been
			// assigned.
			if (packageFilenameStructure != null && packageFilenameDelimiter != null)
			{
				// The selected position is compared directly with the enum's numeric values. With
				// items in enum order, the delimiter appears only for positions past Title, and
				// the rename checkbox is collapsed only for the SrcFilename position.
				packageFilenameDelimiter.Visibility = packageFilenameStructure.SelectedIndex > (int)KDocFilenameStructure.TypeId.Title
					? Visibility.Visible : Visibility.Hidden;
				enableRenameExternalKDocCheckBox.Visibility = packageFilenameStructure.SelectedIndex != (int)KDocFilenameStructure.TypeId.SrcFilename ?
					Visibility.Visible : Visibility.Collapsed;
			}
		}

		#region MainPageCommand handler
		private void MainPageCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			// Main page commands are enabled only on the config tab.
			e.CanExecute = (TabControl.SelectedIndex == (int)TabPageIndex.CONFIG);
		}
		#endregion

		#region Builder job data

		private void PrepareBuilderJobData()
		{
			KDPackageBuilder_MainApp.Properties.Settings.Default.BuildParameters.KDPackageSettings.PackageFolderPathname = packageFolderComboBox.Text;
			// Each set is cleared and refilled so a run reflects only the current lists, not those
			// of an earlier build.
			KDPackageBuilder_MainApp.Properties.Settings.Default.BuildParameters.MainKDocsPathnamesSet.Clear();
			foreach (var mdPth in mainKDocsListBox)
				KDPackageBuilder_MainApp.Properties.Settings.Default.BuildParameters.MainKDocsPathnamesSet.Add(mdPth);
			
			KDPackageBuilder_MainApp.Properties.Settings.Default.BuildParameters.FoldersForSearchSet.Clear();
			// Without document search, FoldersForSearchSet stays empty. With the main-folders
			// option, folders are derived from MainKDocsPathnamesSet, which is why that set must
			// be filled first. Otherwise the custom list is used.
			if (searchKDocsCheckBox.IsChecked.Value)
			{
				if (onlySearchInMainKDocsFoldersRadioButton.IsChecked.Value)
					KDPackageBuilder_MainApp.Properties.Settings.Default.BuildParameters.FoldersForSearchSet.AddFoldersFromPathnames(KDPackageBuilder_MainApp.Properties.Settings.Default.BuildParameters.MainKDocsPathnamesSet);
				else
				{
					foreach (var searchPth in foldersForSearchListBox)
						KDPackageBuilder_MainApp.Properties.Settings.Default.BuildParameters.FoldersForSearchSet.Add(searchPth);
				}
			}

			KDPackageBuilder_MainApp.Properties.Settings.Default.BuildParameters.KDPackageSettings.KDocFilenameStructureDelimiter = (string)packageFilenameDelimiter.SelectedItem;
			if (packageFilenameStructure.SelectedIndex >= 0)
				KDPackageBuilder_MainApp.Properties.Settings.Default.BuildParameters.KDPackageSettings.KDocFilenameStructureType = _packageFilenameStructureTypesIndexes[packageFilenameStructure.SelectedIndex];

			// Tracer flags come from the help menu, so command-line and debug-menu choices reach
			// the builder.
			KDPackageBuilder_MainApp.Properties.Settings.Default.BuildParameters.EnableTracer = mainHelpMenu.EnableTracer;
			KDPackageBuilder_MainApp.Properties.Settings.Default.BuildParameters.TraceBufferingMode = mainHelpMenu.EnableTraceBufferingMode;
		}

		private void SaveBuilderJobData(object sender, ExecutedRoutedEventArgs e)
		{
			// Parameters are refreshed from the UI first, so the saved XML matches what a build
			// would use now.
			PrepareBuilderJobData();
			var dlg = new SaveFileDialog();
			dlg.FileName = "KDPackageBuilderSrcData";
			dlg.DefaultExt = ".xml";
			dlg.FileName = "";
			// The dialog opens in the package folder if it exists, otherwise in the user's
			// documents folder.
			dlg.InitialDirectory = (!Directory.Exists(KDPackageBuilder_MainApp.Properties.Settings.Default.BuildParameters.KDPackageSettings.PackageFolderPathname)) ? Environment.GetFolderPath(Environment.SpecialFolder.Personal) : KDPackageBuilder_MainApp.Properties.Settings.Default.BuildParameters.KDPackageSettings.PackageFolderPathname;
			dlg.FilterIndex = KDPackageBuilder_MainApp.Properties.Settings.Default.Index_LastKDocTypeFilter;
			dlg.Filter = "Xml documents (.xml)|*.xml";
			if (dlg.ShowDialog(this) == true)
				KDPackageBuilder_MainApp.Properties.Settings.Default.BuildParameters.ToXml().Save(dlg.FileName);
		}
		#endregion

		#region BuildKDPackage command handler
		private void BuildKDPackage_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			// A build needs at least one main document, a non-empty package folder text and the
			// config tab.
			e.CanExecute = !mainKDocsListBox.IsEmpty && !(packageFolderComboBox.Text.Length == 0) && TabControl.SelectedIndex == (int)TabPageIndex.CONFIG;
		}

		private void BuildKDPackage_Execute(object sender, ExecutedRoutedEventArgs e)
		{
			string packageFolderPathname = packageFolderComboBox.Text;
			// The folder is recorded in the saved list and as the last folder before the prompt
			// below, so both are kept even if the user declines to continue.
			Settings.Default.PackageFoldersList.Remove(packageFolderPathname);
			Settings.Default.PackageFoldersList.Add(packageFolderPathname);
			packageFolderComboBox.Text = packageFolderPathname;
			Settings.Default.LastPackageFolder = packageFolderPathname;

			// The question is asked only when the warning checkbox is ticked and the folder exists
			// and contains any file or subfolder at any depth; answering No ends the command
			// before any build state changes.
			if (emptyFolderWarningCheckBox.IsChecked.Value && Directory.Exists(packageFolderComboBox.Text) && Directory.EnumerateFileSystemEntries(packageFolderComboBox.Text, "*", SearchOption.AllDirectories).Any() &&
			    MessageBoxResult.No == MessageBox.Show((Application.Current as App).Localizer.TranslateString(Properties.Resources.Query_PackageFolderNotEmpty), Title, MessageBoxButton.YesNo, MessageBoxImage.Question))
				return;

			PrepareBuilderJobData();

			// Counters and both info blocks are reset before the state tab is shown, so values
			// from an earlier run never appear; the archiving row is shown only when archiving is
			// enabled.
			_numberOfTestedKDocs = 0;
			processPage_InfoBlock.Reset();
			processPage_InfoBlock.ShowArchivingRow = Settings.Default.BuildParameters.EnableArchiving;
			reportPage_InfoBlock.Reset();

			TabControl.SelectedIndex = (int)TabPageIndex.STATE;
			// The builder receives the shared BuildParameters object just filled by
			// PrepareBuilderJobData.
			_backgroundBuilder.RunWorkerAsync(Settings.Default.BuildParameters, _builderSettings, _enableUITester);
		}
		#endregion

		private void UserCancelOn_Execute(object sender, RoutedEventArgs e)
		{
			// This only requests cancellation; the builder then reports the cancel wait messages
			// handled in ProgressChanged.
			_backgroundBuilder.CancelAsync();
		}

		private void UserCancelOn_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			// Cancel is disabled once the cancelling wait state is shown, so it cannot be
			// requested twice.
			e.CanExecute = !processPage_InfoBlock.IsCancellingWaitState();
		}

		private void CreateNewKDPackage_Click(object sender, RoutedEventArgs e)
		{
			// Starts over with empty document and search-folder lists, reselects the last folder
			// if it still exists, prunes missing folders and returns to the config tab.
			mainKDocsListBox.Clear();
			foldersForSearchListBox.Clear();
			packageFolderComboBox.SelectedIndex = (Settings.Default.LastPackageFolder.Length > 0 && Directory.Exists(Settings.Default.LastPackageFolder))
				? packageFolderComboBox.Items.IndexOf(Settings.Default.LastPackageFolder) : -1;
			Settings.Default.PackageFoldersList.RemoveNonExistsFolder();
			TabControl.SelectedIndex = (int)TabPageIndex.CONFIG;
			UpdateLayout();
		}

		private void RepeatKDPackageBuilt_Click(object sender, RoutedEventArgs e)
		{
			// Same as starting a new package, except that the document and search-folder lists are
			// kept for another run.
			packageFolderComboBox.SelectedIndex = (Settings.Default.LastPackageFolder.Length > 0 && Directory.Exists(Settings.Default.LastPackageFolder))
				? packageFolderComboBox.Items.IndexOf(Settings.Default.LastPackageFolder) : -1;
			Settings.Default.PackageFoldersList.RemoveNonExistsFolder();
			TabControl.SelectedIndex = (int) TabPageIndex.CONFIG;
			UpdateLayout();
		}

		private void OpenPackageFolderButton_Click(object sender, RoutedEventArgs e)
		{
			// Opens the last package folder in Explorer, quoting the path so spaces survive;
			// otherwise the {FOLDERNAME} placeholder in the localized message is replaced by the
			// quoted path.
			if (Directory.Exists(Settings.Default.LastPackageFolder))
				Process.Start("explorer", "\"" + Settings.Default.LastPackageFolder + "\"");
			else
				MessageBox.Show( (Application.Current as App).Localizer.TranslateString(Properties.Resources.Mess_FolderNotFound).Replace("{FOLDERNAME}", "\"" + Settings.Default.LastPackageFolder + "\""), Title, MessageBoxButton.OK, MessageBoxImage.Error);
		}

		private void OpenKDPackageBuilderLog_Click(object sender, RoutedEventArgs e)
		{
			// The report path is taken from the builder; a missing file gives an error with
			// {FILENAME} replaced by the quoted path.
			var htmlReportPathname = _backgroundBuilder.HtmlReportPathname;
			if (File.Exists(htmlReportPathname))
				Process.Start("explorer", "\"" + htmlReportPathname + "\"");
			else
				MessageBox.Show((Application.Current as App).Localizer.TranslateString(Properties.Resources.Mess_FileNotFound).Replace("{FILENAME}", "\"" + htmlReportPathname + "\""), Title, MessageBoxButton.OK, MessageBoxImage.Error);
		}
	}
}
