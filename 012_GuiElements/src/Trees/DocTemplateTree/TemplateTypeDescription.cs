/*
 * A filter entry for one template type. Its Icon is derived from Extension through
 * GetTemplateIcon, the same mapping template items use for their own icons.
 */
using GuiElements.Common.Models;

namespace GuiElements.Trees.DocTemplateTree
{
    /// <summary>Модель элемента фильтра "тип шаблона"</summary>
    public class TemplateTypeDescription : BaseModel
    {
        /// <summary>Наименование типа</summary>
        public string Name { get; set; }

        /// <summary>Иконка</summary>
        public string Icon { get; private set; }

        private string _extension;
        /// <summary>Расширение файла</summary>
        public string Extension { get => _extension;
            // Icon has a private setter and changes only here. Neither Extension nor Icon raises a
            // change notification; only IsFilterChecked does.
            set { _extension = value; Icon = GetTemplateIcon(_extension); }
        }

        private bool _isFilterChecked;
        /// <summary>Отмечен ли элемент фильтра</summary>
        public bool IsFilterChecked
        {
            get => _isFilterChecked;
            set { if (_isFilterChecked != value) { _isFilterChecked = value; NotifyPropertyChanged(nameof(IsFilterChecked)); } }
        }

        /// <summary>Получить иконку для заданного типа шаблона</summary>
        /// <param name="extension">Расширение файла. Например, ".cdw"</param>
        /// <returns>Текстовая иконка</returns>
        public static string GetTemplateIcon(string extension)
        {
            // Matching is exact and case-sensitive, so ".CDT" or the ".cdw" example above get the
            // fallback glyph. So does null, since a switch on a null string matches no case.
            switch (extension)
            {
                case ".cdt": return "\uebec";
                case ".frt": return "\uebf2";
                case ".m3t": return "\uebef";
                case ".a3t": return "\uebf0";
                case ".t3t": return "\uebf1";
                case ".spt": return "\uebee";
                case ".kdt": return "\uebed";
            }

            return "\ueeee";
        }
    }
}
