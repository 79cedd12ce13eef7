/*
 * Hosts the start page, layout presenter, document preview and UI-customizing presenter, and
 * switches among them whenever the layout manager reports a new data context. On load it takes the
 * layout manager and main menu from the hosting ChromeWindow, builds the viewer or full start
 * page, binds message feeds and global search, then subscribes to the manager's context-change and
 * docking-hub-release events. Unload removes both subscriptions. Each context change refreshes
 * layout data, rebinds data sources, sets panel and window-button visibility for the mode, then
 * notifies the manager.
 */
using System.Windows;
using System.Windows.Controls;
using GuiElements.ApplicationModels;
using GuiElements.Common.Models;
using GuiElements.GuiSettings;
using GuiElements.LayoutManager;
using GuiElements.UIControls;

namespace GuiMainWindow
{
	/// <summary>
	/// Provider of all child controls that might be used within all the kinds of contexts.
	/// </summary>
	internal partial class ContextPresenter : UserControl
	{
		/// <summary>
		/// Null until Loaded runs; the methods using it are only reached through events subscribed
		/// in Loaded.
		/// </summary>
		private LayoutManager _layoutManager;
		private Menu _mainMenu;
		
		/// <summary>
		/// Default constructor.
		/// </summary>
		public ContextPresenter()
		{
			InitializeComponent();

			// Loaded can fire more than once in WPF, so subscriptions live in Loaded and are
			// removed in Unloaded to keep exactly one handler per attachment.
			this.Loaded += ContextPresenter_Loaded;
			this.Unloaded += ContextPresenter_Unloaded;
		}
		
		public LayoutPresenter LayoutPresenter
		{
			get { return _layoutPresenter; }
		}

		public DocumentPreview DocumentPreview
		{
			get { return _documentPreview; }
		}

		public ContentControl StartPageInstance
		{
			get { return _startPageInstance; }
		}

		public UICustomizingPresenter UICustomizingPresenter
		{
			get { return _uiCustomizePresenter; }
		}
		
		#region Methods
		
		/// <summary>
		/// Start page content is null before Loaded, so it is skipped then; the cast uses the same
		/// IsViewerVersion test that chose the type in Loaded.
		/// </summary>
		internal void AdoptProgressBarPlaceholder(Visibility visibility)
		{
			if (this.StartPageInstance.Content != null)
			{
				if (ProductInfo.IsViewerVersion)
				{
					(this.StartPageInstance.Content as StartPageViewer).AdoptProgressBarPlaceholder(visibility);
				}
				else
				{
					(this.StartPageInstance.Content as StartPage).AdoptProgressBarPlaceholder(visibility);
				}
				
			}
			
			this.LayoutPresenter.AdoptProgressBarPlaceholder(visibility);
		}
		
		private void SetContextMode(DataContext currentContext)
		{
			// Assumes the host window is a ChromeWindow; its buttons are used below without a null
			// check.
			var window = Window.GetWindow(this) as ChromeWindow;
			
			// The docking hub is set for every mode before the mode-specific switch.
			_layoutPresenter.SetDockingHub(currentContext);

			switch (currentContext.DataContextMode)
			{
				// Designer shows the start page and turns the document tabs' home button on.
				case DataContextModeEnum.Designer:
					_layoutPresenter.IsLayoutAvailable = false;
					_startPageInstance.Visibility = Visibility.Visible;
					_documentPreview.Visibility = Visibility.Collapsed;
					window.GlobalSearch.Visibility = Visibility.Visible;
					window.WorkAreaMaximizationButton.Visibility = Visibility.Collapsed;
					window.UiModeButton.Visibility = Visibility.Visible;
					_uiCustomizePresenter.Visibility = Visibility.Collapsed;
					_documentTabs.SwitchHomeButtonState(true);
					break;
				// The layout presenter's ribbon and work area become the manager's targets, and
				// overlays are aligned after visibility changes.
				case DataContextModeEnum.MultiPurpose:
					_layoutPresenter.IsLayoutAvailable = true;
					_layoutManager.Ribbon = _layoutPresenter.Ribbon;
					_layoutManager.WorkareaWindow = _layoutPresenter.WorkareaWindow;
					_startPageInstance.Visibility = Visibility.Collapsed;
					_documentPreview.Visibility = Visibility.Collapsed;
					window.GlobalSearch.Visibility = Visibility.Visible;
					window.WorkAreaMaximizationButton.Visibility = Visibility.Visible;
					window.UiModeButton.Visibility = Visibility.Visible;
					_uiCustomizePresenter.Visibility = Visibility.Collapsed;
					_documentTabs.SwitchHomeButtonState(false);
					_layoutPresenter.AlignOverlays();
					break;
				// Only the work area is redirected to the preview; the ribbon and the home button
				// state keep their previous values.
				case DataContextModeEnum.Runtime:
					_layoutPresenter.IsLayoutAvailable = false;
					_documentPreview.Visibility = Visibility.Visible;
					_layoutManager.WorkareaWindow = _documentPreview.WorkareaWindow;
					_startPageInstance.Visibility = Visibility.Collapsed;
					window.GlobalSearch.Visibility = Visibility.Visible;
					window.WorkAreaMaximizationButton.Visibility = Visibility.Collapsed;
					window.UiModeButton.Visibility = Visibility.Visible;
					_uiCustomizePresenter.Visibility = Visibility.Collapsed;
					_documentPreview.AlignOverlays();
					break;
				// The customizing presenter supplies the ribbon and both hubs, and every
				// window-level button is hidden.
				case DataContextModeEnum.UiCustomizing:
					_layoutPresenter.IsLayoutAvailable = false;
					_layoutManager.Ribbon = _uiCustomizePresenter.Ribbon;
					_layoutManager.LeftHub = _uiCustomizePresenter.LeftHub;
					_layoutManager.RightHub = _uiCustomizePresenter.RightHub;
					_uiCustomizePresenter.Visibility = Visibility.Visible;
					_documentPreview.Visibility = Visibility.Collapsed;
					_startPageInstance.Visibility = Visibility.Collapsed;
					window.GlobalSearch.Visibility = Visibility.Collapsed;
					window.WorkAreaMaximizationButton.Visibility = Visibility.Collapsed;
					window.UiModeButton.Visibility = Visibility.Collapsed;
					break;
				// Any other mode hides all panels and window buttons.
				default:
					_layoutPresenter.IsLayoutAvailable = false;
					_startPageInstance.Visibility = Visibility.Collapsed;
					_documentPreview.Visibility = Visibility.Collapsed;
					window.GlobalSearch.Visibility = Visibility.Collapsed;
					window.WorkAreaMaximizationButton.Visibility = Visibility.Collapsed;
					window.UiModeButton.Visibility = Visibility.Collapsed;
					_uiCustomizePresenter.Visibility = Visibility.Collapsed;
					_documentTabs.SwitchHomeButtonState(false);
					break;
			}
		}

