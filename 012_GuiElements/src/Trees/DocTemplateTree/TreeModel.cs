/*
 * Builds, fills and filters the document template tree. One lazily created instance keeps a root
 * Items collection holding a favorites node, a system templates node, a config templates folder
 * (left out in test mode) and user-added top folders, each placed right after the system node.
 * FillTemplates rebuilds the tree: it marks the favorite state of system templates, scans disk
 * folders recursively through FillNode, restores the saved favorites order, and then calls
 * Filtration to put a predicate on the default CollectionView. Favorite ids and user folder paths
 * persist through Config; the constructor only loads them, so template types and system templates
 * must be registered before FillTemplates or LoadConfig(true) runs.
 */
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.GuiSettings;
using GuiElements.Localization.Provider;
using GuiElements.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Windows.Data;

namespace GuiElements.Trees.DocTemplateTree
{
	using Utils = GuiElements.Localization.Provider.Utils;
	public class TreeModel : BaseModel
	{
		#region ... Свойства для xaml ...
		public bool IsContextMenuEnabled { get; set; } = true;
		#endregion

		#region Конструктор и деструктор

		public TreeModel()
		{
			// GetDefaultView returns the shared view over Items, so a control bound to Items sees
			// the filter Filtration sets here; it must exist before any filtering.
			CollectionView = CollectionViewSource.GetDefaultView(Items) as CollectionView;
			Add(_favoritesNode);
			Add(_systemTemplatesNode);
			if (!ProductInfo.IsTestMode)
			{// При запуске из тестов (ProductInfo.IsTestMode == true) запрещаем добавлять путь К документам из базы.
				Add(_configTemplatesNode);
			}
			// Loads only the saved lists; no folder is scanned here.
			LoadConfig();
		}
		#endregion

		#region Public fields
		public static TreeModel Instance
		{
			get
			{
				// The first access runs the constructor, which also reads the saved config.
				if (_instance == null)
				{ _instance = new TreeModel(); }
				return _instance;
			}
		}
		public ObservableItemsCollection<BaseItemModel> Items { get { return _items; } }
		public CollectionView CollectionView
		{
			get { return _collectionView; }
			set
			{
				_collectionView = value;
				NotifyPropertyChanged("CollectionView");
			}
		}
		public bool IsFilterExpanded
		{
			get { return _isFilterExpanded; }
			set
			{
				_isFilterExpanded = value;
				NotifyPropertyChanged("IsFilterExpanded");
			}
		}
		public string SearchQuery
		{
			get { return _searchQuery; }
			set
			{
				_searchQuery = value;
				NotifyPropertyChanged("SearchQuery");
			}
		}
		public List<TemplateTypeDescription> TemplatesTypeList { get { return _templatesTypeList; } }
		public static List<string> ExpandedNodesList { get { return _expandedNodesList; } }
		/// <summary>
		/// Set to (false, id) for a user folder added with restore false.
		/// </summary>
		public (bool isFavorites, string id) SelectedNodeInfo { get; set; }
		public bool LockDuringFiltration { get; set; }
		/// <summary>
		/// When non-empty, replaces the checkbox-driven type filter in Filtration.
		/// </summary>
		internal string ExtensionFilter { get; set; }
		#endregion

		#region Public methods

