using GuiElements.ApplicationModels;
using GuiElements.Commands;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.GuiSettings;
using GuiElements.LayoutManager;
using GuiElements.Localization.Provider;
using GuiResources;
using GuiUtils.Debug;
using GuiUtils.Test;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Media;

namespace GuiElements.ToolBarTray.Model
{
	#region ToolBarSplitCommandModel класс
	/// <summary>
	/// Split button whose face (header, icons, tooltip, command) mirrors the last picked item of
	/// its list; the pick per document type is kept in a static map shared by all instances.
	/// </summary>
	public class ToolBarSplitCommandModel : ToolBarCommandModel, ISplitCommand, ITestHintable
	{
		#region Поля и свойства
		protected List<MenuItem> _items; // Список подчиненных элементов
		protected MenuItem latestItem;	// Последняя выбранный (отображаемый) подчиненный элемент
		private bool _isActiveItemIncluded;
		public bool _isDragDropHighlight;
		//------------------------------------------
		static Dictionary<string, Dictionary<string, CommandParams>> _latestDocCommands = new Dictionary<string, Dictionary<string, CommandParams>>();
		/// <summary>
		/// Scratch list filled and cleared within one RememberLatestCommand call.
		/// </summary>
		static List<string> _commandGroupIdList = new List<string>();
		/// <summary>
		/// Конструктор статического класса
		/// </summary>
		static ToolBarSplitCommandModel()
		{
			// Runs once per process, before any instance exists, so restored picks are available
			// to the first Add.
			DeserializeLatestCommands();
		}
		/// <summary>
		/// Конструктор класса
		/// </summary>
		public ToolBarSplitCommandModel()
		{
			_isActiveItemIncluded = true;
			_items = new List<MenuItem>();
		}
		public ToolBarSplitCommandModel(CommandParams cmdParams)
			: this()
		{
			base.Command = cmdParams;
		}
		/// <summary>
		/// Возвращает команду
		/// </summary>
		public override CommandParams Command
		{
			// With no items yet there is no latest item, so an empty CommandParams is returned
			// rather than null.
			get
			{
				if (latestItem != null)
					return latestItem.Command;
				return new CommandParams();
			}

		}
		/// <summary>
		/// Возвращает или устанавливает режим нажатия кнопки
		/// </summary>
		public override bool IsChecked
		{
			get => base.IsChecked;
			set
			{
				// When the button is being unchecked, the face falls back to the first item or the
				// remembered pick; this assumes at least one item was added, since First throws on
				// an empty list.
				if (base.IsChecked && !value)
				{
					base.IsChecked = false;
					if (!Settings.SaveLatestCommand)
					{
						SetLatestCommand(_items.First().Command);
					}
					else
					{
						RestoreLatestCommand();
					}
				}
				base.IsChecked = value;
			}
		}
		/// <summary>
		/// Возвращает или устанавливает, разрешено ли включение активного элемента в список Items
		/// </summary>
		public bool IsActiveItemIncluded
		{
			get { return _isActiveItemIncluded; }
			set { _isActiveItemIncluded = value; }
		}
		/// <summary>
		/// Возвращает активный элемент списка
		/// </summary>
		public MenuItem ActiveItem
		{
			get { return latestItem; }
		}
		/// <summary>
		/// Возвращает дочерние элементы; активный элемент - только если разрешено его включение
		/// </summary>
		public virtual List<MenuItem> Items
		{
			get
			{
				// Items with a zero WParam are always left out of the list.
				if (_isActiveItemIncluded)
					return _items.Where(n => n.Command.WParam != 0).ToList();
				// Here only positive WParam values pass, and the active item's command is removed;
				// this dereferences latestItem, so it needs at least one added item.
				return _items.Where(n => n.Command.WParam > 0 && n.Command != latestItem.Command).ToList();
			}
		}

		/// <summary>
		/// Everything after the first added item, regardless of WParam or the active item.
		/// </summary>
		public virtual List<MenuItem> ItemsWoTopmost => _items.Skip(1).ToList();

