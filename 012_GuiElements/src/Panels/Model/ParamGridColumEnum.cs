namespace GuiElements.Panels.Model
{
    /// <summary>
    /// Типы ячеек таблицы параметров
    /// </summary>
    public enum ParamGridColumEnum
    {
        /// <summary>
        /// Each member names one kind of cell in the parameter table. Text is zero, so an
        /// unassigned value of this type reads as a text cell. The rest are numbered by position,
        /// so inserting or reordering members changes the number of every later member.
        /// </summary>
        Text = 0,
        RestrictedDouble,
        Integer,
        Check,
        LineStyle,
        ImageList,
        ComboBoxImage,
        Registrator
    }
}
