using System.Windows;
using GuiElements.ApplicationModels;
using GuiElements.Common.Models;

namespace GuiElements.Panels.Model
{
    /// <summary>
    /// Tree shown inside a parameter panel: the nodes, selection and scrolling of the tree models,
    /// with the parameter that holds it and the height the user dragged it to.
    /// </summary>
    public class ParamTreeModel : BaseTreeModel
    {
        private double _height;

        public ParamTreeModel() : base(TreeKindEnum.ParamTree)
        {
        }

        public ParamTreeModel(ParamControlTreeModel paramModel) : this()
        {
            ParamModel = paramModel;
        }

        /// <summary>
        /// Parameter control that holds this tree (selection mode, auto size, minimum height).
        /// </summary>
        public ParamControlTreeModel ParamModel { get; set; }

        public double Height
        {
            get { return _height; }
            set
            {
                if (_height != value)
                {
                    _height = value;
                    NotifyPropertyChanged(nameof(Height));
                }
            }
        }

        public override bool IsFinLegit { get => false; set { } }

        public override FrameworkElement ProvideRoamingControl()
        {
            return new ParameterControls.ParamTree();
        }
    }
}
