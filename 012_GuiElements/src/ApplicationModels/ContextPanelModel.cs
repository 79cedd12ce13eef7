/*
 * Holds the ordered top and bottom item lists of a context panel and keeps them in step with a
 * panel description stored in shared resources. Fill and UndoFill clear the panel and build item
 * models from a description, with CreateItem choosing the model type; UndoFill reuses existing
 * models whose Ids match. The customizing operations (move, remove, toggle separator, change
 * visibility) edit the lists and then call RemoveSeparators, which trims stray separators from
 * both the lists and the stored description. ApplyCustomization and CreateDescription turn the
 * lists back into a description through FillDesctiption, and ResetCustomization restores the
 * stored description from defaults. ResourceId is set by the fill methods and cleared by Clear,
 * and it is the key for the resource lookups in the customizing methods, so those methods act on
 * whichever panel was last filled.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Serialization;
using System.Linq;
using System.Windows;
using GuiResources;
using GuiElements.ContextPanel;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.Commands;
using GuiElements.ApplicationCommands;
using GuiElements.Localization.Provider;

namespace GuiElements.ApplicationModels
{
	using Utils = GuiElements.Localization.Provider.Utils;
	/// <summary>
	/// Besides holding items, it acts as a layout object, a fixed roaming panel whose availability
	/// and tab flags are mostly constant.
	/// </summary>
	public class ContextPanelModel : BaseModel, ILayoutObject
	{
		#region Fields #####################################################################################################################

		public const int Offset = 16;

		/// <summary>
		/// Item order in each collection is display order, and the separator logic depends on it: a
		/// separator always belongs to the item that directly follows it.
		/// </summary>
		private readonly ObservableItemsCollection<ContextPanelItemModel> _topItems;
		private readonly ObservableItemsCollection<ContextPanelItemModel> _bottomItems;
		/// <summary>
		/// Rebuilt by FillGearMenu and emptied by Clear; callers only see it through the read-only
		/// GearMenuItems wrapper.
		/// </summary>
		private readonly ObservableCollection<MenuItem> _gearMenuItems= new ObservableCollection<MenuItem>();

		private string _layoutObjectID;
		/// <summary>
		/// After construction and after every DefaultLayoutParameters set, this holds the same
		/// instance as _defaultLayoutParameters, so changes made through one property are visible
		/// through the other until CustomLayoutParameters is assigned a different object.
		/// </summary>
		private LayoutParameters _customLayoutParameters;
		private LayoutParameters _defaultLayoutParameters;

		#endregion Fields

		#region Constructor ################################################################################################################

		public ContextPanelModel()
		{
			_topItems = new ObservableItemsCollection<ContextPanelItemModel>();
			_bottomItems = new ObservableItemsCollection<ContextPanelItemModel>();

			// Fixed layout identifier; it can be replaced through LayoutObjectID.
			_layoutObjectID = @"LOBJ_ETHEREAL_CONTEXT_PANEL";
			_defaultLayoutParameters = new LayoutParameters();
			_defaultLayoutParameters.LayoutDockModern = LayoutDockEnum.Roaming;
			_defaultLayoutParameters.HubIndexModern = 0;
			_defaultLayoutParameters.StrandIndexModern = 0;
			_defaultLayoutParameters.TabIndexModern = LayoutParameters.UndefinedTabIndex;

			_customLayoutParameters = new LayoutParameters();
			// Replaces the object created on the line above, so both fields refer to one
			// LayoutParameters instance.
			_customLayoutParameters = _defaultLayoutParameters;

			IsAvailable = true;

			// Subscribed once here; the handler runs on every add, remove or clear of the gear
			// menu.
			_gearMenuItems.CollectionChanged += GearMenuItems_CollectionChanged;
		}
		private void GearMenuItems_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			// In test mode, all entries are renumbered by position after each change, so an
			// entry's ItemUid can change when items before it are removed. For example, with three
			// entries the Uids end in _0, _1 and _2.
			if (GuiSettings.ProductInfo.IsTestMode)
			{
				for (int i = 0; i < _gearMenuItems.Count; i++)
					_gearMenuItems[i].ItemUid = $@"|GearMenuItem_{i}";
			}
		}
		#endregion Constructor

		#region Properties #################################################################################################################

		/// <summary>
		/// Идентификатор коллекции ресурсов
		/// </summary>
		public string ResourceId { get; private set; }

		/// <summary>
		/// Режим настройки панели
		/// </summary>
		public static bool IsCustomizingMode { get; set; }

		/// <summary>
		/// Верхняя коллекция элементов управления
		/// </summary>
		public ObservableItemsCollection<ContextPanelItemModel> TopItems
		{
			get { return _topItems; }
		}

		/// <summary>
		/// Нижняя коллекция элементов управления
		/// </summary>
		public ObservableItemsCollection<ContextPanelItemModel> BottomItems
		{
			get { return _bottomItems; }
		}

		/// <summary>
		/// Все элементы управления
		/// </summary>
		public IEnumerable<ContextPanelItemModel> Items
		{
			// Lazily yields all top items and then all bottom items, so the result always reflects
			// the current contents and order of both collections.
			get
			{
				foreach (ContextPanelItemModel item in _topItems)
					yield return item;

				foreach (ContextPanelItemModel item in _bottomItems)
					yield return item;
			}
		}

		/// <summary>
		/// Пункты меню шестеренки
		/// </summary>
		public ReadOnlyObservableCollection<MenuItem> GearMenuItems
		{ 
			// A new wrapper is created on each get, but each one shows live changes to the same
			// underlying collection.
			get { return new ReadOnlyObservableCollection<MenuItem>(_gearMenuItems); }
		}

		#endregion Properties

		#region Events #####################################################################################################################

		public event System.EventHandler AvailableChanged;

		#endregion Events

		#region ILayoutObject  #############################################################################################################

		public string LayoutObjectID
		{
			get
			{
				return _layoutObjectID;
			}
			set
			{
				_layoutObjectID = value;
			}
		}
		/// <summary>
		/// Because the default setter also overwrites this value, set the defaults first and any
		/// custom parameters after them.
		/// </summary>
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
		public LayoutParameters DefaultLayoutParameters
		{
			get
			{
				return _defaultLayoutParameters;
			}
			set
			{
				_defaultLayoutParameters = value;
				// Setting the defaults discards any custom parameters and shares the new instance,
				// as the constructor does.
				_customLayoutParameters = _defaultLayoutParameters;
			}
		}
		/// <summary>
		/// Creates a new panel control on each call; the control itself is not cached.
		/// </summary>
		public System.Windows.FrameworkElement ProvideRoamingControl()
		{
			return new ContextPanel.ContextPanel();
		}
		virtual public void SerializeVisibility(string docType)
		{
		}
		virtual public void DeserializeVisibility(string docType)
		{
		}
		/// <summary>
		/// Always reports false, and assignments are ignored; IsCustomAvailability, IsSynchronous
		/// and ExtendedData behave the same way below.
		/// </summary>
		public bool IsBackgroundTab
		{
			get
			{
				return false;
			}
			set
			{
			}
		}

		[XmlIgnore]
		public bool IsAvailable { get; set; }
		[XmlIgnore]
		public bool IsCustomAvailability
		{
			get { return false; }
			set { }
		}
		[XmlIgnore]
		public bool IsSynchronous
		{
			get { return false; }
		}

		/// <summary>
		/// Each get returns a new empty array.
		/// </summary>
		public object[] ExtendedData
		{
			get { return new object[0]; }
			set { }
		}

		#endregion ILayoutObject

		#region Public methods #############################################################################################################

		/// <summary>
		/// Заполняет панель
		/// </summary>
		/// <param name="id">ID панели из ресурсов</param>
		public void Fill(string id)
		{
			// Clear runs first, so an unknown id leaves the panel empty with ResourceId empty and
			// no gear menu items.
			Clear();

			ContextPanelDescription cpDescription = ResourcesManager.ResourcesData.GetContextPanel(id);
			if (cpDescription != null)
			{
				ResourceId = cpDescription.Id;

				foreach (ContextPanelItemDescription description in cpDescription.TopItems)
					addItem(description, ContextPanelCollectionEnum.Top);

				foreach (ContextPanelItemDescription description in cpDescription.BottomItems)
					addItem(description, ContextPanelCollectionEnum.Bottom);
			}

			// Null descriptions, and descriptions for which CreateItem returns null (an Undefined
			// type, or a ComboStateButton without its own description type), are skipped. Later
			// items are still added.
			void addItem(ContextPanelItemDescription description, ContextPanelCollectionEnum targetCollection)
			{
				if (description != null)
				{
					ContextPanelItemModel itemModel = CreateItem(description);
					if (itemModel != null)
					{
						// Visibility comes from the description's IsVisible flag, so hidden
						// default items stay in the list and can later be shown again.
						itemModel.Visibility = description.IsVisible ? Visibility.Visible : Visibility.Collapsed;
						AddItem(itemModel, targetCollection);
					}
				}
			}
		}
		/// <summary>
		/// Обновляет панель на основе описания, стараясь обходиться минимальными действиями 
		/// (создавать новые экземпляры элементов в тех случаях, когда можно обойтись имеющимися)
		/// </summary>
		/// <param name="panelDescription"></param>
		public void UndoFill(ContextPanelDescription panelDescription)
		{
			// Snapshot of the current models taken before Clear empties the collections; it is the
			// pool of instances addItem can reuse.
			List<ContextPanelItemModel> itemsList = new List<ContextPanelItemModel>();
			itemsList.AddRange(_topItems);
			itemsList.AddRange(_bottomItems);
			
			Clear();

			if (panelDescription != null)
			{
				ResourceId = panelDescription.Id;

				foreach (ContextPanelItemDescription description in panelDescription.TopItems)
					addItem(description, ContextPanelCollectionEnum.Top);

				foreach (ContextPanelItemDescription description in panelDescription.BottomItems)
					addItem(description, ContextPanelCollectionEnum.Bottom);
			}

			// Builds the same order as Fill. The only difference is that a model whose
			// ItemDescription Id equals the description's Id is reused before a new one is
			// created. For example, if the old panel held button A and the description lists A
			// then B, A keeps its instance and only B is created.
			void addItem(ContextPanelItemDescription description, ContextPanelCollectionEnum targetCollection)
			{
				if (description != null)
				{
					// Returns the first unused model with a matching Id. A reused model is taken out
					// of the list, so each instance is placed only once. Separators made by
					// ToggleSeparator have an empty Id, so any of them can match another separator
					// description with an empty Id.
					ContextPanelItemModel itemModel = itemsList.FirstOrDefault(n => n.ItemDescription != null && n.ItemDescription.Id == description.Id);
					// A reused model keeps its old ItemDescription object; only its Visibility is
					// updated from the new description.
					if (itemModel != null)
						itemsList.Remove(itemModel);
					if (itemModel == null)
						itemModel = CreateItem(description);
					if (itemModel != null)
					{
						itemModel.Visibility = description.IsVisible ? Visibility.Visible : Visibility.Collapsed;
						AddItem(itemModel, targetCollection);
					}
				}
			}
		}

		/// <summary>
		/// Очищает контекстную панель
		/// </summary>
		public void Clear()
		{
			// Also empties the gear menu, so FillGearMenu must be called again after any fill.
			ResourceId = string.Empty;

			_topItems.Clear();
			_bottomItems.Clear();
			_gearMenuItems.Clear();
		}
		/// <summary>
		/// Добавляет элемент в конкретную коллекцию
		/// В случае, если параметр TargetCollection имеет значеник ContextPanelCollectionEnum.Undefined, элемент добавлен не будет
		/// </summary>
		/// <param name="item"></param>
		/// <param name="targetCollection"></param>
		public void AddItem(ContextPanelItemModel item, ContextPanelCollectionEnum targetCollection)
		{
			// A null item, or a targetCollection other than Top or Bottom, leaves both collections
			// unchanged.
			if (item != null)
			{
				if (targetCollection == ContextPanelCollectionEnum.Top)
					_topItems.Add(item);
				else if (targetCollection == ContextPanelCollectionEnum.Bottom)
					_bottomItems.Add(item);
			}
		}
		/// <summary>
		/// Вставляет элемент в конкретную коллекцию по заданному индексу
		/// В случае, если параметр TargetCollection имеет значеник ContextPanelCollectionEnum.Undefined, элемент добавлен не будет 
		/// </summary>
		/// <param name="item"></param>
		/// <param name="targetCollection"></param>
		/// <param name="index"></param>
		public void InsertItem(ContextPanelItemModel item, ContextPanelCollectionEnum targetCollection, int index)
		{
			// A negative index is ignored. An index past the end appends instead of throwing: with
			// 3 top items, index 5 puts the item at position 3.
			if (item != null && index >= 0)
			{
				if (targetCollection == ContextPanelCollectionEnum.Top)
				{
					if (index <= _topItems.Count)
						_topItems.Insert(index, item);
					else
						_topItems.Add(item);
				}
				else if (targetCollection == ContextPanelCollectionEnum.Bottom)
				{
					if (index <= _bottomItems.Count)
						_bottomItems.Insert(index, item);
					else
						_bottomItems.Add(item);
				}
			}
		}
		/// <summary>
		/// Перемещает элемент в указанную контекстную панель, по указанному индексу
		/// </summary>
		/// <param name="item">Перемещаемый элемент</param>
		/// <param name="targetCollection">Коллекция панели, в которую необходимо переместить элемент</param>
		/// <param name="index">Индекс элемента для перемещения</param>
		public void MoveItem(ContextPanelItemModel item, ContextPanelCollectionEnum targetCollection, int index)
		{
			// The index applies to the target collection after the item is removed. For example,
			// with four top items, moving the item at 1 to index 3 inserts it after the three that
			// remain, which makes it the last item. If the item was in no collection, the removal
			// does nothing and the item is simply inserted.
			RemoveItem(item);
			InsertItem(item, targetCollection, index);
			RemoveSeparators();
		}
		/// <summary>
		/// Does nothing when the item is in neither collection or is null.
		/// </summary>
		public void RemoveItem(ContextPanelItemModel item)
		{
			ObservableItemsCollection<ContextPanelItemModel> collection = GetItemCollection(item);
			if (collection != null)
				collection.Remove(item);
		}
		/// <summary>
		/// Удаляет элемент из контекстной панели
		/// </summary>
		internal void CustomizingRemoveItem(ContextPanelItemModel item, ContextPanelItemDragData dragData = null)
		{
			// Null items are ignored; for all other items, separators are cleaned afterwards in
			// both branches.
			if (item != null)
			{
				// Default items are never taken out of the list, only collapsed, so
				// FillDesctiption still writes them (hidden) and the gear menu can show them
				// again. Other items are removed outright.
				if (item.ItemDescription != null && item.ItemDescription.IsDefault)
				{
					item.Visibility = Visibility.Collapsed;

					// When a drag ended in a removal, the dragged model goes back to the
					// collection and index where the drag started.
					if (dragData != null)
						MoveItem(dragData.ItemModel, dragData.StartCollection, dragData.StartIndex);
				}
				else
					RemoveItem(item);

				RemoveSeparators();
			}
		}
		/// <summary>
		/// Возвращает коллекцию, в которой содержится элемент
		/// </summary>
		/// <param name="model">Элемент</param>
		/// <returns></returns>
		public ContextPanelCollectionEnum GetItemCollectionType(ContextPanelItemModel model)
		{
			// Top is checked before bottom, using ==; an item found in neither collection, or a
			// null model, gives Undefined.
			ContextPanelCollectionEnum type = ContextPanelCollectionEnum.Undefined;

			if (_topItems.FirstOrDefault(n => n == model) != null)
				type = ContextPanelCollectionEnum.Top;
			else if (_bottomItems.FirstOrDefault(n => n == model) != null)
				type = ContextPanelCollectionEnum.Bottom;

			return type;
		}
		/// <summary>
		/// Возвращает индекс элемента в его коллекции
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		public int GetItemIndex(ContextPanelItemModel item)
		{
			// Returns -1 both for null and for an item that is in neither collection.
			ObservableItemsCollection<ContextPanelItemModel> collection = GetItemCollection(item);
			if (collection != null)
				return collection.IndexOf(item);
			return -1;
		}
		/// <summary>
		/// Определяет доступность кнопки кустомизации элемента
		/// </summary>
		/// <returns></returns>
		public bool IsCustomizingApplyEnabled()
		{
			// True only while the static customizing mode is on and at least one non-separator
			// item is Visible. For example, a panel whose only visible items are separators gives
			// false.
			bool res = false;

			if (IsCustomizingMode)
			{
				if (Items.Count(n => !(n is ContextPanelSeparatorModel) && n.Visibility == Visibility.Visible) > 0)
					res = true;
			}

			return res;
		}
		/// <summary>
		/// Заполняет контекстное меню для кустомизации
		/// </summary>
		public void FillGearMenu()
		{
			// Adds one entry per supported description type and then a separator, so each
			// non-empty list forms its own group. Each entry carries its description as OParam for
			// the visibility command. For example, two top buttons and no bottom items give the
			// two button entries, a separator, and the customize and reset entries: five in all.
			void fillItems(IReadOnlyList<ContextPanelItemDescription> items)
			{
				if (items.Count > 0)
				{
					foreach (ContextPanelItemDescription item in items)
					{
						// Button entries take their text and icon from a model built from the
						// description and are skipped if no model can be built; combo-state
						// entries get no text or icon here.
						if (item.Type == ContextPanelItemTypeEnum.Button)
						{
							ContextPanelButtonModel model = ContextPanelButtonModel.CreateFromDescription(item);
							if (model != null)
							{
								_gearMenuItems.Add(new MenuItem()
								{
									Command = new WpfCommandParams(0u, 0L, UILayerCommands.CMUN_CONTEXT_PANEL_ITEM_VISIBILITY) { OParam = item },
									Text = model.Header,
									IconSymbol = model.IconSymbol,
									IconFont = model.IconFont,
									CheckStyle = MenuItemStyleEnum.IconCheckBox,
									IsChecked = item.IsVisible
								});
							}
						}
						else if (item.Type == ContextPanelItemTypeEnum.ComboStateButton)
						{
							_gearMenuItems.Add(new MenuItem()
							{
								Command = new WpfCommandParams(0u, 0L, UILayerCommands.CMUN_CONTEXT_PANEL_ITEM_VISIBILITY) { OParam = item },
								CheckStyle = MenuItemStyleEnum.IconCheckBox,
								IsChecked = item.IsVisible
							});
						}
						else if (item.Type == ContextPanelItemTypeEnum.ComboBoxImage || item.Type == ContextPanelItemTypeEnum.ComboBoxStyle)
						{
							_gearMenuItems.Add(new MenuItem()
							{
								Command = new WpfCommandParams(0u, 0L, UILayerCommands.CMUN_CONTEXT_PANEL_ITEM_VISIBILITY) { OParam = item },
								Text = item.Header,
								IconSymbol = char.ConvertFromUtf32(0xED92),
								CheckStyle = MenuItemStyleEnum.IconCheckBox,
								IsChecked = item.IsVisible
							});
						}
						else if (item.Type == ContextPanelItemTypeEnum.ButtonList)
						{
							_gearMenuItems.Add(new MenuItem()
							{
								Command = new WpfCommandParams(0u, 0L, UILayerCommands.CMUN_CONTEXT_PANEL_ITEM_VISIBILITY) { OParam = item },
								Text = item.Header,
								IconSymbol = char.ConvertFromUtf32(0xEF63),
								CheckStyle = MenuItemStyleEnum.IconCheckBox,
								IsChecked = item.IsVisible
							});
						}
					}

					_gearMenuItems.Add(new Separator());
				}
			}

			// Cleared first so that repeated calls do not add duplicate entries.
			_gearMenuItems.Clear();

			// Reads the stored description, not the current item lists, so the check marks show
			// the stored IsVisible flags.
			ContextPanelDescription description = ResourcesManager.ResourcesData.GetContextPanel(ResourceId);
			if (description != null)
			{
				fillItems(description.TopItems);
				fillItems(description.BottomItems);
			}

			// The customize and reset entries are always appended, even when no panel description
			// is found.
			_gearMenuItems.Add(new MenuItem()
				{
					Command = new WpfCommandParams(0u, 0L, UILayerCommands.CMUN_CUSTOMIZE_CONTEXT_PANEL),
					Text = Utils.LocText(Properties.Resources.Segment_ContextMenuUICustomize),
					CheckStyle = MenuItemStyleEnum.PlainStyle,
				});

			_gearMenuItems.Add(new MenuItem()
				{
					Command = new WpfCommandParams(0u, 0L, UILayerCommands.CMUN_CONTEXT_PANEL_RESET),
					Text = Utils.LocText(Properties.Resources.MenuItem_ResetUIConfiguration),
					CheckStyle = MenuItemStyleEnum.PlainStyle
				});
		}
		/// <summary>
		/// Заполняет контекстное меню для кустомизации отдельного элемента
		/// </summary>
		public bool FillCustomizingContextMenu(ContextPanelItemModel item, List<MenuItem> menuItems)
		{
			// Appends to the caller's list instead of replacing it; the remove entry is always
			// added first.
			menuItems.Add(new MenuItem()
			{
				Text = Utils.LocText(Properties.Resources.ContextPanel_RemoveItem),
				Command = new WpfCommandParams(0u, 0L, UILayerCommands.CMUN_CONTEXT_PANEL_REMOVE_ITEM) { OParam = item }
			});

			// Visibility here means the Visibility property; collapsed items before this one do
			// not count as first.
			ContextPanelItemModel firstVisibleItem = GetItemCollection(item).FirstOrDefault(n => n.Visibility == Visibility.Visible);

			// The begin-group option is offered only for items that have a visible item before
			// them, and it is checked when a separator directly precedes the item (see
			// FindSeparator).
			if (item != firstVisibleItem)
			{
				bool beginGroupChecked = FindSeparator(item) != null;
				menuItems.Add(new MenuItem()
				{
					Text = Utils.LocText(Properties.Resources.ContextPanel_BeginGroup),
					CheckStyle = MenuItemStyleEnum.Checkable,
					IsChecked = beginGroupChecked,
					Command = new WpfCommandParams(0u, 0L, UILayerCommands.CMUN_CONTEXT_PANEL_BEGIN_GROUP) { OParam = item }
				});
			}

			// In test mode, every entry in the list gets its command's text as ItemUid, including
			// entries the caller added earlier.
			if (GuiSettings.ProductInfo.IsTestMode)
			{
				foreach (MenuItem curitem in menuItems)
					curitem.ItemUid = curitem.Command.ToString();
			}

			if (menuItems.Count > 0)
				return true;

			return false;
		}
		/// <summary>
		/// Включает / выключает перед собой разделитель
		/// </summary>
		/// <param name="item">Элемент, относительно которого включить / выключить разделитель</param>
		public void ToggleSeparator(ContextPanelItemModel item)
		{
			// Toggles on the item directly before this one, so calling it twice restores the
			// original list.
			ContextPanelSeparatorModel currentSeparator = FindSeparator(item);
			if (currentSeparator != null)
				RemoveItem(currentSeparator);
			else
			{
				ObservableItemsCollection<ContextPanelItemModel> collection = GetItemCollection(item);
				ContextPanelCollectionEnum collectionType = GetItemCollectionType(item);
				// The new separator is inserted at the item's own index, so the item moves down by
				// one. For example, an item at index 2 becomes index 3, with the separator at 2.
				int i = collection.IndexOf(item);

				// The separator gets an empty Id and is not marked default, so FillDesctiption
				// keeps it only while it is Visible, and UndoFill can match it to any separator
				// description with an empty Id.
				ContextPanelSeparatorModel model = new ContextPanelSeparatorModel(new ContextPanelItemDescription(string.Empty, string.Empty, false, ContextPanelItemTypeEnum.Separator));

				InsertItem(model, collectionType, i);
			}
		}
		/// <summary>
		/// Определяет видимость разделителя элементов
		/// </summary>
		/// <returns></returns>
		public Visibility GetRowsSeparatorVisibility()
		{
			// && binds tighter than ||, so the row separator shows when both rows have an
			// IsVisible item, or whenever customizing mode is on.
			if (_topItems.Count(n => n.IsVisible) > 0 && _bottomItems.Count(n => n.IsVisible) > 0 || IsCustomizingMode)
				return Visibility.Visible;

			return Visibility.Collapsed;
		}
		/// <summary>
		/// Применяет внесенные изменения
		/// </summary>
		public void ApplyCustomization()
		{
			// Writes the current lists back into the description that the resources return for
			// ResourceId.
			ContextPanelDescription description = ResourcesManager.ResourcesData.GetContextPanel(ResourceId);
			FillDesctiption(description);
		}
		/// <summary>
		/// Создает описание для контекстной панели
		/// </summary>
		/// <returns>Возвращает описание контекстной панели, если конекстная панель пуста - возвращает null</returns>
		public ContextPanelDescription CreateDescription()
		{
			// Returns null when no stored description exists for ResourceId; otherwise it returns
			// a new description with the same Id and AppId, filled from the current lists.
			ContextPanelDescription newDescription = null;
			
			ContextPanelDescription oldDescription = ResourcesManager.ResourcesData.GetContextPanel(ResourceId);
			if (oldDescription != null)
			{
				newDescription = new ContextPanelDescription(oldDescription.Id, oldDescription.AppId);
				FillDesctiption(newDescription);
			}

			return newDescription;
		}
		/// <summary>
		/// Сохраняет конфигурацию панели в ресурсы
		/// </summary>
		public void FillDesctiption(ContextPanelDescription panelDescription)
		{
			if (panelDescription != null)
			{
				// The description is emptied before it is rebuilt, so its new contents come only
				// from the current lists, in list order.
				panelDescription.Clear();
				applyCollection(_topItems, ContextPanelCollectionEnum.Top);
				applyCollection(_bottomItems, ContextPanelCollectionEnum.Bottom);
			}

			void applyCollection(ObservableItemsCollection<ContextPanelItemModel> collection, ContextPanelCollectionEnum collectionType)
			{
				foreach (ContextPanelItemModel item in collection)
				{
					if (item.ItemDescription != null)
					{
						// Items without a description (such as separators added by
						// AddTopSeparator) are never written. Hidden non-default items are
						// dropped, while hidden default items are kept with IsVisible false.
						if (item.ItemDescription.IsDefault || item.Visibility == Visibility.Visible)
						{
							ContextPanelItemDescription clonedDescription = item.ItemDescription.Clone();
							if (clonedDescription != null)
							{
								// The copy's IsVisible is set from the model's Visibility, not
								// from the original description, so customizing changes reach the
								// resources.
								clonedDescription.IsVisible = item.Visibility == Visibility.Visible;
								panelDescription.Add(clonedDescription, collectionType);
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Сбрасыват конфигурацию в ресурсах контекстной панели в состояние по умолчанию
		/// </summary>
		public void ResetCustomization()
		{
			// Only the resources change here; the items in this model stay as they are until the
			// panel is filled again.
			ContextPanelDescription description = ResourcesManager.ResourcesData.GetContextPanel(ResourceId);
			if (description != null)
			{
				string appId = description.AppId;
				ResourcesManager.ResourcesData.RemoveContextPanel(ResourceId);

				// For this built-in app id, the panel comes from the default resource set. For any
				// other app, the panel definitions are parsed again from the file at the app's
				// path with its extension changed to xml.
				if (appId == @"Braverio")
				{
					ResourcesData resData = new ResourcesData();
					ResourcesData.LoadDefault(ref resData);
					ResourcesManager.ResourcesData.AddContextPanel(resData.GetContextPanel(ResourceId));
				}
				else
					ResourceParser.ParseContextPanelsInFile(System.IO.Path.ChangeExtension(AppPaths.Instance.GetAppPath(appId), "xml"), appId);
			}
		}
		/// <summary>
		/// Изменяет видимость элемента, по его описанию
		/// </summary>
		/// <param name="description">Описание элемента панели</param>
		/// <param name="isVisible">Требуемое видимость</param>
		public void ChangeItemVisibility(ContextPanelItemDescription description, bool isVisible)
		{
			// Null descriptions and descriptions that match no item are ignored, and the
			// description's flag is then left unchanged.
			if (description != null)
			{
				// The match uses == against each item's own ItemDescription, so the caller must
				// pass the same description the model holds.
				ContextPanelItemModel item = FindItem(description);
				if (item != null)
				{
					item.Visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;
					// The description is updated too, so a later FillGearMenu or write-back shows
					// the new state.
					description.IsVisible = isVisible;

					this.RemoveSeparators();
				}
			}
		}
		/// <summary>
		/// Возращает модель выпадающего списка с кнопками-изображениями по идентификатору связанного ресурса
		/// </summary>
		/// <param name="resourceId">Идентификатор ресурса</param>
		/// <returns>Модель выпадающего списка с кнопками-изображениями</returns>
		public ContextPanelImageComboModel GetComboBoxImage(string resourceId)
		{
			// Because of ?., a null resourceId matches a combo whose ItemDescription is null, such
			// as one made by AddTopImageComboFromResource().
			return this.Items.OfType<ContextPanelImageComboModel>().FirstOrDefault(n => n.ItemDescription?.Id == resourceId);
		}
		/// <summary>
		/// Возвращает модель выпадающего списка стилей
		/// </summary>
		/// <param name="resourceId">Идентификатор ресурса</param>
		/// <returns>Модель выпадающего списка стилей</returns>
		public ContextPanelStyleComboModel GetComboBoxStyle(string resourceId)
		{
			return this.Items.OfType<ContextPanelStyleComboModel>().FirstOrDefault(n => n.ItemDescription?.Id == resourceId);
		}
		public ContextPanelListButtonModel GetButtonList(string resourceId)
		{
			return this.Items.OfType<ContextPanelListButtonModel>().FirstOrDefault(n => n.ItemDescription?.Id == resourceId);
		}
		#region Add top buttons

		/// <summary>
		/// Добавляет кнопку в верхнюю коллекцию контекстной панели на основе данных из ресурсов приложения
		/// </summary>
		/// <param name="resId">Идентификатор команды</param>
		public void AddTopButtonFromResource(string resId)
		{
			AddButtonFromResource(resId, _topItems);
		}
		public void AddTopButtonsGroupFromResource(string resId)
		{
			AddButtonsGroupFromResource(resId, _topItems);
		}
		public void AddTopStyleControl(ContextPanelStyleComboModel model)
		{
			_topItems.Add(model);
		}
		#endregion Add top buttons

		public void AddTopImageComboFromResource(string resGroupId, List<int> filter, int currentCommandId)
		{
			AddImageComboFromResource(resGroupId, filter, currentCommandId, _topItems);
		}
		public ContextPanelImageComboModel AddTopImageComboFromResource()
		{
			return AddImageComboFromResource(_topItems);
		}
		public void AddTopSeparator()
		{
			// The separator has no description, so FillDesctiption never writes it and UndoFill
			// cannot reuse it.
			_topItems.Add(new ContextPanelSeparatorModel(null));
		}

		#region Add bottom buttons

		/// <summary>
		/// Добавляет кнопку в нижнюю коллекцию контекстной панели на основе данных из ресурсов приложения
		/// </summary>
		/// <param name="resId">Идентификатор команды</param>
		public void AddBottomButtonFromResource(string resId)
		{
			AddButtonFromResource(resId, _bottomItems);
		}
		public void AddBottomButtonsGroupFromResource(string resId)
		{
			AddButtonsGroupFromResource(resId, _bottomItems);
		}
		public void AddBottomStyleControl(ContextPanelStyleComboModel model)
		{
			_bottomItems.Add(model);
		}
		#endregion Add bottom buttons
		
		public void AddBottomImageComboFromResource(string resGroupId, List<int> filter, int currentCommandId)
		{
			AddImageComboFromResource(resGroupId, filter, currentCommandId, _bottomItems);
		}
		public ContextPanelImageComboModel AddBottomImageComboFromResource()
		{
			return AddImageComboFromResource(_bottomItems);
		}
		public void AddBottomSeparator()
		{
			_bottomItems.Add(new ContextPanelSeparatorModel(null));
		}

		#endregion Public methods

		#region Services ###################################################################################################################

		/// <summary>
		/// Добавляет кнопку в целевую колекцию на основе данных из ресурсов приложения
		/// </summary>
		/// <param name="resId">Идентификатор команды</param>
		/// <param name="targetCollection">Целевая коллекция</param>
		private void AddButtonFromResource(string resId, ObservableCollection<ContextPanelItemModel> targetCollection)
		{
			// Buttons added from code get a description with AppId "Braverio" that is marked not
			// default.
			ContextPanelItemDescription description = new ContextPanelItemDescription(resId, @"Braverio", false, ContextPanelItemTypeEnum.Button);
			ContextPanelButtonModel model = ContextPanelButtonModel.CreateFromDescription(description);
			if (model != null)
				targetCollection.Add(model);
		}
		/// <summary>
		/// Добавляет группу кнопок в целевую коллекцию на основе данных из ресурсов
		/// </summary>
		/// <param name="resId">Идентификатор группы</param>
		/// <param name="targetCollection">Целевая коллекция</param>
		private void AddButtonsGroupFromResource(string resId, ObservableCollection<ContextPanelItemModel> targetCollection)
		{
			// An unknown group id adds nothing; group members for which no button model can be
			// built are skipped, and the rest are added in group order.
			CommandsGroup group = ResourcesManager.ResourcesData.GetCommandsGroup(resId);
			if (group != null)
			{
				foreach (string item in group.Items)
				{
					ContextPanelItemDescription description = new ContextPanelItemDescription(item, @"Braverio", false, ContextPanelItemTypeEnum.Button);
					ContextPanelButtonModel model = ContextPanelButtonModel.CreateFromDescription(description);
					if (model != null)
						targetCollection.Add(model);
				}
			}
		}
		/// <summary>
		/// Добавляет выпадающий список с кнопками-изображениями в целевую коллекцию на основе данных из ресурсов
		/// </summary>
		/// <param name="resGroupId"></param>
		/// <param name="filter"></param>
		/// <param name="currentCommandId"></param>
		/// <param name="targetCollection"></param>
		private void AddImageComboFromResource(
			string resGroupId, 
			List<int> filter, 
			int currentCommandId,
			ObservableCollection<ContextPanelItemModel> targetCollection)
		{
			// The combo is added to the collection first, and only then filled with the group and
			// given its selected command.
			ContextPanelImageComboModel model = new ContextPanelImageComboModel(null);
			targetCollection.Add(model);
			model.AddCommandsGroup(resGroupId, filter);
			model.SelectByCommandId(currentCommandId);
		}
		private ContextPanelImageComboModel AddImageComboFromResource(ObservableCollection<ContextPanelItemModel> targetCollection)
		{
			ContextPanelImageComboModel model = new ContextPanelImageComboModel(null);
			targetCollection.Add(model);
			return model;
		}
		/// <summary>
		/// Создает экземпляр управляющего элемента на основе описания
		/// </summary>
		/// <param name="description">Описание</param>
		/// <returns></returns>
		private ContextPanelItemModel CreateItem(ContextPanelItemDescription description)
		{
			ContextPanelItemModel model = null;

			// Each description type maps to one model type; Undefined and unknown types give null,
			// which the callers skip.
			switch (description.Type)
			{
				case ContextPanelItemTypeEnum.Button:
					model = ContextPanelButtonModel.CreateFromDescription(description);
					break;
				case ContextPanelItemTypeEnum.ComboStateButton:
					// A ComboStateButton description that is not a
					// ContextPanelComboStateButtonDescription also gives null.
					if (description is ContextPanelComboStateButtonDescription des)
						model = new ContextPanelComboStateButtonModel(des);
					break;
				case ContextPanelItemTypeEnum.ComboBoxImage:
					model = new ContextPanelImageComboModel(description);
					break;
				case ContextPanelItemTypeEnum.ComboBoxStyle:
					model = new ContextPanelStyleComboModel(description);
					break;
				case ContextPanelItemTypeEnum.Separator:
					model = new ContextPanelSeparatorModel(description);
					break;
				case ContextPanelItemTypeEnum.ButtonList:
					model = new ContextPanelListButtonModel(description);
					break;
				case ContextPanelItemTypeEnum.Undefined:
				default:
					break;
			}

			return model;
		}
		/// <summary>
		/// Возвращает коллекцию контекстной панели, в которой содержится элемент
		/// </summary>
		/// <param name="model">Элемент</param>
		/// <returns></returns>
		private ObservableItemsCollection<ContextPanelItemModel> GetItemCollection(ContextPanelItemModel model)
		{
			// Top is searched before bottom; a null model or one in neither collection gives null,
			// and callers check for that.
			if (model != null)
			{
				if (_topItems.FirstOrDefault(n => n == model) != null)
					return _topItems;
				else if (_bottomItems.FirstOrDefault(n => n == model) != null)
					return _bottomItems;
			}
			return null;
		}
		/// <summary>
		/// Возвращает разделитель перед элементом
		/// </summary>
		private ContextPanelSeparatorModel FindSeparator(ContextPanelItemModel item)
		{
			ContextPanelSeparatorModel separator = null;

			ObservableItemsCollection<ContextPanelItemModel> collection = GetItemCollection(item);

			if (collection != null)
			{
				int collectionIndex = collection.IndexOf(item);

				// Only the direct predecessor is checked, visible or not. An item at index 0, or
				// one not in a collection, has no separator.
				int beforeIndex = collectionIndex - 1;
				if (beforeIndex >= 0 && beforeIndex < collection.Count)
				{
					ContextPanelItemModel currentItem = collection.ElementAt(beforeIndex);
					if (currentItem is ContextPanelSeparatorModel)
						separator = (ContextPanelSeparatorModel)currentItem;
				}
			}

			return separator;
		}
		/// <summary>
		/// Находит элемент по его описанию
		/// </summary>
		/// <param name="description">Описание элемента панели</param>
		/// <returns></returns>
		private ContextPanelItemModel FindItem(ContextPanelItemDescription description)
		{
			// Searches top and then bottom, and returns the first item whose ItemDescription is
			// this exact description (by ==).
			return Items.FirstOrDefault(n => n.ItemDescription == description);
		}
		/// <summary>
		/// Удаляет разделители в начале и конце контекстной панели, а также двойные разделители подряд
		/// Применятся ТОЛЬКО ДЛЯ ПАНЕЛЕЙ в ресурсах
		/// </summary>
		public void RemoveSeparators()
		{
			// Nothing is trimmed unless a stored description exists for ResourceId. Removed
			// separators are also deleted from that description so that it stays in step with the
			// lists.
			ContextPanelDescription panelDescription = ResourcesManager.ResourcesData.GetContextPanel(ResourceId);

			if (panelDescription != null)
			{
				remove(_topItems);
				remove(_bottomItems);
			}

			void remove(ObservableItemsCollection<ContextPanelItemModel> collection)
			{
				// The leading and trailing checks look at IsVisible items and run once each,
				// before the duplicate pass.
				ContextPanelItemModel firstVisibleItem = collection.FirstOrDefault(n => n.IsVisible);
				if (firstVisibleItem is ContextPanelSeparatorModel)
				{
					RemoveItem(firstVisibleItem);
					panelDescription.Remove(firstVisibleItem.ItemDescription);
				}

				ContextPanelItemModel lastVisibleItem = collection.LastOrDefault(n => n.IsVisible);
				if (lastVisibleItem is ContextPanelSeparatorModel)
				{
					RemoveItem(lastVisibleItem);
					panelDescription.Remove(lastVisibleItem.ItemDescription);
				}

				// Holds the nearest separator found so far, going from the end of the list, with
				// only hidden items since; any visible non-separator resets it.
				ContextPanelSeparatorModel previousItem = null;

				// The walk runs backwards, so removing a separator at a higher index does not
				// shift the indices still to be visited.
				for (int i = collection.Count - 1; i >= 0; i--)
				{
					if (collection[i].IsVisible)
					{
						ContextPanelItemModel currentItem = collection[i];
						if (currentItem is ContextPanelSeparatorModel)
						{
							if (previousItem == null)
								previousItem = currentItem as ContextPanelSeparatorModel;
							else
							{
								// Of two visible separators with nothing visible between them, the
								// later one is removed. For example, visible A, S1, S2, B becomes
								// A, S1, B.
								RemoveItem(previousItem);
								panelDescription.Remove(previousItem.ItemDescription);

								previousItem = currentItem as ContextPanelSeparatorModel;
							}
						}
						else
							previousItem = null;
					}
				}
			}
		}

		#endregion Services
	}
}