		public void Add(BaseItemModel item)
		{
			if (item != null)
			{
				// In test mode each added item gets a Uid such as "|Item7|", built from
				// BaseItemModel.UidCounter.
				if (ProductInfo.IsTestMode)
				{
					item.Uid = string.Format("|Item{0}|", BaseItemModel.UidCounter);
				}
				_items.Add(item);
			}
		}
		public void Insert(int index, BaseItemModel item)
		{
			// A null item or an out-of-range index is silently ignored; an index equal to Count
			// appends.
			if (item != null && index >= 0 && index <= _items.Count)
			{
				if (ProductInfo.IsTestMode)
				{
					item.Uid = string.Format("|Item{0}|", BaseItemModel.UidCounter);
				}
				_items.Insert(index, item);
			}
		}
		/// <summary>
		/// Обновить узел Избранное. 
		/// В том числе обновить статус избранного у всех одинаковых файлов находящихся в разных директориях 
		/// </summary>
		/// <param name="item"></param>
		public void UpdateFavoriteNode(TemplateItemModel item)
		{
			if (item != null)
			{
				if (item.IsFavorite) // Шаблон добавлен в список избранных
				{
					// The id is recorded once in the persisted list, and Filtration reruns when
					// the favorites node goes from empty to one item.
					if (!string.IsNullOrEmpty(item.Id) && !_favoriteTemplatesList.Contains(item.Id))
					{
						_favoriteTemplatesList.Add(item.Id);
					}
					_favoritesNode.AddFavorite(item);
					if (_favoritesNode.Items.Count == 1)
					{
						Filtration();
					}
				}
				else // Шаблон удален из списка избранных
				{
					// Removing an id that is not in the list does nothing.
					_favoriteTemplatesList.Remove(item.Id);
					_favoritesNode.RemoveFavorite(item);
				}
				// Обновляемый док мог находиться в разных корневых папках. Обновляем статус избранного для всех
				foreach (var template in _allTemplatesList)
				{
					// Copies the flag to every other scanned template with the same Id, so the
					// same file shown under several roots stays consistent.
					if (template != item && template.Id == item.Id)
					{
						template.IsFavorite = item.IsFavorite;
					}
				}
			}
		}

		public bool IsFavoriteTemplate(string id)
		{
			return _favoriteTemplatesList.Contains(id);
		}

		public void AddTemplateType(string name, string extension)
		{
			// Empty values and already registered extensions are skipped, so the first
			// registration wins; the match is ordinal and case-sensitive.
			if (string.IsNullOrEmpty(name) == false && string.IsNullOrEmpty(extension) == false
				&& _templatesTypeList.Find(n => n.Extension == extension) == null)
			{
				TemplateTypeDescription item = new TemplateTypeDescription { Name = name, Extension = extension };
				_templatesTypeList.Add(item);
			}
		}
		public void SetSystemTemplatesPath(string templatesDir)
		{
			// The header is the last path segment, e.g. "C:\Data\Templates" gives "Templates"; a
			// trailing separator gives an empty header.
			_configTemplatesNode.Header = Path.GetFileName(templatesDir);
			_configTemplatesNode.Path = templatesDir;
		}
		public void FillTemplates()
		{
			// Both lists are cleared first because FillNode and UpdateFavoriteNode refill them
			// during this rebuild.
			_allTemplatesList.Clear();
			_favoritesNode.Clear();
			foreach (var template in _systemTemplatesNode.Items.OfType<TemplateItemModel>())
			{
				template.IsFavorite = IsFavoriteTemplate(template.Id);
				UpdateFavoriteNode(template);
			}
			if (!ProductInfo.IsTestMode)
			{// При запуске из тестов (ProductInfo.IsTestMode == true) запрещаем добавлять пути К документам из базы.
				// The config folder is rescanned, dropped from Items when it has no template, and
				// appended at the end again once it has some.
				_configTemplatesNode.Clear();
				FillNode(new DirectoryInfo(_configTemplatesNode.Path), _configTemplatesNode);
				if (_configTemplatesNode.Items.Count == 0)
				{
					Items.Remove(_configTemplatesNode);
				}
				else
				{
					if (!Items.Contains(_configTemplatesNode))
					{
						Insert(Items.Count, _configTemplatesNode);
					}
				}
			}
			FillUserTemplateDirectories();
			if (_favoriteTemplatesList.Count > 0)
			{ // Скопируем список избранного в первоначальном порядке
				// Rebuilds the favorites node in saved id order: with saved ids [B, A] and nodes
				// A, B, C it becomes B, A, so C is dropped and saved ids with no node are skipped.
				var tempFavoriteNode = new BaseItemModel[_favoritesNode.Items.Count];
				_favoritesNode.Items.CopyTo(tempFavoriteNode, 0);
				_favoritesNode.Clear();
				foreach (string id in _favoriteTemplatesList)
				{
					var node = tempFavoriteNode.FirstOrDefault(x => x.Id == id);
					if (node != null)
					{
						_favoritesNode.Items.Add(node);
					}
				}
			}
			Filtration();
		}

