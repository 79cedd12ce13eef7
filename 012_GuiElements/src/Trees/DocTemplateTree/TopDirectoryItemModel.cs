/*
 * Models a folder at the root of the template tree: the system templates folder, a configured
 * folder, or a folder the user added. Expanding or collapsing it records its Path in the tree
 * model's shared expanded-nodes list. Filtration sets a filter on its child view that delegates to
 * each child's own Filtration and reports whether anything stays visible, expanding the folder
 * when a search finds matches. The context menu depends on the same two flags that set the
 * folder's kind.
 */
using GuiElements.Commands;
using GuiElements.Common.Models;
using GuiElements.Localization.Provider;
using GuiElements.Properties;
using System.Collections.Generic;
using System.Windows;

namespace GuiElements.Trees.DocTemplateTree
{
    /// <summary>Модель элемента типа "папка в корне"</summary>
    public class TopDirectoryItemModel : BaseItemModel
    {
        /// <summary>Модель элемента верхнего уровня</summary>
        /// <param name="header">Название папки</param>
        public TopDirectoryItemModel(string header) { Header = header; ItemType = ItemType.TopLevelDir; }

        /// <summary>Модель элемента верхнего уровня</summary>
        /// <param name="header">Название папки</param>
        /// <param name="path">Путь папки</param>
        public TopDirectoryItemModel(string header, string path) { Header = header; ItemType = ItemType.TopLevelDir; Path = path; }

        /// <summary>Идентификатор документа</summary>
        public override string Id
        {
            get
            {
                // The system folder gets a fixed id regardless of Path; other folders are
                // identified by their path.
                if (IsSystemTemplates)
                    return "IsSystemTemplates";

                return Path;
            }
        }

        /// <summary>Конфигурационная папка (пользовательская)</summary>
        public bool IsConfigTemplates { get; set; }

        /// <summary>Является ли данная папка системной</summary>
        public bool IsSystemTemplates { get; set; }

        /// <summary>Путь папки</summary>
        public string Path { get; set; }

        /// <summary>Раскрыт ли элемент в дереве</summary>
        public override bool IsExpanded {
            get => base.IsExpanded;
            // The base value is set first. Path is then added at most once on expand and removed
            // on collapse.
            set { base.IsExpanded = value;
                if (value)
                {
                    if (!TreeModel.ExpandedNodesList.Contains(Path))
                        TreeModel.ExpandedNodesList.Add(Path);
                }
                else
                    TreeModel.ExpandedNodesList.Remove(Path);
            }
        }

        #region API

        /// <summary>Фильтрация элементов в коллекции</summary>
        /// <param name="searchQuery">Условие поиска</param>
        /// <param name="templateTypes">Выбранные типы шаблонов</param>
        /// <returns>True, если элементы с условиями поиска имеются, False - если нет</returns>
        public override bool Filtration(string searchQuery, List<string> templateTypes)
        {
            if (Items.Count > 0)
            {
                // Assigning the filter makes the view re-evaluate every child with the current
                // query and types, so Count below is the number of visible children.
                CollectionView.Filter = (object n) => (n as BaseItemModel).Filtration(searchQuery, templateTypes);
                // Auto-expansion happens only during a search. It goes through the IsExpanded
                // setter, so Path is also recorded as expanded.
                if (!string.IsNullOrEmpty(searchQuery) && !IsExpanded && CollectionView.Count > 0)
                    IsExpanded = true;

                return CollectionView.Count != 0;
            }

            // A folder with no children stays visible only while the search text is empty; the
            // selected types do not matter for it.
            return string.IsNullOrEmpty(searchQuery);
        }

        /// <summary>Наполнить меню по правому щелчку</summary>
        public override void FillContextMenu(List<MenuItem> menu)
        {
            // The system folder gets no entries at all. A configured folder can be opened and its
            // path copied but not removed, and only user-added folders get the remove command.
            if (!IsSystemTemplates)
            {
                menu.Add(new MenuItem { Header = Localization.Provider.Utils.LocText(Resources.String_OpenFolder, "Braverio"), Command = new WpfCommandParams(Command.OpenDocument, 0, string.Empty) });
                menu.Add(new MenuItem { Header = Localization.Provider.Utils.LocText(Resources.String_CopyFullFolderName, "Braverio"), Command = new WpfCommandParams(Command.CopyFullPathToClipboard, 0, string.Empty) });
            }

            if (!IsSystemTemplates && !IsConfigTemplates)
            {
                menu.Add(new Separator());
                menu.Add(new MenuItem { Header = Localization.Provider.Utils.LocText(Resources.String_RemoveFolder, "Braverio"), Command = new WpfCommandParams(Command.RemoveUserTemplateDirectory, 0, string.Empty) });
            }
        }

        /// <summary>Пометить все документы как "не избранные"</summary>
        public void UnfavoriteAllNodes()
        {
            foreach (BaseItemModel node in Items)
            {
                var template = node as TemplateItemModel;
                if (template != null)
                {
                    // Only templates that are currently favorite are reset. Nested
                    // DirectoryItemModel nodes clear their own subtrees, and any other node type
                    // is skipped.
                    if (template.IsFavorite)
                        template.IsFavorite = false;
                }
                else
                {
                    var dir = node as DirectoryItemModel;
                    dir?.UnfavoriteAllNodes();
                }
            }
        }

        #endregion API
    }
}