		public virtual List<MenuItem> TEST_AllItems => _items.ToList();
		/// <summary>
		/// Возвращает заголовок кнопки
		/// </summary>
		public override string Header
		{
			get
			{
				if (latestItem != null)
					return latestItem.Text;
				return null;
			}
		}
		/// <summary>
		/// Возвращает описание кнопки
		/// </summary>
		public override string Description
		{
			get
			{
				if (latestItem != null)
					return DescReader.Instance.GetDescription(latestItem.ResourceId);
				return string.Empty;
			}
		}
		/// <summary>
		/// Возвращает символическую иконку кнопки
		/// </summary>
		public override string IconSymbol
		{
			get
			{
				if (latestItem != null)
					return latestItem.IconSymbol;
				return null;
			}
		}
		/// <summary>
		/// Возвращает символический шрифт иконок кнопки
		/// </summary>
		public override FontFamily IconFont
		{
			get
			{
				if (latestItem != null)
					return latestItem.IconFont;
				return null;
			}
		}
		public override FontFamily IconAccentFont
		{
			get
			{
				if (latestItem != null)
					return latestItem.IconAccentFont;
				return null;
			}
		}
		public override FontFamily IconColor1Font
		{
			get
			{
				if (latestItem != null)
					return latestItem.IconColor1Font;
				return null;
			}
		}
		public override FontFamily IconColor2Font
		{
			get
			{
				if (latestItem != null)
					return latestItem.IconColor2Font;
				return null;
			}
		}
		public override FontFamily IconColor3Font
		{
			get
			{
				if (latestItem != null)
					return latestItem.IconColor3Font;
				return null;
			}
		}
		public override bool ForceMonochrome
		{
			get
			{
				if (latestItem == null)
					return false;

				return latestItem.ForceMonochrome;
			}
		}
		public bool IsAutoIcon
		{
			get
			{
				if (latestItem == null)
					return false;

				return latestItem.IsAutoIcon;
			}
		}
		public bool IsDragDropHighlight
		{
			get { return _isDragDropHighlight; }
			set
			{
				if (_isDragDropHighlight != value)
				{
					_isDragDropHighlight = value;
					NotifyPropertyChanged(nameof(IsDragDropHighlight));
				}
			}
		}
		public string Uid
		{
			// Group and plain split buttons get different prefixes so equal commands still yield
			// distinct ids.
			get { return (this.ItemType != ToolBarItemTypeEnum.CommandGroup ? "|ToolBarSplitCommand" : "|ToolBarSplitCommandGroup") + this.Command + "|"; }
		}

		#endregion