		public void AddSystemTemplate(string header, string icon, string baseDocId, string docId, string templateId)
		{
			// Favorite state for the new item is applied only by the next FillTemplates.
			_systemTemplatesNode.Add(TemplateItemModel.CreateDocTypeItem(header, icon, baseDocId, docId, templateId));
		}

		public void SetDefaultTemplatePath(string id, string path)
		{
			var item = _systemTemplatesNode.Items.
					OfType<TemplateItemModel>().FirstOrDefault(n => n.Id == id);
			if (item != null)
			{
				item.TemplatePath = path;
			}
		}
		public void AddUserTemplateDirectory(string path, bool restore = false)
		{
			if (string.IsNullOrEmpty(path))
			{ return; }
			// restore true re-adds a path that is already listed, so the duplicate check and the
			// list insert are skipped.
			if (restore == false && _userTemplateDirectoriesList.Contains(path))
			{ return; }
			if (restore == false)
			{
				_userTemplateDirectoriesList.Add(path);
			}
			// A path already shown as a top folder is not added twice, even though it stays in the
			// list.
			if (Items.OfType<TopDirectoryItemModel>().FirstOrDefault(n => n.Path == path) == null)
			{
				DirectoryInfo dirinfo = new DirectoryInfo(path);
				var folder = new TopDirectoryItemModel(dirinfo.Name, dirinfo.FullName)
				{
					AllowDelete = true,
					IsInaccessible = (!dirinfo.Exists),
					IsExpanded = ExpandedNodesList.Contains(path)
				};
				if (restore == false)
				{ SelectedNodeInfo = (false, folder.Id); }
				// Each insert goes directly after the system node, so when
				// FillUserTemplateDirectories restores the list, later paths end up above earlier
				// ones.
				int pos = Items.IndexOf(_systemTemplatesNode) + 1;
				Insert(pos, folder);
				FillNode(dirinfo, folder);
				// Переинициализация заголовков у всех папок шаблонов.
				foreach (var item in Items.OfType<TopDirectoryItemModel>())
				{
					// All user folder headers are rebuilt because a new path can make another
					// folder's short name ambiguous.
					if ((item.IsSystemTemplates == false) && (item.IsConfigTemplates == false))
					{
						item.Header = BuildDirectoryName(item.Path, _userTemplateDirectoriesList);
					}
				}
				Filtration();
			}
		}
		public bool IsTemplateExtension(string ext)
		{
			return _templatesTypeList.Find(n => n.Extension == ext) != null;
		}
		public void RemoveUserTemplateDirectory(string path)
		{
			if (string.IsNullOrEmpty(path))
			{ return; }

			var folder = Items.OfType<TopDirectoryItemModel>().FirstOrDefault(n => n.Path == path);
			if (folder != null)
			{
				// Clears favorites inside the folder before removing it; the config file changes
				// only on SaveConfig.
				folder.UnfavoriteAllNodes();
				_userTemplateDirectoriesList.Remove(path);
				Items.Remove(folder);
			}
		}
		public void FillUserTemplateDirectories()
		{
			// Удалим все пользовательские каталоги
			for (int i = Items.Count - 1; i >= 0; i--)
			{
				var item = Items[i] as TopDirectoryItemModel;
				if (item != null && item.IsSystemTemplates == false && item.IsConfigTemplates == false)
				{
					Items.RemoveAt(i);
				}
			}
			// Заполним их заново
			foreach (var path in _userTemplateDirectoriesList)
			{
				AddUserTemplateDirectory(path, true);
			}
		}
		/// <summary>
		/// Depth first: each subfolder is filled recursively, subfolders with no template anywhere
		/// below are pruned, and then this folder's template files are added.
		/// </summary>
		public void FillNode(DirectoryInfo dirParent, BaseItemModel nodeParent)
		{
			if (dirParent.Exists == false)
			{ return; }
			try
			{
				foreach (var dir in dirParent.EnumerateDirectories())
				{
					// An error on one entry skips only that entry; an error while enumerating
					// skips the rest of this folder.
					try
					{
						DirectoryItemModel item = new DirectoryItemModel(dir.Name, dir.FullName);
						if (nodeParent == null)
						{
							Add(item);
						}
						else
						{
							nodeParent.Add(item);
						}
						FillNode(dir, item);
					}
					catch (Exception)
					{ }
				}
				// Удаляем вложенные во все папки лишние пустые папки (не содержащие шаблонов ни в какой степени вложенности)
				// Имена этих папок показывались в дереве - Безсмысленнный показ пустых папок!!!
				for (int i = nodeParent.Items.Count - 1; i >= 0; i--)
				{
					var dirItem = nodeParent.Items[i] as DirectoryItemModel;
					if (dirItem != null && dirItem.ContainsTemplateInHierarchy == false)
					{
						nodeParent.Remove(dirItem);
					}
				}
				foreach (var file in dirParent.EnumerateFiles())
				{
					try
					{
						// Only extensions registered through AddTemplateType pass, with an exact
						// case match.
						if (this.IsTemplateExtension(file.Extension) == true)
						{
							TemplateItemModel item = TemplateItemModel.CreateTemplateItem(file.Name, file.FullName, file.Extension);
							// Recorded so that UpdateFavoriteNode can sync favorite state across
							// duplicates.
							_allTemplatesList.Add(item);
							if (nodeParent == null)
							{
								Add(item);
							}
							else
							{
								nodeParent.Add(item);
							}
						}
					}
					catch (Exception)
					{  }
				}
			}
			catch (Exception)
			{ }
		}

