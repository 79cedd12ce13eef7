namespace GuiElements.ApplicationModels
{
    /// <summary>
    /// Components (shell) tree of an assembly: a feature tree whose items are components, with the
    /// composition the host shows it in.
    /// </summary>
    public class ShellTreeModel : FeatureTreeModel
    {
        private int _treeComposition;

        public ShellTreeModel() : base(TreeKindEnum.ShellTree)
        {
        }

        public int TreeComposition
        {
            get { return _treeComposition; }
            set
            {
                if (_treeComposition != value)
                {
                    _treeComposition = value;
                    NotifyPropertyChanged(nameof(TreeComposition));
                }
            }
        }
    }
}
