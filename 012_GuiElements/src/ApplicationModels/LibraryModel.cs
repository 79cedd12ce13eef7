namespace GuiElements.ApplicationModels
{
    /// <summary>
    /// Library tree with the combo of the libraries it can show; the library tree reports a change
    /// of the combo's selection while its events are enabled.
    /// </summary>
    public class LibraryModel : LibraryTreeBaseModel
    {
        private readonly DraftAttrComboModel _libraryList = new DraftAttrComboModel();

        public DraftAttrComboModel LibraryList
        {
            get { return _libraryList; }
        }
    }
}