		public void Filtration()
		{
			// With no items, no new filter is set and any earlier one stays.
			if (Items.Count == 0)
			{ return; }
			// The predicate reads SearchQuery, IsFilterExpanded and ExtensionFilter when it runs.
			// Setting Filter refreshes the view, but changing those properties does not, so
			// Filtration must be called again.
			CollectionView.Filter = n =>
			{
				if (string.IsNullOrEmpty(ExtensionFilter))
				{
					// Checked types are passed only while the filter panel is expanded; when it is
					// collapsed the list is empty.
					return (n as BaseItemModel).Filtration(
					  SearchQuery,
						_templatesTypeList.Where(a => IsFilterExpanded && a.IsFilterChecked).Select(b => b.Extension).ToList()
					);
				}
				else
				{
					// Only the registered extension equal to ExtensionFilter is passed; an
					// unregistered one gives an empty list.
					return (n as BaseItemModel).Filtration(
					  SearchQuery,
						_templatesTypeList.Where(c => string.CompareOrdinal(c.Extension, ExtensionFilter) == 0).Select(d => d.Extension).ToList()
					);
				}
			};
		}

		public void SaveConfig()
		{
			Config config = new Config { UserTemplateDirectories = _userTemplateDirectoriesList, FavoriteTemplates = _favoriteTemplatesList };
			config.Save();
		}

		public void LoadConfig(bool updateTree = false)
		{
			// If Load returns null, the current lists stay as they are.
			Config config = Config.Load();
			if (config != null)
			{
				_userTemplateDirectoriesList = config.UserTemplateDirectories;
				_favoriteTemplatesList = config.FavoriteTemplates;
				if (updateTree == true)
				{
					FillTemplates();
				}
			}
		}

		public void ResetConfig()
		{
			// After this the file stays absent until SaveConfig writes it again.
			if (File.Exists(FilePath.DocTemplateTreeConfigPath))
			{
				File.Delete(FilePath.DocTemplateTreeConfigPath);
			}
			_systemTemplatesNode.IsExpanded = true;
			_userTemplateDirectoriesList.Clear();
			_favoriteTemplatesList.Clear();
			FillTemplates();
		}
		#endregion

		#region Private methods

