using GuiElements.DocumentTree;

namespace GuiElements.Panels.Model
{
    /// <summary>
    /// Receives the drag messages of a parameter tree with the parameter id and the drag data.
    /// </summary>
    public delegate void NodeDraggingInternalDelegate(uint message, uint id, TreeDragEventArgs args);

    /// <summary>
    /// Parameter that shows a tree in the parameter panel.
    /// </summary>
    public class ParamControlTreeModel : ParameterControlModel
    {
        private double _minHeight;

        public ParamControlTreeModel()
        {
            TreeModel = new ParamTreeModel(this);
        }

        public ParamTreeModel TreeModel { get; }

        /// <summary>
        /// Zero is single selection; otherwise Ctrl and Shift extend the selection.
        /// </summary>
        public int SelectionMode { get; set; }

        /// <summary>
        /// The tree takes the height of its content instead of the height the user dragged.
        /// </summary>
        public bool AutoSize { get; set; }

        public double MinHeight
        {
            get { return _minHeight; }
            set
            {
                if (_minHeight != value)
                {
                    _minHeight = value;
                    NotifyPropertyChanged(nameof(MinHeight));
                }
            }
        }

        /// <summary>
        /// Set by the host; drag start, drag over and drop go to it.
        /// </summary>
        public NodeDraggingInternalDelegate NodeDraggingInternalCallBack { get; set; }
    }
}