		/// <summary>
		/// Document tabs bind only in MultiPurpose and Designer, the parameters panel and preview
		/// toolbar only in Runtime; the main menu rebinds in every mode.
		/// </summary>
		private void AssignDataSources(DataContext dc)
		{
			if (dc.DataContextMode == DataContextModeEnum.MultiPurpose
				|| dc.DataContextMode == DataContextModeEnum.Designer)
			{
				_documentTabs.DataContext = dc.OpenDocumentsModel(_layoutManager.Id);
			}

			_mainMenu.ItemsSource = ((MenuModel) dc.MainMenuModel).MenuItems;
			
			if (dc.DataContextMode == DataContextModeEnum.Runtime)
			{
				_documentPreview.GroupHost.DataContext = dc.ParametersPanelModel;
				_documentPreview.ToolBar.DataContext = dc.DocumentPreviewToolBar;
			}
		}
		
		#endregion
		
		#region Event handlers

		private void ContextPresenter_Loaded(object sender, RoutedEventArgs e)
		{
			var window = Window.GetWindow(this) as ChromeWindow;
			_layoutManager = window.WindowLayoutManager;
			_mainMenu = window.MainMenu;
			
			var currentContext = _layoutManager.CurrentDataContext;
			_mainMenu.ItemsSource = ((MenuModel) currentContext.MainMenuModel).MenuItems;

			// The viewer start page gets no document types model.
			if (ProductInfo.IsViewerVersion)
			{
				var startPage = new StartPageViewer();
				startPage.InitModels(currentContext.RecentDocumentsModel,
					currentContext.TutorialModel.StartPageItems.MenuItems);

				startPage.MessageFeed.DataContext = MessageFeedModel.Model(_layoutManager.Id);
				
				_startPageInstance.Content = startPage;
			}
			else
			{
				var startPage = new StartPage();
				startPage.InitModels(currentContext.RecentDocumentsModel, currentContext.DocumentTypesModel,
					currentContext.TutorialModel.StartPageItems.MenuItems);

				startPage.MessageFeed.DataContext = MessageFeedModel.Model(_layoutManager.Id);
				
				_startPageInstance.Content = startPage;
			}

			// All message feeds bind to the model returned for the same manager Id.
			_uiCustomizePresenter.MessageFeed.DataContext = MessageFeedModel.Model(_layoutManager.Id);

			window.GlobalSearch.DataContext = currentContext.CommandSearchModel(_layoutManager.Id);
			
			_documentPreview.LayoutManager = _layoutManager;
			// Loaded never calls SetContextMode; panel visibility changes only when the manager
			// raises this event.
			_layoutManager.DataContextChanged += OnCurrentDataContextChanged;
			
			_layoutManager.ReleaseDockingHubRequest += OnReleaseDockingHub;
		}

		private void ContextPresenter_Unloaded(object sender, RoutedEventArgs e)
		{
			_layoutManager.DataContextChanged -= OnCurrentDataContextChanged;
			_layoutManager.ReleaseDockingHubRequest -= OnReleaseDockingHub;
		}

		/// <summary>
		/// Order matters: SetContextMode reassigns the manager's Ribbon, WorkareaWindow and hubs
		/// before OnCurrentContextChanged runs, so the manager sees the new targets.
		/// </summary>
		private void OnCurrentDataContextChanged(DataContext currentContext)
		{
			_layoutManager.UpdateLayoutData();
			AssignDataSources(currentContext);
			SetContextMode(currentContext);
			_layoutManager.OnCurrentContextChanged(currentContext);
		}
		
		/// <summary>
		/// Counterpart to SetDockingHub; drops the hub registered for the given context id.
		/// </summary>
		private void OnReleaseDockingHub(int contextId)
		{
			_layoutPresenter.RemoveDockingHub(contextId);
		}

		#endregion
	}
}