		/// <summary>
		/// Shortens a folder path to just enough trailing segments to tell it apart from the other
		/// listed paths.
		/// </summary>
		private string BuildDirectoryName(string currentPath, List<string> pathList)
		{
			if (String.IsNullOrEmpty(currentPath))
			{ return string.Empty; }
			var curDirLevelStr = string.Empty;
			var diffLevel = 0;
			var currentDirLevels = currentPath.Split(Path.DirectorySeparatorChar);
			var currentDirLevelsMax = currentDirLevels.GetUpperBound(0);
			foreach (var path in pathList)
			{
				if (currentPath.Equals(path))
				{ continue; }
				var dirLevels = path.Split(Path.DirectorySeparatorChar);
				var dirLevelsMax = dirLevels.GetUpperBound(0);
				// Определим уровни где расположены различия(сначала проанализируем директории (они должны находиться первыми в сравнении))
				var searchLevelMax = Math.Min(currentDirLevelsMax, dirLevelsMax);
				for (var i = 0; i <= searchLevelMax; i++)
				{
					// Compares segments from the end. For "C:\A\Docs" against "C:\B\Docs", "Docs"
					// matches and "A" differs, so diffLevel becomes 1 and the result is "A\Docs".
					// Each other path with a difference overwrites diffLevel.
					if (currentDirLevels[currentDirLevelsMax - i].CompareTo(dirLevels[dirLevelsMax - i]) != 0)
					{
						diffLevel = currentDirLevelsMax - i;
						break;
					}
				}
			}
			// A difference only at level 0, as with "C:\Docs" against "D:\Docs", leaves the result
			// as just "Docs".
			if (diffLevel > 0)
			{
				// начиная с имени папки на найденном уровне, добавляем имя папки к будущему отображаемому имени.
				for (var i = currentDirLevelsMax - 1; i >= diffLevel; i--)
				{
					curDirLevelStr = currentDirLevels[i] + Path.DirectorySeparatorChar + curDirLevelStr;
				}
			}
			return curDirLevelStr + currentDirLevels[currentDirLevelsMax];
		}

		public void UpdateFavoritesList()
		{
			// Rebuilds the ids from the node order, so a following SaveConfig stores the favorites
			// in their displayed order.
			_favoriteTemplatesList.Clear();
			foreach (BaseItemModel node in _favoritesNode.Items)
			{
				_favoriteTemplatesList.Add(node.Id);
			}
		}
		#endregion

		#region Private fields

		/// <summary>
		/// Persisted user folder paths; the lists are swapped for the loaded ones in LoadConfig.
		/// </summary>
		private List<string> _userTemplateDirectoriesList = new List<string>();
		private List<string> _favoriteTemplatesList = new List<string>();
		/// <summary>
		/// Every template found on disk by FillNode; cleared and refilled by FillTemplates.
		/// </summary>
		private List<TemplateItemModel> _allTemplatesList = new List<TemplateItemModel>();
		private static TreeModel _instance;
		private ObservableItemsCollection<BaseItemModel> _items = new ObservableItemsCollection<BaseItemModel>();
		private CollectionView _collectionView;
		private List<TemplateTypeDescription> _templatesTypeList = new List<TemplateTypeDescription>();
		private bool _isFilterExpanded;
		private string _searchQuery = string.Empty;
		/// <summary>
		/// Path and Header come from SetSystemTemplatesPath, and FillTemplates scans that path.
		/// </summary>
		private TopDirectoryItemModel _configTemplatesNode = new TopDirectoryItemModel(string.Empty) { IsConfigTemplates = true };
		private TopDirectoryItemModel _systemTemplatesNode = new TopDirectoryItemModel(Utils.LocText(Resources.String_SystemTemplates, "Braverio"),
			"SystemTemplates")
		{ IsSystemTemplates = true, IsExpanded = true };
		private FavoriteItemModel _favoritesNode = new FavoriteItemModel();
		/// <summary>
		/// Static and shared; AddUserTemplateDirectory reads it to restore a folder's expanded
		/// state.
		/// </summary>
		private static List<string> _expandedNodesList = new List<string>();

		#endregion
	}
}
