/*
 * Builds the view model of a parameter/property panel: top-level groups with nested subgroups and
 * controls, a toolbar, a status hint, a menu, a progress bar and a layout identity. Parameters
 * stream in through AddParameter, which keeps a stack of open groups. Properties are queued with
 * AddProperty and placed by FillProperties, either at once or a few per timer tick. Clear stores
 * each group's expanded state in static dictionaries shared by every instance, and RestoreGroups
 * reapplies them. The static Serialize writes those dictionaries to an XML file, and the
 * constructor loads them once per process.
 */
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.Common.Serialization;
using GuiElements.Commands;
using GuiElements.LayoutManager;
using GuiElements.Panels;
using GuiElements.Panels.Model;
using GuiElements.ToolBarElements;
using GuiResources;
using GuiSettings = GuiElements.GuiSettings;
// ReSharper disable LocalizableElement
using Debug = GuiUtils.Debug;
using I = GuiElements.Properties.Internal;
using L = GuiElements.Localization.Provider;
using Ld = GuiElements.Properties.Dialogs;
using R = GuiElements.Properties.Resources;
using MenuItem = GuiElements.Common.Models.MenuItem;
using Separator = GuiElements.Common.Models.Separator;

using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml;
using System.Xml.Serialization;

using GuiUtils.Test;


namespace GuiElements.ApplicationModels
{
	/// <summary>
	/// One instance serves either the main process panel or a custom parameter panel
	/// (IsCustomParamPanel), and several members switch behaviour on that flag.
	/// </summary>
	public class GroupsPanelModel : BaseModel, IProcessPanel, ILayoutObjectLateral, ILayoutObject, IMenuProvider, IStatusMessageProvider, ISuspendableEvent
	{
		#region Имя колбэка, проверяющего видимость панели
		/// <summary>
		/// Each delegate in the invocation list is asked separately by IsVisible; a null value
		/// makes the panel report not visible.
		/// </summary>
		public CheckVisibilityDelegate RequestVisibilityCheck;
		#endregion

		#region Параметры настроек раскрытия групп параметров
		/// <summary>
		/// XML names used by Serialize and Deserialize(string); the element and attribute strings
		/// must match on both sides or saved states are lost on reload.
		/// </summary>
		private static readonly string _XML_ROOT = "ParameterPanelGroups";	// Параметры состояния групп параметров в панели параметров
		private static readonly string _XML_KIND = "Kind";					// Вид группы (kind="Geometry")
		private static readonly string _XML_GROUP = "CreateGroup";			// Идентификатор группы (CreateGroup = 5, CreateGroup=65535(0xFFFF))
		private static readonly string _XML_ID = "ID";						// Идентификатор группы или вида
		private static readonly string _XML_IS_EXPANDED = "IsExpanded";		// Признак развернутости группы
		/// <summary>
		/// Static, so the map is shared by all panels; set from the Kind elements of the config and
		/// updated by StoreGroupStates.
		/// </summary>
		private static Dictionary<string, bool> _kindIsExpandedMap;			// Запоминает развернутость ВСЕХ групп ОДНОГО ВИДА, ключом является идентификатор Kind группы
		/// <summary>
		/// Group Id to kind name; a group found here takes its state from _kindIsExpandedMap, not
		/// from _groupIsExpandedMap.
		/// </summary>
		private static Dictionary<uint, string> _groupKindMap;				// Запоминает ВИД указанных групп, ключом является идентификатор Id группы
		[MemoryDrifting(AllowedCount = 5)]
		private static Dictionary<uint, bool> _groupIsExpandedMap;			// Запоминает развернутость указанных групп, ключом является идентификатор Id группы
		/// <summary>
		/// Static guard that makes the parameterless Deserialize read the files only once;
		/// Serialize resets it to force a reload check.
		/// </summary>
		private static bool _isGroupStatesCached;							// Признак того, что в памяти находится состояние групп параметров
		#endregion

		#region Idenet in panel ~ Atributs
		private string _header;
		private string _icon;
		private FontFamily _iconFont;
		/// <summary>
		/// Breadcrumb of nested process names; the top of the stack is the innermost step, and more
		/// than one entry means a subprocess.
		/// </summary>
		private readonly Stack<string> _descriptionStack;

		protected PanelToolBarModel   _panelToolBarModel;
		/// <summary>
		/// Top-level groups bound to the view; subgroups and controls live inside these.
		/// </summary>
		private readonly ObservableCollection<GroupModel> _items;
		/// <summary>
		/// Groups still open while AddParameter receives items; the bottom entry is the current
		/// top-level group and the top entry is where new controls go.
		/// </summary>
		private readonly Stack<GroupModel>             _currentGroup;
		private string _statusMessage;
		private bool _isStatusMessageVisible;

		private bool _isSubProcess;

		private readonly GroupPanelMenuItem _menuIsStatusMessageVisible;
		private readonly ObservableCollection<MenuItem> _menuItems;
		/// <summary>
		/// Default check states keyed by menu Command.WParam; only the hint item is ever added, so
		/// RestoreDefaultSettings resets only that entry.
		/// </summary>
		private readonly Dictionary<uint, bool> _defaultSettings;
		protected readonly ObservableItemsCollection<StateAwareModel> _toolBarItems;
		private readonly PredefinedInputNavigator _predefinedInputNavigator;
		public bool ForceMonochrome { get; } = true;
		#endregion

		#region Состояние регистрации

