/*
 * Models a template leaf in the template tree, which comes in two kinds: a document-based template
 * identified by DocId with an empty TemplatePath, or a file on disk identified by its path. Id
 * picks DocId when present and the path otherwise, and that Id is the key used for the favorites
 * lookup. Setting TemplatePath also chooses the preview image. Filtration matches the header
 * against a search text and an optional type list, and FillContextMenu disables the path-based
 * actions for items without a file.
 */
using GuiElements.Commands;
using GuiElements.Common.Models;
using GuiElements.Localization.Provider;
using GuiElements.Properties;
using GuiElements.Utils;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Media;

namespace GuiElements.Trees.DocTemplateTree
{
    /// <summary>Моелль элемента шаблона</summary>
    public class TemplateItemModel : BaseItemModel
    {
        private string _templatePath;
        private ImageSource _preview;

        #region PublicAPI

        /// <summary>Создать элемент типа "Шаблон документа"</summary>
        public static TemplateItemModel CreateDocTypeItem(string header, string icon, string baseDocId, string docId, string templateType)
        {
            // Object initializer assignments run in order, so BasesDocId is already set when the
            // TemplatePath setter builds the preview from it. If TemplatePath came before
            // BasesDocId, the preview would be built from a null id.
            var item = new TemplateItemModel
            {
                ItemType = ItemType.Template,
                Header = header,
                BasesDocId = baseDocId,
                DocId = docId,
                TemplateType = templateType,
                Icon = icon,
                TemplatePath = string.Empty,
            };

            // Without a saved config, IsFavorite is left at its default and the tree model is not
            // asked.
            if (Config.Exists())
            {
                item.IsFavorite = TreeModel.Instance.IsFavoriteTemplate(item.Id);
            }

            return item;
        }

        /// <summary>Создать элемент типа "Шаблон на диске"</summary>
        public static TemplateItemModel CreateTemplateItem(string header, string templatePath, string templateType)
        {
            // TemplateType is passed to GetTemplateIcon as a file extension. Since DocId is left
            // null, Id falls back to templatePath, the same key used here for the favorite lookup.
            return new TemplateItemModel
            {
                ItemType = ItemType.Template,
                Header = header,
                TemplateType = templateType,
                Icon = TemplateTypeDescription.GetTemplateIcon(templateType),
                TemplatePath = templatePath,
                IsFavorite = TreeModel.Instance.IsFavoriteTemplate(templatePath)
            };
        }

        /// <summary>Идентификатор документа-основания</summary>
        public string BasesDocId { get; set; }

        /// <summary>
        /// Идентификатор документа "Шаблон"
        /// </summary>
        public string DocId { get; set; }

        /// <summary>
        /// Тип документа "Шаблон"
        /// </summary>
        public string TemplateType { get; set; }

        /// <summary>Путь к шаблону на диске</summary>
        public string TemplatePath
        {
            get => _templatePath;
            set
            {
                _templatePath = value;
                // An empty path means a document-based template, so its preview comes from the
                // base document id; a path gets a preview of that file. The setter recomputes the
                // preview and notifies even when the value is unchanged.
                Preview = string.IsNullOrEmpty(_templatePath) 
                    ? PreviewHelper.GetBaseDocPreview(BasesDocId)
                    : PreviewHelper.GetDocumentPreview(_templatePath);
                NotifyPropertyChanged(nameof(TemplatePath));
            }
        }

        /// <summary>Предпросмотр</summary>
        public ImageSource Preview
        {
            get => _preview;
            set { if (_preview != value) { _preview = value; NotifyPropertyChanged(nameof(Preview)); } }
        }

        private bool _isDragDropHighlight;
        /// <summary>Выделен ли объект при Drag-and-Drop</summary>
        public bool IsDragDropHighlight
        {
            get => _isDragDropHighlight;
            set { if (_isDragDropHighlight != value) { _isDragDropHighlight = value; NotifyPropertyChanged(nameof(IsDragDropHighlight)); } }
        }

        /// <summary>Идентификатор документа</summary>
        public override string Id
        {
            get
            {
                // File templates are keyed by their full path and document templates by DocId.
                // These match the two kinds of favorite entries that Config.Load tells apart by
                // whether the string is a rooted path.
                if (string.IsNullOrEmpty(DocId))
                    return TemplatePath;

                return DocId;
            }
        }

        /// <summary>Является ли шаблон системным</summary>
        public bool IsSystemTemplate
        {
            get
            {
                if (string.IsNullOrEmpty(DocId))
                    return false;

                return true;
            }
        }

        /// <summary>Фильтрация элементов в коллекции</summary>
        /// <param name="searchQuery">Условие поиска</param>
        /// <param name="templateTypes">Выбранные типы шаблонов</param>
        /// <returns>True, если элемент удовлетворяет условию</returns>
        public override bool Filtration(string searchQuery, List<string> templateTypes)
        {
            SearchSelection = searchQuery;
            // The match is culture-aware and ignores case and nonspacing marks, so accented
            // letters match their plain forms. An empty query gives index 0 and matches every
            // header. With no types selected, only the header is tested.
            if (templateTypes == null || templateTypes.Count == 0)
                return DictionaryProvider.Instance.CurrentCultureInfo.CompareInfo.IndexOf(Header, searchQuery, CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace) >= 0;

            // With types selected, the item must have one of them and still match the header.
            return templateTypes.Contains(TemplateType) && DictionaryProvider.Instance.CurrentCultureInfo.CompareInfo.IndexOf(Header, searchQuery, CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace) >= 0;
        }

        /// <summary>Наполнить меню по правому щелчку</summary>
        public override void FillContextMenu(List<MenuItem> menu)
        {
            menu.Add(new MenuItem { Header = Localization.Provider.Utils.LocText(Resources.String_CreateDocumentFromTemplate, "Braverio"), Command = new WpfCommandParams(Command.CreateDoc, 0, string.Empty) });
            // Editing, opening the folder and copying the path all need a file, so they are
            // disabled for document-based items whose TemplatePath is empty.
            menu.Add(new MenuItem { Header = Localization.Provider.Utils.LocText(Resources.String_EditTemplate, "Braverio"), Command = new WpfCommandParams(Command.EditTemplate, 0, string.Empty), IsEnabled = !string.IsNullOrEmpty(TemplatePath)});
            menu.Add(new Separator());
            menu.Add(new MenuItem { Header = Localization.Provider.Utils.LocText(Resources.String_OpenFolderWithFile, "Braverio"), Command = new WpfCommandParams(Command.OpenDocument, 0, string.Empty), IsEnabled = !string.IsNullOrEmpty(TemplatePath) });
            menu.Add(new MenuItem { Header = Localization.Provider.Utils.LocText(Resources.String_CopyFullFileName, "Braverio"), Command = new WpfCommandParams(Command.CopyFullPathToClipboard, 0, string.Empty), IsEnabled = !string.IsNullOrEmpty(TemplatePath) });
        }

        #endregion PublicAPI
    }
}
