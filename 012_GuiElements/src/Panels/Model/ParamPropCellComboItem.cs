using GuiElements.Common.Models;

namespace GuiElements.Panels.Model
{
    /// <summary>
    /// How a combo item shows its mark: no icon, or its icon symbol.
    /// </summary>
    public enum CheckBoxStyleEnum
    {
        None,
        Icon
    }

    /// <summary>
    /// One entry of a properties-grid combo cell: its id, text (and the short text the closed
    /// combo shows), selection and icon; sub-items hang in MenuItems with their id as WParam.
    /// </summary>
    public class ParamPropCellComboItem : MenuItem
    {
        private bool _isSelected;

        public ParamPropCellComboItem()
        {
        }

        public ParamPropCellComboItem(int id, string text)
        {
            Id = id;
            Text = text;
            Command = new Commands.CommandParams { WParam = (uint)id };
        }

        public int Id { get; set; }

        public string ShortText { get; set; }

        public new CheckBoxStyleEnum CheckStyle { get; set; } = CheckBoxStyleEnum.Icon;

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    NotifyPropertyChanged(nameof(IsSelected));
                }
            }
        }

        public void AddItem(ParamPropCellComboItem item)
        {
            MenuItems.Add(item);
        }
    }
}