		/// <summary>
		/// The constructor sets no value for this field; its initializer supplies the starting
		/// basement model.
		/// </summary>
		private ParamsBasementModel _basement = new ParamsBasementModel();
		public GroupsPanelModel(bool isCustomParamPanel)
		{
			IsCustomParamPanel = isCustomParamPanel;
			_items = new ObservableCollection<GroupModel>();
			_currentGroup = new Stack<GroupModel>();
			_descriptionStack = new Stack<string>();
			// Picks one of two glyph code points depending on the panel kind; IconFont supplies
			// the font that renders it.
			_icon = char.ConvertFromUtf32(isCustomParamPanel ? 0xecff : 0xea21);
			_iconFont = Application.Current.Resources["GlyphDefaultFont"] as FontFamily;
			_predefinedInputNavigator = new PredefinedInputNavigator();

			layoutObjectID = "LOBJ_PROCESS_PANEL";
			// A custom panel gets an undefined tab index, while the main panel takes its index
			// from the ledger entry for "LOBJ_PROCESS_PANEL".
			_defaultLayoutParameters = new LayoutParameters
			{
				LayoutDockModern = LayoutDockEnum.LeftHub,
				HubIndexModern = 0,
				StrandIndexModern = 0,
				TabIndexModern = isCustomParamPanel ? LayoutParameters.UndefinedTabIndex : LayoutObjectsIdLedger.GetTabIndexForObj(layoutObjectID)
			};
			_customLayoutParameters = new LayoutParameters();
			// Custom parameters start as the same object as the defaults, as the
			// DefaultLayoutParameters setter also does.
			_customLayoutParameters = _defaultLayoutParameters;

			_isStatusMessageVisible = true;

			_menuIsStatusMessageVisible = new GroupPanelMenuItem
				{
					Command = new WpfCommandParams(_MENU_SHOW_HINT, 0),
					Text = L.Utils.LocText(R.Menu_ProcessPanel_ShowHint),
					CheckStyle = MenuItemStyleEnum.Checkable,
					IsChecked = _isStatusMessageVisible
				};
			// Toggling this menu item drives _isStatusMessageVisible and raises SettingChanged
			// (see MenuIsStatusMessageVisible_PropertyChanged).
			_menuIsStatusMessageVisible.PropertyChanged += MenuIsStatusMessageVisible_PropertyChanged;

			_menuItems = new ObservableCollection<MenuItem> { _menuIsStatusMessageVisible };

			// Records the hint item's initial checked state (true) under its WParam, which is
			// _MENU_SHOW_HINT.
			_defaultSettings = new Dictionary<uint, bool> { { _menuIsStatusMessageVisible.Command.WParam, _menuIsStatusMessageVisible.IsChecked } };

			_toolBarItems = new ObservableItemsCollection<StateAwareModel>();
			_showToolBarStack = new Stack<bool>();
			HelpButtonCommand = new CommandParams(273/*idicHelp*/, 57670/*eglKP_HELP_32*/, 0, "Braverio", MessageTargetEnum.window);
			_showHelpButton = false;
			_showHelpButtonStack = new Stack<bool>();
			IsAvailable = true;
			IsCustomAvailability = false;

			_treeButtonCommand = new FontButtonModel();
			_showTreeButton = false;
            _propertySelectedObjectsComboBox = new ToolBarTextBoxModel
            {
                Visibility = Visibility.Collapsed,
                IsReadOnly = true
            };
            _braverioEventHandler = IntPtr.Zero;

			_lockSettingChangedNotification = false;
			// Loads the shared group-state dictionaries from disk on the first construction only;
			// later instances return at once because _isGroupStatesCached is set.
			Deserialize();
		}
		#endregion

		#region Интерфейс данных
		public string Icon
		{
			get => _icon;
			set
			{
				if (_icon != value)
				{
					_icon = value;
					NotifyPropertyChanged(nameof(Icon));
				}
			}
		}

		public FontFamily IconFont
		{
			get => _iconFont;
			set
			{
				if (_iconFont != value)
				{
					_iconFont = value;
					NotifyPropertyChanged(nameof(IconFont));
				}
			}
		}

		public int ProcessId
		{
			get => _processId;

			set
			{
				if (value != _processId)
				{
					_processId = value;
					NotifyPropertyChanged("ProcessId");
				}
			}
		}

		/// <summary>
		/// Stored only; nothing in this class reads it.
		/// </summary>
		public IntPtr BraverioEventHandler
        {
            get => _braverioEventHandler;

            set => _braverioEventHandler = value;
        }

		private int _processId = -1;

		public bool IsCustomParamPanel
		{
			get => _isCustomParamPanel;
			set => _isCustomParamPanel = value;
		}

		public PredefinedInputNavigator PredefinedInputNavigator
		{
			get { return _predefinedInputNavigator; }
		}

		public string Header
		{
			get { return _header; }
			set
			{
				if (value != _header)
				{
					_header = value;
					NotifyPropertyChanged("Header");
				}
			}
		}

		/// <summary>
		/// Joins the breadcrumb from outermost to innermost. The stack enumerates top-first and
		/// each later part is inserted in front. After pushes of "A", "B", "C" it reads "C", then
		/// "B &gt; C", then "A &gt; B &gt; C".
		/// </summary>
		public string Description
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				foreach (string part in _descriptionStack)
					if (sb.Length > 0)
					{
						sb.Insert(0, " > ");
						sb.Insert(0, part);
					}
					else
						sb.Append(part);