		#region Методы ...
		/// <summary>
		/// Просериализует состояние последних команд
		/// </summary>
		public static void SerializeLatestCommands()
		{
			if (!Settings.SaveLatestCommand)
				return;

			try
			{
				if (!Directory.Exists(FilePath.UiConfigDirectory))
					Directory.CreateDirectory(FilePath.UiConfigDirectory);

				DataContractSerializer serializer = new DataContractSerializer(typeof(Dictionary<string, Dictionary<string, CommandParams>>));
				// FileMode.Create truncates any previous file, so the whole map is rewritten on
				// each save.
				using (Stream stream = new FileStream(FilePath.LatestCommandsBinFile, FileMode.Create, FileAccess.Write, FileShare.None))
				{
					serializer.WriteObject(stream, _latestDocCommands);
				}
			}
			catch (Exception ex)
			{
				// Save failures are only logged; the in-memory map stays as it was.
				Logger.Instance.Log(System.Diagnostics.TraceEventType.Error, string.Format("{0}{1} Exception: {2}", nameof(SerializeLatestCommands), " : ошибка сериализации.", ex.Message));
			}
		}
		/// <summary>
		/// Роиндерсиалзует состояние последних команд
		/// </summary>
		public static void DeserializeLatestCommands()
		{
			if (!Settings.SaveLatestCommand)
				return;

			if (File.Exists(FilePath.LatestCommandsBinFile))
			{
				try
				{
					using (Stream stream = File.OpenRead(FilePath.LatestCommandsBinFile))
					{
						DataContractSerializer deserializer = new DataContractSerializer(typeof(Dictionary<string, Dictionary<string, CommandParams>>));
						// A read failure is logged and leaves the map empty, so buttons fall back
						// to their first item.
						_latestDocCommands = (Dictionary<string, Dictionary<string, CommandParams>>)deserializer.ReadObject(stream);
					}
				}
				catch (Exception ex)
				{
					Logger.Instance.Log(System.Diagnostics.TraceEventType.Error, string.Format("{0}{1} Exception: {2}", nameof(DeserializeLatestCommands), " : ошибка десериализации.", ex.Message));
				}
			}
		}
		/// <summary>
		/// Добавляет элемент в список
		/// </summary>
		/// <param name="item">Добавляемый элемент</param>
		public void Add(MenuItem item)
		{
			if (item == null)
				return;

			// The handler is attached on every add; adding the same item twice subscribes it
			// twice.
			_items.Add(item);
			item.PropertyChanged += MenuItem_PropertyChanged;
			if (latestItem == null)
			{
				// The first added item triggers a restore; RestoreLatestCommand returns false
				// when it cannot look up a stored pick, and then this item becomes the face.
				if (!Settings.SaveLatestCommand || !RestoreLatestCommand())
					SetLatestCommand(item.Command);
			}
			// While the first item stands in, a stored pick added later still becomes the face.
			else if (Settings.SaveLatestCommand && latestItem == _items[0])
				RestoreLatestCommand();
			DetermineIsEnabled();
		}
		/// <summary>
		/// Вставляет элемент в список
		/// </summary>
		/// <param name="index">Индекс вставляемого элемента</param>
		/// <param name="item">Вставляемый элемент</param>
		public void Insert(int index, MenuItem item)
		{
			// Index must point at an existing slot, so this cannot append; an empty list rejects
			// every insert.
			if (item == null || index < 0 || index >= _items.Count)
				return;

			_items.Insert(index, item);
			item.PropertyChanged += MenuItem_PropertyChanged;

			if (latestItem == null)
			{
				if (!Settings.SaveLatestCommand || !RestoreLatestCommand())
					SetLatestCommand(item.Command);
			}
			DetermineIsEnabled();
		}
		/// <summary>
		/// Возвращает перечень связанных с моделью состояния объектов
		/// </summary>
		/// <returns>Перечень связанных с моделью состояния объектов</returns>
		public override IEnumerable<IStateAware> GetChildStateAwareModels()
		{
			return _items.Cast<IStateAware>();
		}
		/// <summary>
		/// Запоминает последнюю выбранную команду
		/// </summary>
		/// <param name="command">команда</param>
		/// <param name="dataContext">текущий контекст данных, в котором выполнена команда</param>
		public static void RememberLatestCommand(CommandParams command, DataContext dataContext)
		{
			if (!Settings.SaveLatestCommand) return;

			if (command == null || dataContext == null) return;

			string baseDocType = dataContext.BaseDocType;
			if (string.IsNullOrEmpty(baseDocType)) return;

			// Collects the ResourceIds of every split button in this tray that holds the command.
			foreach (ToolBarSplitCommandModel splitModel in dataContext.ToolBarTrayModel.FindSplitButtons(command))
			{
				if (!_commandGroupIdList.Contains(splitModel.ResourceId))
				{
					_commandGroupIdList.Add(splitModel.ResourceId);
				}
			}

			foreach (string commandGroupId in _commandGroupIdList)
			{
				Dictionary<string, CommandParams> latestCommands = null;
				if (!_latestDocCommands.ContainsKey(baseDocType))
				{
					latestCommands = new Dictionary<string, CommandParams>();
					_latestDocCommands.Add(baseDocType, latestCommands);
				}
				else
				{
					latestCommands = _latestDocCommands[baseDocType];
				}
				// Writes only when the group has no entry or the stored command differs, so
				// repeating the same pick skips the refresh of other windows.
				if ((latestCommands.ContainsKey(commandGroupId) && latestCommands[commandGroupId] != command) || !latestCommands.ContainsKey(commandGroupId))
				{
					// Stores a copy, so later changes to the caller's instance do not alter the
					// map.
					latestCommands[commandGroupId] = new CommandParams(command);
					var allLayoutManagers = LayoutManager.LayoutManager.AllLayoutManagers.Values;
					foreach (LayoutManager.LayoutManager layoutManager in allLayoutManagers)
					{
						var dataCtx = layoutManager.CurrentDataContext;
						if (dataCtx.DataContextMode != DataContextModeEnum.Document)
							continue;

						// Pushes the new pick to every open document window, not just the one
						// where the command ran.
						dataCtx.ToolBarTrayModel?.RestoreLatestCommand(commandGroupId);
					}
				}
			}

			// Cleared so the next call starts from only its own groups.
			_commandGroupIdList.Clear();
		}
		/// <summary>
		/// Восстанавливает состояние последних команд
		/// </summary>
		/// <returns></returns>
		public bool RestoreLatestCommand()
		{
			bool isCommandFromSerializedLatest = false;
			// Only command groups remember a pick, and a checked button keeps its current face.
			if (ItemType != ToolBarItemTypeEnum.CommandGroup || IsChecked)
				return isCommandFromSerializedLatest;

			if (!Settings.SaveLatestCommand)
			{
				SetLatestCommand(_items.First().Command);
				return isCommandFromSerializedLatest;
			}

			// Without a data context or document type the stored map cannot be consulted, so false
			// is returned and the face is left alone.
			DataContext currentDataContext = ModelContext;
			if (currentDataContext == null)
				return isCommandFromSerializedLatest;

			string baseDocType = currentDataContext.BaseDocType;
			if (string.IsNullOrEmpty(baseDocType))
				return isCommandFromSerializedLatest;

			if (_latestDocCommands.ContainsKey(baseDocType))
			{
				Dictionary<string, CommandParams> latestCmd = _latestDocCommands[baseDocType];
				if (latestCmd.ContainsKey(ResourceId) && _items.Any(n => n.Command == latestCmd[ResourceId]))
				{
					SetLatestCommand(latestCmd[ResourceId]);
					isCommandFromSerializedLatest = true;
				}
			}

			if (isCommandFromSerializedLatest)
				return isCommandFromSerializedLatest;

			// No stored pick for this type, or one that is not among the items, falls back to the
			// first item but still reports true, so Add does not override it.
			SetLatestCommand(_items.First().Command);
			isCommandFromSerializedLatest = true;

			return isCommandFromSerializedLatest;
		}
		/// <summary>
		/// Сбрасывает состояние последних команд
		/// </summary>
		public static void ResetLatestCommands()
		{
			_latestDocCommands.Clear();

			// Deleting the file also stops the next start from restoring the old picks.
			if (File.Exists(FilePath.LatestCommandsBinFile))
				File.Delete(FilePath.LatestCommandsBinFile);

			foreach (DataContext ctx in DataContext.AllDataContextList)
			{
				if (ctx.DataContextMode != DataContextModeEnum.Document)
					continue;

				// Passing null makes each document tray reset its groups after the map was
				// cleared.
				ctx.ToolBarTrayModel?.RestoreLatestCommand(null);
			}
		}
		/// <summary>
		/// Устанавливает альтернативную команду
		/// </summary>
		/// <param name="commandParams">Параметры команды</param>
		public void SetLatestCommand(CommandParams commandParams)
		{
			// Commands not in the list, or already shown, change nothing and raise no
			// notifications.
			MenuItem foundItem = _items.Where(n => n.Command == commandParams).FirstOrDefault();
			if (foundItem != null && foundItem != latestItem)
			{
				latestItem = foundItem;
				ToolTipDefinition = latestItem.ToolTipDefinition;

				NotifyPropertyChanged("Header");
				NotifyPropertyChanged("IconSymbol");
				NotifyPropertyChanged("IconFont");
				NotifyPropertyChanged("IconAccentFont");
				NotifyPropertyChanged("IconColor1Font");
				NotifyPropertyChanged("IconColor2Font");
				NotifyPropertyChanged("IconColor3Font");
				NotifyPropertyChanged("ForceMonochrome");
				// Items hides the active item only in this mode, so its contents change with the
				// pick.
				if (!_isActiveItemIncluded)
					NotifyPropertyChanged("Items");
				NotifyPropertyChanged("Command");
			}
		}
		/// <summary>
		/// Возвращает перечень маркёров элемента ToolBarTray для поиска команд
		/// </summary>
		/// <returns>Перечень маркёров команд для поиска команд</returns>
		public override IEnumerable<SearchCommandToken> SearchTokens()
		{
			// Uses the filtered Items, so hidden entries are not offered by command search.
			foreach (MenuItem item in Items)
			{
				var searchToken = new SearchCommandToken()
				{
					Text = item.Header,
					Command = item.Command,
					IconSymbol = item.IconSymbol,
					IconFont = item.IconFont,
					IntrinsicModel = item
				};
				yield return searchToken;
			}
		}
		/// <summary>
		/// Проверяет, содержит ли split button определённую команду
		/// </summary>
		public bool ContainsCommand(CommandParams command)
		{
			return Items.Any(n => n.Command == command);
		}
		/// <summary>
		/// Возвращет TRUE, если строка поиска найдена в Header.
		/// Отличается от базового класса тем, что ищет среди подчиненных команд
		/// </summary>
		/// <param name="searchQuery"> Строка поиска</param>
		/// <returns> Истина или ложь</returns>
		public override bool HeaderSearchQuery(string searchQuery)
		{
			//Поиск идет среди подчиненных команд
			bool checkResult = Items.Any(n => DictionaryProvider.Instance.CurrentCultureInfo.CompareInfo.IndexOf(n.Header, searchQuery, CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace) >= 0);

			return checkResult;
		}
		#endregion

		#region Методы защищённые
		/// <summary>
		/// Определяет состояние кнопки: доступна, недоступна
		/// </summary>
		protected virtual void DetermineIsEnabled()
		{
			// The button stays enabled while any listed item is enabled; with no listed items it
			// is disabled.
			IsEnabled = Items.Any(n => n.IsEnabled);
		}
		#endregion

		#region Методы обработки событий
		/// <summary>
		/// Возникает при изменении пункта меню
		/// </summary>
		/// <param name="sender">Источник</param>
		/// <param name="e">Event args</param>
		private void MenuItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "IsChecked")
			{
				MenuItem item = sender as MenuItem;
				// Only checking an item updates the face; unchecking an item is ignored here.
				if (item.IsChecked)
				{
					SetLatestCommand(item.Command);
					IsChecked = true;
				}
			}

			if (e.PropertyName == "IsEnabled")
			{
				// При любом изменении состояния любого node определяем, доступна ли эта Split-кнопка
				DetermineIsEnabled();
			}
		}

		public string GetHint()
		{
			return Header;
		}
		#endregion
	}
	#endregion
}