				return sb.ToString();
			}
			// Replaces the innermost part (pops it if present, then pushes the new value), so the
			// setter keeps the depth unchanged unless the stack was empty.
			set
			{
				if (_descriptionStack.Count > 0)
					_descriptionStack.Pop();
				PushDescriptionPart(value);
			}
		}

		public CommandParams HelpButtonCommand { get; private set; }

		private bool _showHelpButton;

		public bool ShowHelpButton
		{
			get => _showHelpButton;
			set
			{
				if (value != _showHelpButton)
				{
					_showHelpButton = value;
					NotifyPropertyChanged("ShowHelpButton");
					NotifyPropertyChanged("ShowSeparator");
				}
			}
		}

		private FontButtonModel _treeButtonCommand;
		public FontButtonModel TreeButtonModel
		{
			get { return _treeButtonCommand; }
			set
			{
				_treeButtonCommand = value;
				NotifyPropertyChanged("TreeButtonModel");
				NotifyPropertyChanged("ShowSeparator");
			}
		}

		private bool _showTreeButton;
		public bool ShowTreeButton
		{
			get => _showTreeButton;
			set
			{
				if (value != _showTreeButton)
				{
					_showTreeButton = value;
					NotifyPropertyChanged("ShowTreeButton");
					NotifyPropertyChanged("ShowSeparator");
				}
			}
		}

		/// <summary>
		/// Pushing a second fragment switches IsSubProcess on, and through that the toolbar's
		/// IsSubProcess; every push also logs the full breadcrumb.
		/// </summary>
		public void PushDescriptionPart(string descriptionFragment)
		{
			_descriptionStack.Push(descriptionFragment);
			NotifyPropertyChanged("Description");
			IsSubProcess = (_descriptionStack.Count > 1);

			Debug.Logger.Instance.Log(TraceEventType.Information,
				string.Format(I.LogInfo_ParamPanel_ProcessName, Description));
		}

		/// <summary>
		/// Popping an empty stack is ignored and raises no notification.
		/// </summary>
		public void PopDescriptionPart()
		{
			if (_descriptionStack.Count > 0)
			{
				_descriptionStack.Pop();
				NotifyPropertyChanged("Description");
				IsSubProcess = (_descriptionStack.Count > 1);
			}
		}

		public ObservableCollection<GroupModel> Items
		{
			get { return _items; }
		}

		public ObservableItemsCollection<StateAwareModel> ToolBarItems
		{
			get { return _toolBarItems; }
		}

		private bool _toolBarIsVisible = true;
		public bool ToolBarIsVisible
		{
			get { return _toolBarIsVisible; }
			set
			{
				if (_toolBarIsVisible != value)
				{
					_toolBarIsVisible = value;
					NotifyPropertyChanged("ToolBarIsVisible");
				}
			}
		}
		/// <summary>
		/// Flattens the Groups of each top-level item; GetIsExpanded, SetIsExpanded,
		/// StoreGroupStates and height storing all search this array.
		/// </summary>
		public GroupModel[] Groups
		{
			get
			{ return _items.SelectMany(n => n.Groups).ToArray(); }
		}

		private ToolBarTextBoxModel _propertySelectedObjectsComboBox;
		public ToolBarTextBoxModel PropertySelectedObjectsComboBox
		{
			get { return _propertySelectedObjectsComboBox; }
			set
			{
				_propertySelectedObjectsComboBox = value;
				NotifyPropertyChanged("PropertySelectedObjectsComboBox");
			}
		}

		/// <summary>
		/// Switching toolbars moves the two PropertyChanged subscriptions from the old model to the
		/// new one. It copies the current subprocess and document modes into the new model and
		/// hands its additional buttons to the quick panel. A null value also reaches
		/// SyncQuickPanelProcessAdditionalButtons, which clears the quick panel's buttons.
		/// </summary>
		public virtual PanelToolBarModel PanelToolBarModel
		{
			get { return _panelToolBarModel; }
			set
			{
				if (value != _panelToolBarModel)
				{
					if (_panelToolBarModel != null)
					{
						_panelToolBarModel.PropertyChanged -= Toolbar_PropertyChanged;
						if (_panelToolBarModel.ProcessAdditionalButtons != null)
							_panelToolBarModel.ProcessAdditionalButtons.PropertyChanged -= ToolbarAdditionalButtons_PropertyChanged;
					}
					_panelToolBarModel = value;
					if (_panelToolBarModel != null)
					{
						_panelToolBarModel.IsSubProcess = _isSubProcess;
						_panelToolBarModel.DisplaysDocumentMode = _displaysDocumentMode;
						_panelToolBarModel.PropertyChanged += Toolbar_PropertyChanged;
						if (_panelToolBarModel.ProcessAdditionalButtons != null)
							_panelToolBarModel.ProcessAdditionalButtons.PropertyChanged += ToolbarAdditionalButtons_PropertyChanged;
						NotifyPropertyChanged("ShowSeparator");
					}
					SyncQuickPanelProcessAdditionalButtons(_panelToolBarModel?.ProcessAdditionalButtons);
					NotifyPropertyChanged("PanelToolBarModel");
				}
			}
		}

		public ParamsBasementModel Basement
		{
			get { return _basement; }
			set
			{
				_basement = value;
				NotifyPropertyChanged(nameof(Basement));
			}
		}

		/// <summary>
		/// True when the help or tree button is shown, or when the toolbar has items, or when its
		/// additional Create or Stop button is visible; otherwise false, and also false when there
		/// is no toolbar.
		/// </summary>
		public bool ShowSeparator
		{
			get
			{
				bool result = false;

				if (ShowHelpButton || ShowTreeButton)
					result = true;
				else
					if (_panelToolBarModel != null)
					{
						if (_panelToolBarModel.Items.Count > 0)
							result = true;
						else
							if (_panelToolBarModel.ProcessAdditionalButtons != null)
							{
								if (_panelToolBarModel.ProcessAdditionalButtons.CreateButtonVisibility ||
									_panelToolBarModel.ProcessAdditionalButtons.StopButtonVisibility)
									result = true;
							}
					}

				return result;
			}
		}

		/// <summary>
		/// The text is kept while hidden but read as null. On show, the menu handler raises
		/// StatusMessage, so a message set while hidden then appears.
		/// </summary>
		public string StatusMessage
		{
			get
			{
				if (_isStatusMessageVisible)
					return _statusMessage;
				else
					return null;
			}
			set
			{
				if (value != _statusMessage)
				{
					_statusMessage = value;
					if (_isStatusMessageVisible)
						NotifyPropertyChanged("StatusMessage");
				}
			}
		}

		/// <summary>
		/// A new read-only wrapper is made on each read; it still reflects later changes to
		/// _menuItems.
		/// </summary>
		public ReadOnlyObservableCollection<MenuItem> MenuItems
		{
			get { return new ReadOnlyObservableCollection<MenuItem>(_menuItems); }
		}

		public bool IsCopyingProperty { get; set; }

		public bool IsSubProcess
		{
			get { return _isSubProcess; }
			set
			{
				if (value != _isSubProcess)
				{
					_isSubProcess = value;
					if (_panelToolBarModel != null)
						_panelToolBarModel.IsSubProcess = value;
					NotifyPropertyChanged("IsSubProcess");
				}
			}
		}

		private DisplaysDocumentModeEnum _displaysDocumentMode;
		public DisplaysDocumentModeEnum DisplaysDocumentMode
		{
			get { return _displaysDocumentMode; }
			set
			{
				if (value != _displaysDocumentMode)
				{
					_displaysDocumentMode = value;
					if (_panelToolBarModel != null)
						_panelToolBarModel.DisplaysDocumentMode = _displaysDocumentMode;
					NotifyPropertyChanged("DisplaysDocumentMode");
				}
			}
		}

		/// <summary>
		/// The delegates are called one by one because invoking the multicast delegate directly
		/// would return only the last handler's result. The first true answer stops the loop.
		/// </summary>
		public bool IsVisible
		{
			get
			{
				if (RequestVisibilityCheck != null)
				{
					var invocationList = RequestVisibilityCheck.GetInvocationList();
					foreach (var outDel in invocationList)
					{
						CheckVisibilityDelegate dlg = (CheckVisibilityDelegate)outDel;
						if (dlg())
						{
							return true;
						}
					}
				}
				return false;
			}
		}

		/// <summary>
		/// Asks the navigator only while the panel is visible.
		/// </summary>
		public bool IsNeedPreDefinedInput
		{
			get
			{
				if (IsVisible)
				{
					return PredefinedInputNavigator.IsThereCurrent();
				}
				else
				{
					return false;
				}
			}
		}

		/// <summary>
		/// Stored inverted in _disableSendEvent, which IsEnableEvent, DisableEvent and EnableEvent
		/// share.
		/// </summary>
		public bool EventsAllowed
		{
			get { return !_disableSendEvent; }
			set
			{
				if (_disableSendEvent != !value)
				{
					_disableSendEvent = !value;
					NotifyPropertyChanged("EventsAllowed");
				}
			}
		}

		public bool NeedProgressBar { get; set; } = false;

		private Visibility _progressBarVisibility = Visibility.Collapsed;

		public Visibility ProgressBarVisibility
		{
			get
			{
				return _progressBarVisibility;
			}
			set
			{
				if (value != _progressBarVisibility)
				{
					_progressBarVisibility = value;
					NotifyPropertyChanged(nameof(ProgressBarVisibility));
				}
			}
		}

		private double _progressBarPercentage;
		public double ProgressBarPercentage
		{
			get
			{
				return _progressBarPercentage;
			}
			set
			{
				_progressBarPercentage = value;
				NotifyPropertyChanged(nameof(ProgressBarPercentage));
			}
		}

		private Visibility _scrollViewerVisibility;
		public Visibility ScrollViewerVisibility
		{
			get
			{
				return _scrollViewerVisibility;
			}
			set
			{
				if (value != _scrollViewerVisibility)
				{
					_scrollViewerVisibility = value;
					NotifyPropertyChanged(nameof(ScrollViewerVisibility));
				}
			}
		}

		private ScrollBarVisibility _verticalScrollBarVisibility = ScrollBarVisibility.Auto;
		public ScrollBarVisibility VerticalScrollBarVisibility
		{
			get
			{
				return _verticalScrollBarVisibility;
			}
			set
			{
				_verticalScrollBarVisibility = value;
				NotifyPropertyChanged(nameof(VerticalScrollBarVisibility));
			}
		}

		/// <summary>
		/// Returns false without calling out when no callback is set or the expression is null or
		/// empty; the ref arguments are then left as passed.
		/// </summary>
		public bool ParseParamExpression(string expression, ref double expressionValue, ref ExpressionTypeEnum expressionType)
		{
			bool result = false;
			if (ParseParamExpressionCallBack != null && !string.IsNullOrEmpty(expression))
			{
				result = ParseParamExpressionCallBack.Invoke(expression, ref expressionValue, ref expressionType);
			}

			return result;
		}

		/// <summary>
		/// The call is skipped when the callback is missing, the parameter handle is zero or the
		/// expression is null.
		/// </summary>
		public void SetParamExpression(IntPtr parameter, uint editFieldIndex, string expression, double value)
		{
			if (SetParamExpressionCallBack != null && parameter != IntPtr.Zero && expression != null)
			{
				SetParamExpressionCallBack.Invoke(parameter, editFieldIndex, expression, value);
			}
		}

		/// <summary>
		/// Returns an empty string when the callback is missing or the handle is zero.
		/// </summary>
		public string GetParamExpression(IntPtr parameter, uint editFieldIndex)
		{
			string result = string.Empty;
			if (GetParamExpressionCallBack != null && parameter != IntPtr.Zero)
			{
				result = GetParamExpressionCallBack.Invoke(parameter, editFieldIndex);
			}
			return result;
		}
		/// <summary>
		/// A missing group reads as collapsed.
		/// </summary>
		public bool GetIsExpanded(int groupID)
		{
			GroupModel targetGroup = Groups.FirstOrDefault(n => n.Id == groupID);
			return (targetGroup != null) && targetGroup.IsExpanded;
		}

		public void SetIsExpanded(int groupID, bool isExpanded)
		{
			GroupModel targetGroup = Groups.FirstOrDefault(n => n.Id == groupID);
			if (targetGroup != null)
			{
				targetGroup.IsExpanded = isExpanded;
			}
		}
		/// <summary>
		/// Items arrive as a flat stream. A subgroup-end marker closes the innermost subgroup, a
		/// non-sub group starts a new top-level group, and a subgroup nests under the top of the
		/// stack. A parameter goes into the top group. When a subgroup or parameter arrives before
		/// any group, an implicit parameters group is created first. Every item takes this panel's
		/// ContextId.
		/// </summary>
		public void AddParameter(GroupsPanelItemModel item)
		{
			item.ContextId = ContextId;

			if (item is ParamSubGroupEndModel)
			{
				// The last remaining entry is never popped, so a surplus end marker cannot detach
				// controls from their top-level group.
				if (_currentGroup.Count > 1)
				{
					_currentGroup.Pop();
				}
				return;
			}

			GroupModel groupModel = item as GroupModel;
			if (groupModel != null)
			{
				// Only one top-level group carries IsLastGroup, always the one added most
				// recently.
				if (false == groupModel.IsSubGroup)
				{
					GroupModel lastGroupOfItems = _items.OfType<GroupModel>().LastOrDefault();
					if (lastGroupOfItems != null)
					{
						lastGroupOfItems.IsLastGroup = false;
					}
					groupModel.IsLastGroup = true;
					// A new top-level group ends any subgroups still open from the previous one.
					_currentGroup.Clear();
					_currentGroup.Push(groupModel);
					_items.Add(groupModel);
				}
				else
				{
					if (_currentGroup.Count == 0)
					{
						AddParameter(new GroupModel() {GroupItemsType = GroupItemsTypeEnum.parameters});
					}
					GroupModel parent = _currentGroup.Peek();
					groupModel.ParentGroup = parent;
					parent.Add(groupModel);
					_currentGroup.Push(groupModel);
				}

				// Фикс бага #42724, где иногда от предыдущих открытий интерфейса оставались группы в незакрытом состоянии
				RestoreGroups();
				return;
			}

			ParameterControlModel parameterModel = item as ParameterControlModel;
			if (parameterModel != null)
			{
				if (_currentGroup.Count == 0)
				{
					AddParameter(new GroupModel() {GroupItemsType = GroupItemsTypeEnum.parameters});
				}
				// Controls nested in an aggregate are not placed in a group, but they are still
				// initialised and registered for predefined input below.
				if (parameterModel.IsNestedInAggregate == false)
				{
					AddAutoIcons(parameterModel);
					_currentGroup.Peek().Add(parameterModel);
				}

				// Init runs after the control is placed in its group and before it joins the
				// predefined-input chain and gets its stored height back.
				parameterModel.Init(this);
				
				parameterModel.AddToPredefinedInput();

				parameterModel.RestoreControlHeight();
			}
		}

		/// <summary>
		/// Empty here; derived panels can attach icons to each control before it joins its group.
		/// </summary>
		protected virtual void AddAutoIcons(ParameterControlModel paramControlModel)
		{
		}
		private readonly List<GroupsPanelItemModel> _propertiesList = new List<GroupsPanelItemModel>();

		/// <summary>
		/// Only queues the item; it appears once FillProperties runs.
		/// </summary>
		public void AddProperty(GroupsPanelItemModel item)
		{
			_propertiesList.Add(item);
		}
		/// <summary>
		/// Replaced by a new timer in ResetAddingPropertiesByTimer, so the Tick handler added by
		/// each timed FillProperties lands on a fresh timer and handlers do not pile up.
		/// </summary>
		DispatcherTimer _timerAddingProperty = new DispatcherTimer() { Interval = new TimeSpan(0, 0, 0, 0, AddingPropertyTimerInterval) };
		private const int TimerPropertyCountThreshold = 100;
		private const int AddingPropertyTimerInterval = 10;
		/// <summary>
		/// Properties added per tick: with 350 queued items, 350 / 7 = 50 ticks of at least 10 ms
		/// each.
		/// </summary>
		private int _addingTimerPropertiesAmount = 7;
		private int _addedCountProps = 0;
		/// <summary>
		/// Up to 100 queued items are placed at once when object enumeration is off. Otherwise the
		/// timer places them in batches. Each GroupModel in the queue starts a new top-level group,
		/// and every other item joins the most recent one. Because a non-group item takes the last
		/// group, the queue must start with a group or the first properties have no parent.
		/// </summary>
		public void FillProperties()
		{
			if (_propertiesList.Count <= TimerPropertyCountThreshold && !ModelContext.EnumeratingObjectsModel.IsAvailable)
			{
				foreach (GroupsPanelItemModel item in _propertiesList)
				{
					GroupModel groupModel = item as GroupModel;
					if(groupModel != null) 
					{
						_items.Add(groupModel);
					}
					else
					{
						groupModel = _items.LastOrDefault();
						groupModel?.Add(item);
						((PropertyControlModel)item).ParentGroup = groupModel;
					}
				}

				foreach (GroupModel groupModel in _items)
				{
					groupModel.UpdateGroupCopyPropertyState();
				}
				RestoreGroups();
				return;
			}

			// While enumeration is off, the vertical scroll bar is disabled during timed filling
			// and no progress bar is used. While it is on, the content is hidden and the progress
			// bar shows instead; ResetAddingPropertiesByTimer undoes both.
			if(!ModelContext.EnumeratingObjectsModel.IsAvailable)
			{
				VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
				NeedProgressBar = false;
			}
			else
			{
                ScrollViewerVisibility = Visibility.Hidden;
				NeedProgressBar = true;
			}

			_timerAddingProperty.Tick += (sender, args) =>
			{
				AddingPropertiesByTimer();
			};
			_timerAddingProperty.Start();
		}

		public void FillToolBar(string toolBarId)
		{
			ResourcesManager.FillToolBarItems(toolBarId, _toolBarItems);
		}

		public void ClearToolBar()
		{
			_toolBarItems.Clear();
			NotifyPropertyChanged("ToolBarItems");
		}

		/// <summary>
		/// The order matters. The timer stops and its queue empties first so no more items arrive.
		/// Expanded states and control heights are then taken from the current groups before they
		/// are removed. Only groups of the given type are removed, walking backwards so RemoveAt
		/// keeps the indexes valid.
		/// </summary>
		public void Clear(GroupItemsTypeEnum groupType)
		{
			ResetAddingPropertiesByTimer();
			StoreGroupStates();
			ParameterControlModel.StoreControlsHeight(Groups);

			for (int i = _items.Count - 1; i >= 0; i--)
			{
				GroupModel groupItem = _items[i];
				if (groupType == groupItem.GroupItemsType)
				{
					groupItem.Clear();
					_items.RemoveAt(i);
				}
			}

			// Clearing parameters also hides the selected-objects box and empties the
			// predefined-input chain.
			if (groupType == GroupItemsTypeEnum.parameters)
			{
				_propertySelectedObjectsComboBox.Visibility = Visibility.Collapsed;

				_predefinedInputNavigator.Clear();
			}

			// Panel menu items are removed only when their Type matches. Any other item is removed
			// whatever the type, while separators stay.
			for (int i = _menuItems.Count - 1; i >= 0; i--)
			{
				GroupPanelMenuItem groupPanelItem = _menuItems[i] as GroupPanelMenuItem;
				if (groupPanelItem != null)
				{
					if (groupType == groupPanelItem.Type)
						_menuItems.RemoveAt(i);
				}
				else
				{
					var menuItem = _menuItems[i];
					if (menuItem != null)
					{
						if (!(menuItem is Separator))
							_menuItems.RemoveAt(i);
					}
				}
			}

			// The next AddParameter call must begin a new top-level group or fall back to an
			// implicit one.
			_currentGroup.Clear();
		}

		public void ClearPanelToolBar(GroupItemsTypeEnum type)
		{
			if (_panelToolBarModel != null && type == _panelToolBarModel.GroupItemsType)
				PanelToolBarModel = null;
		}

		/// <summary>
		/// Only the main panel shares its buttons with the quick panel; a custom panel leaves it
		/// untouched.
		/// </summary>
		protected void SyncQuickPanelProcessAdditionalButtons(ProcessAdditionalButtonsModel model)
		{
			if (!IsCustomParamPanel)
			{
				QuickPanelModel quickPanel = ModelContext?.QuickPanelModel;
				if (quickPanel != null)
                    quickPanel.ProcessAdditionalButtonsModel = model;
			}
		}

		public void ApplySysOptions(UISysOptions options)
		{
			foreach (GroupModel group in _items)
				group.ApplySysOptions(options);
		}

		private readonly Stack<bool> _showToolBarStack;
		/// <summary>
		/// Saves the current visibility so PopShowToolBar can restore it; nested pushes unwind in
		/// reverse order.
		/// </summary>
		public void PushShowToolBar(bool show)
		{
			_showToolBarStack.Push(ToolBarIsVisible);
			ToolBarIsVisible = show;
		}

		/// <summary>
		/// An unbalanced pop falls back to a visible toolbar.
		/// </summary>
		public void PopShowToolBar()
		{
			if (_showToolBarStack.Count > 0)
			{
				ToolBarIsVisible = _showToolBarStack.Pop();
			}
			else
				ToolBarIsVisible = true;
		}

		private readonly Stack<bool> _showHelpButtonStack;
		
		public void PushShowHelpButton(bool show)
		{
			_showHelpButtonStack.Push(ShowHelpButton);
			ShowHelpButton = show;
		}

		/// <summary>
		/// An unbalanced pop falls back to a hidden help button.
		/// </summary>
		public void PopShowHelpButton()
		{
			if (_showHelpButtonStack.Count > 0)
			{
				ShowHelpButton = _showHelpButtonStack.Pop();
			}
			else
				ShowHelpButton = false;
		}

		[XmlIgnore]
		public bool IsAvailable
		{
			get { return _isAvailable; }
			// AvailableChanged fires only on a real change, right after the property notification.
			set
			{
				if (_isAvailable != value)
				{
					_isAvailable = value;
					NotifyPropertyChanged("IsAvailable");
					AvailableChanged?.Invoke(this, EventArgs.Empty);
				}
			}
		}
		[XmlIgnore]
		public bool IsCustomAvailability { get; set; }

		public void AddMenuItem(MenuItem item)
    	{
			_menuItems.Add(item);
    	}

		/// <summary>
		/// When the toolbar swaps its additional-buttons model, the new model gets a subscription
		/// so its Create/Stop visibility keeps refreshing ShowSeparator.
		/// </summary>
		protected void Toolbar_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(PanelToolBarModel.ProcessAdditionalButtons))
			{
                if (_panelToolBarModel.ProcessAdditionalButtons != null)
					_panelToolBarModel.ProcessAdditionalButtons.PropertyChanged += ToolbarAdditionalButtons_PropertyChanged;
				NotifyPropertyChanged("ShowSeparator");
            }
		}

		protected void ToolbarAdditionalButtons_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(ProcessAdditionalButtonsModel.CreateButtonVisibility) ||
				e.PropertyName == nameof(ProcessAdditionalButtonsModel.StopButtonVisibility)
				)
				NotifyPropertyChanged("ShowSeparator");
		}
		#endregion

		#region Состояние регистрации
		public event EventHandler AvailableChanged;
		#endregion


		#region ILayoutObject
		private uint _panelID;
		protected string layoutObjectID;
		private LayoutParameters _customLayoutParameters;
		private LayoutParameters _defaultLayoutParameters;
		private bool _isBackgroundTab;
		private LayoutObjectAdoptionEnum _adoption;

		/// <summary>
		/// A nonzero PanelID makes the identifier unique per panel: with PanelID 3 it reads
		/// "LOBJ_PROCESS_PANEL:3", and with 0 it is the bare base identifier.
		/// </summary>
		public virtual string LayoutObjectID
		{
			get
			{
				if (_panelID > 0)
				{
					return layoutObjectID + ":" + _panelID.ToString();
				}
				else
				{
					return layoutObjectID;
				}
			}
			set
			{
				layoutObjectID = value;
			}
		}

		public LayoutParameters CustomLayoutParameters
		{
			get
			{
				return _customLayoutParameters;
			}
			set
			{
				_customLayoutParameters = value;
			}
		}

		public  LayoutParameters DefaultLayoutParameters
		{
			get
			{
				return _defaultLayoutParameters;
			}
			// Setting the defaults also resets the custom parameters to the same object.
			set
			{
				_defaultLayoutParameters = value;
				_customLayoutParameters = _defaultLayoutParameters;
			}
		}
		public FrameworkElement ProvideRoamingControl()
		{
			return new RoamingGroupHost();
		}

		/// <summary>
		/// Custom parameter panels never save or load their visibility.
		/// </summary>
		public virtual void SerializeVisibility(string docType)
		{
			if (IsCustomParamPanel == false)
				VisibilitySerialization.SerializeVisibilityBase(this, docType);
		}

		public virtual void DeserializeVisibility(string docType)
		{
			if (IsCustomParamPanel == false)
				VisibilitySerialization.DeserializeVisibilityBase(this, docType);
		}

		public bool IsBackgroundTab
		{
			get
			{
				return _isBackgroundTab;
			}
			// The layout manager is told about the change before the property notification;
			// without a ModelContext only the flag changes.
			set
			{
				if (false == _isBackgroundTab.Equals(value))
				{
					_isBackgroundTab = value;
					LayoutManager.LayoutManager layoutManager = ModelContext?.GetLayoutManager();
					if (null != layoutManager)
					{
						layoutManager.SetPanelBackground(this, value);
					}

					NotifyPropertyChanged("IsBackgroundTab");
				}
			}
		}

		public LayoutObjectAdoptionEnum Adoption
		{
			get
			{
				return _adoption;
			}
			set
			{
				_adoption = value;
			}
		}
		#endregion

		#region IProcessPanel
		[XmlIgnore]
		public bool IsSynchronous
		{
			// The main panel is synchronous and a custom one is not.
			get { return false == IsCustomParamPanel; }
		}

		public uint PanelID
		{
			get
			{
				return _panelID;
			}
			set
			{
				_panelID = value;
			}
		}

		/// <summary>
		/// Nothing is stored: writes are dropped and each read returns a new empty array.
		/// </summary>
		public object[] ExtendedData
		{
			set { }
			get { return new object[] { }; }
		}
		#endregion
		#region Сериализация
		/// <summary>
		/// Writes three sections to the groups config file: kinds with their state, group-to-kind
		/// links, and groups without a kind with their own state. The file is written only when at
		/// least one dictionary has entries. The old file is backed up first, and the new file is
		/// checked by reloading it. If the reload fails the backup is restored, and if it succeeds
		/// the backup is deleted. Errors are logged and, in prerelease non-test builds, shown to
		/// the user.
		/// </summary>
		public static void Serialize()
		{
			//Не сохраняемся в случае пустых словарей
			if (_kindIsExpandedMap != null || _groupKindMap != null || _groupIsExpandedMap != null)
			{
				//Сохраняем настройки в файл только при явном вызове (в OnAfterClose экземпляра парампанели)
				try
				{
					//Создаем папку если её нет
					if (!Directory.Exists(GuiSettings.FilePath.UiConfigDirectory))
					{
						Directory.CreateDirectory(GuiSettings.FilePath.UiConfigDirectory);
					}
					XmlDocument doc = new XmlDocument();
					XmlElement rootElement = doc.CreateElement(_XML_ROOT);
					doc.AppendChild(rootElement);
					bool hasElements = false;

					//Выводим развернутое состояние видов групп в xml файл
					XmlElement element = null;
					rootElement.AppendChild(doc.CreateComment("kinds"));
					if (_kindIsExpandedMap != null)
					{
						hasElements |= (_kindIsExpandedMap.Count > 0);
						foreach (var pair in _kindIsExpandedMap)
						{
							element = doc.CreateElement(_XML_KIND);
							element.SetAttribute(_XML_ID, pair.Key);
							element.SetAttribute(_XML_IS_EXPANDED, pair.Value.ToString());
							rootElement.AppendChild(element);
						}
					}

					//Выводим развернутое состояние конкретных групп в xml файл
					rootElement.AppendChild(doc.CreateComment("groups within kinds"));
					if (_groupKindMap != null)
					{
						hasElements |= (_groupKindMap.Count > 0);
						foreach (var pair in _groupKindMap)
						{
							element = doc.CreateElement(_XML_GROUP);
							element.SetAttribute(_XML_ID, pair.Key.ToString());
							element.SetAttribute(_XML_KIND, pair.Value);
							rootElement.AppendChild(element);
						}
					}

					//Выводим развернутое состояние групп без видов в xml файл
					rootElement.AppendChild(doc.CreateComment("groups without kinds"));
					if (_groupIsExpandedMap != null)
					{
						hasElements |= (_groupIsExpandedMap.Count > 0);
						foreach (var pair in _groupIsExpandedMap)
						{
							element = doc.CreateElement(_XML_GROUP);
							element.SetAttribute(_XML_ID, pair.Key.ToString());
							element.SetAttribute(_XML_IS_EXPANDED, pair.Value.ToString());
							rootElement.AppendChild(element);
						}
					}
					if (hasElements)
					{
						GuiSettings.FilePath.MakeBackup(GuiSettings.FilePath.GroupsConfigFileName);
						XmlTextWriter wr = new XmlTextWriter(GuiSettings.FilePath.GroupsConfigFileName, Encoding.UTF8);
						wr.Formatting = Formatting.Indented;
						wr.Indentation = 4;
						using (wr)
						{
							doc.Save(wr);
						}

						// Building a panel while _isGroupStatesCached is still set loads nothing.
						// Clearing the flag then lets the explicit Deserialize call reread the
						// file just written, which refills the static dictionaries from it.
						GroupsPanelModel _testGroupsPanelModel = new GroupsPanelModel(false);
						_isGroupStatesCached = false;
						if (!_testGroupsPanelModel.Deserialize())
						{
							GuiSettings.FilePath.RestoreBackup(GuiSettings.FilePath.GroupsConfigFileName);
						}
						else
						{
							GuiSettings.FilePath.DeleteBackup(GuiSettings.FilePath.GroupsConfigFileName);
						}
					}
				}
				catch (Exception ex)
				{
					Debug.Logger.Instance.Log(TraceEventType.Error, "Serialization failed: " + ex.Message + ", file: " +
						GuiSettings.FilePath.GroupsConfigFileName);
					if (GuiSettings.ProductInfo.IsPrerelease == true && GuiSettings.ProductInfo.IsTestMode == false)
					{
						GuiSettings.FilePath.ShowConfigErrorMessage(GuiSettings.FilePath.SaveErrorCaption,
							GuiSettings.FilePath.GroupsConfigFileName, ex.Message);
					}
				}
			}
		}

        internal ObservableCollection<MenuItem> Settings
		{
			get { return _menuItems; }
		}

		/// <summary>
		/// Обновляет флаги доступности (Visibility), загружая из указанной модели состояния флагов доступности
		/// </summary>
		internal void UpdateSettingsFromModel(GroupsPanelModel groupModel)
		{
			// The lock keeps SettingChanged from firing for each copied check state.
			_lockSettingChangedNotification = true;
			foreach (MenuItem attribute in _menuItems )
			{
				// Menu items are matched by Command.WParam. The source's check state is copied,
				// while this item's own visibility decides whether it stays available.
				MenuItem fromMenuItem = groupModel.Settings.FirstOrDefault(n => (n.Command.WParam == attribute.Command.WParam));
				if (fromMenuItem != null)
				{
					SetAttrAvailability(attribute, (attribute.Visibility == Visibility.Visible), fromMenuItem.IsChecked);
				}
			}
			_lockSettingChangedNotification = false;
		}

		/// <summary>
		/// Восстановить состояния флагов настроек по умолчанию
		/// </summary>
		internal void RestoreDefaultSettings()
		{
			// Only items with an entry in _defaultSettings change; with the hint's WParam alone
			// stored, every other item keeps its state.
			_lockSettingChangedNotification = true;
			foreach (MenuItem attribute in _menuItems )
			{
				bool isChecked = true;
				if (true == _defaultSettings.TryGetValue(attribute.Command.WParam, out isChecked))
				{
					attribute.IsChecked = isChecked;
				}
			}
			_lockSettingChangedNotification = false;
		}
		/// <summary>
		/// Установить доступность и состояние настройки в пункте панели параметров
		/// </summary>
		private void SetAttrAvailability(MenuItem mi, bool isAvailable, bool isEnabled)
		{
			// An unavailable setting is also unchecked, so a hidden option never stays on.
			if (isAvailable)
			{
				mi.Visibility = Visibility.Visible;
				mi.IsChecked = isEnabled;
			}
			else
			{
				mi.IsChecked = false;
				mi.Visibility = Visibility.Collapsed;
			}
		}

		/// <summary>
		/// Runs once per process. It tries the user file, and when that file is missing or fails to
		/// load it reads the default file instead. The returned value describes only the user file,
		/// so Serialize can tell whether its freshly written file loaded.
		/// </summary>
		private bool Deserialize()
		{
			bool result = true;
			if (_isGroupStatesCached == false)
			{
				_isGroupStatesCached = true;
				if (File.Exists(GuiSettings.FilePath.GroupsConfigFileName))
				{
					result = Deserialize(GuiSettings.FilePath.GroupsConfigFileName);
				}
				else
				{
					result = false;
				}
				if (!result)
				{
					Deserialize(GuiSettings.FilePath.GroupsConfigDefaultFileName);
				}
			}
			return result;
		}
		/// <summary>
		/// Предназначен для чтения настроек из файла информации
		/// </summary>
		private bool Deserialize(string configPath)
		{
			try
			{
				XmlDocument doc = new XmlDocument();
				using (FileStream fs = File.OpenRead(configPath))
				{
					doc.Load(fs);
				}
				if (doc.DocumentElement != null && doc.DocumentElement.ChildNodes.Count > 0)
				{
					_kindIsExpandedMap = new Dictionary<string, bool>();
					_groupKindMap = new Dictionary<uint, string>();
					_groupIsExpandedMap = new Dictionary<uint, bool>();
					uint id = 0;
					foreach (XmlElement element in doc.DocumentElement.ChildNodes.OfType<XmlElement>())
					{
						if (string.CompareOrdinal(element.LocalName, _XML_KIND) == 0)
						{
							_kindIsExpandedMap.Add(element.Attributes[_XML_ID].Value, Convert.ToBoolean(element.Attributes[_XML_IS_EXPANDED].Value));
						}
						else
						{
							id = Convert.ToUInt32(element.Attributes[_XML_ID].Value);
							// An Id equal to UInt32.MaxValue is skipped and stored nowhere.
							if (id < UInt32.MaxValue)
							{
								if (element.HasAttribute(_XML_KIND))
								{
									_groupKindMap.Add(id, element.Attributes[_XML_KIND].Value);
								}
								else
								{
									_groupIsExpandedMap.Add(id, Convert.ToBoolean(element.Attributes[_XML_IS_EXPANDED].Value));
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				Debug.Logger.Instance.Log(TraceEventType.Error, "Deserialization failed: " + ex.Message + ", file: " +
					GuiSettings.FilePath.GroupsConfigFileName);

				// On failure the user config file is deleted, so the next load falls back to the
				// default file.
				if (configPath != null)
				{
					if (GuiSettings.ProductInfo.IsPrerelease == true && GuiSettings.ProductInfo.IsTestMode == false)
					{
						GuiSettings.FilePath.ShowConfigErrorMessage(GuiSettings.FilePath.LoadErrorCaption,
							GuiSettings.FilePath.GroupsConfigFileName, ex.Message);
					}
					if (File.Exists(GuiSettings.FilePath.GroupsConfigFileName))
					{
						File.Delete(GuiSettings.FilePath.GroupsConfigFileName);
					}
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Запоминает состояния видов групп при закрытии вкладки параметров
		/// </summary>
		private void StoreGroupStates()
		{
			foreach (GroupModel groupModel in this.Groups)
			{
				if (groupModel.Id >= 0)
				{
					if (_groupKindMap != null && _groupKindMap.ContainsKey(groupModel.Id))
					{
						string kind = _groupKindMap[groupModel.Id];
						if (_kindIsExpandedMap != null && _kindIsExpandedMap.ContainsKey(kind))
						{
							_kindIsExpandedMap[kind] = groupModel.IsExpanded;
						}
						else
						{
							Debug.Logger.Instance.Log(TraceEventType.Error, string.Format(I.Error_GroupHost_GroupKindNotFound, kind));
						}
					}
					else
					{
						if (_groupIsExpandedMap == null)
						{
							_groupIsExpandedMap = new Dictionary<uint, bool>();
						}
						_groupIsExpandedMap[groupModel.Id] = groupModel.IsExpanded;
					}
				}
			}
		}
		/// <summary>
		/// Восстанавливает состояние групп при открытии вкладки параметров
		/// </summary>
		private void RestoreGroupState(GroupModel groupModel)
		{
			if (groupModel.Id < 0)
			{
				groupModel.IsExpanded = true;
			}
			else if (_groupKindMap != null && _groupKindMap.ContainsKey(groupModel.Id))
			{
				string kind = _groupKindMap[groupModel.Id];
				if (_kindIsExpandedMap != null && _kindIsExpandedMap.ContainsKey(kind))
				{
					groupModel.IsExpanded = _kindIsExpandedMap[kind];
				}
				else
				{
					Debug.Logger.Instance.Log(TraceEventType.Error, string.Format(I.Error_GroupHost_GroupKindNotFound, kind));
				}
			}
			else if (_groupIsExpandedMap != null && _groupIsExpandedMap.ContainsKey(groupModel.Id))
			{
				groupModel.IsExpanded = _groupIsExpandedMap[groupModel.Id];
			}
			foreach (GroupModel childGroupModel in groupModel.Items.OfType<GroupModel>())
			{
				RestoreGroupState(childGroupModel);
			}
		}

		/// <summary>
		/// Floating process panels keep whatever state their groups already have.
		/// </summary>
		public void RestoreGroups()
		{
			if(!(this is FloatingProcessPanelModel))
				foreach (GroupModel item in Items)
				{
					RestoreGroupState(item);
				}
		}
		#endregion
		#region ISuspendableEvent

		private bool _disableSendEvent;
		/// <summary>
		/// Разрешена ли посылка событий
		/// </summary>
		public bool IsEnableEvent()
		{
			return (!_disableSendEvent);
		}
		/// <summary>
		/// Назначает признак того, что посылка событий запрещена
		/// </summary>
		public void DisableEvent()
		{
			this.EventsAllowed = false;
		}
		/// <summary>
		/// Назначает признак того, что посылка событий разрешена
		/// </summary>
		public void EnableEvent()
		{
			this.EventsAllowed = true;
		}
		#endregion
		#region Settings
		public event EventHandler SettingChanged;
		/// <summary>
		/// Предназначен для сохранения состояния чекбокса "Показывать сообщения" в памяти
		/// </summary>
		private void MenuIsStatusMessageVisible_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(MenuItem.IsChecked))
			{
				_isStatusMessageVisible = _menuIsStatusMessageVisible.IsChecked;
				NotifyPropertyChanged(nameof(StatusMessage));
				if (!_lockSettingChangedNotification) SettingChanged?.Invoke(this, EventArgs.Empty);
			}
		}
		/// <summary>
		/// Предназначен для блокировки уведомлений об изменении состояния флагов
		/// </summary>
		protected bool _lockSettingChangedNotification = false;
		/// <summary>
		/// Имя параметр для сохранения состояния чекбокса "Показывать подсказку"
		/// </summary>
		public static readonly uint _MENU_SHOW_HINT = 111111;

		#endregion
		#region Пердставление для суперклиента
		public ParseParamExpressionDelegate ParseParamExpressionCallBack
		{
			get => _parseParamExpressionCallBack;
			set => _parseParamExpressionCallBack = value;
		}

		public SetParamExpressionDelegate SetParamExpressionCallBack
		{
			get => _setParamExpressionCallBack;
			set => _setParamExpressionCallBack = value;
		}

		public GetParamExpressionDelegate GetParamExpressionCallBack
		{
			get => _getParamExpressionCallBack;
			set => _getParamExpressionCallBack = value;
		}

		private delegate IntPtr GetExpressionFromParametricVariableDelegate(IntPtr parameter, uint editFieldIndex);

		private delegate bool ParseVarExpressionDelegate(IntPtr expression, ref double expressionValue,
			ref ExpressionTypeEnum expressionType);

		private delegate void SetValueToParametricVariableDelegate(IntPtr parameter, uint editFieldIndex, IntPtr strValue, double expressionValue);

		private ParseParamExpressionDelegate _parseParamExpressionCallBack;
		private SetParamExpressionDelegate _setParamExpressionCallBack;
		private GetParamExpressionDelegate _getParamExpressionCallBack;
		
		private IntPtr _braverioEventHandler;
		private bool _isCustomParamPanel;
		private bool _isAvailable;
		#endregion

		#region Постепенное добавление свойств
		/// <summary>
		/// Each tick places up to seven queued items in queue order, continuing from
		/// _addedCountProps. The percentage is taken before the counter advances: with 350 items,
		/// the tick that handles item 175 shows 100 * 175 / 350 = 50. Once the whole queue is
		/// placed, the timer is reset and copy states and expansion are applied as in the immediate
		/// path.
		/// </summary>
		private void AddingPropertiesByTimer()
		{
			for (int i = 0; i < _addingTimerPropertiesAmount && _addedCountProps < _propertiesList.Count; i++)
            {
				GroupModel groupModel = _propertiesList[_addedCountProps] as GroupModel;
				if (groupModel != null)
				{
					_items.Add(groupModel);
				}
				else
				{
					// A queued item that is not a group must be a PropertyControlModel, or this
					// cast throws.
					PropertyControlModel item = (PropertyControlModel)_propertiesList[_addedCountProps];
					groupModel = _items.LastOrDefault();
					groupModel?.Add(item);
					item.ParentGroup = groupModel;
				}
				if (NeedProgressBar) 
				{
					ProgressBarVisibility = Visibility.Visible;
					ProgressBarPercentage = (TimerPropertyCountThreshold * _addedCountProps) / _propertiesList.Count;
				}
				_addedCountProps++;
			}

			if (_addedCountProps >= _propertiesList.Count)
			{
				ResetAddingPropertiesByTimer();

				foreach (GroupModel groupModel in _items)
				{
					groupModel.UpdateGroupCopyPropertyState();
				}
				RestoreGroups();
			}
		}

		/// <summary>
		/// Restores the normal panel view and swaps in a new timer. The old timer and its Tick
		/// handler are left stopped, so a later FillProperties starts a clean batch.
		/// </summary>
		private void ResetAddingPropertiesByTimer()
		{
			_propertiesList.Clear();
			_timerAddingProperty.Stop();
			_addedCountProps = 0;
			ProgressBarPercentage = 0;
			ScrollViewerVisibility = Visibility.Visible;
			ProgressBarVisibility = Visibility.Collapsed;
			VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
			_timerAddingProperty = new DispatcherTimer() { Interval = new TimeSpan(0, 0, 0, 0, AddingPropertyTimerInterval) };
		}
		#endregion
	}
}
