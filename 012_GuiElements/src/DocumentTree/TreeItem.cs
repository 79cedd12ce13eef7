/*
 * Holds the bindable state of one feature tree node: a selection flag, the IsFinite, IsBelowFinite
 * and IsFinGhostVisible flags, several uint codes, an operation number and four nested models
 * created in the constructor. Each settable property raises PropertyChanged with its own name only
 * when its value actually changes. IsFinite also works with the owning FeatureTreeModel, reached
 * through BasisModel: setting it on one node clears it on the node recorded as CurrentFiniteNode.
 * The item reports itself as a featureItem and supplies a new DraggedNode for drag operations.
 */
using System.Diagnostics;
using System.Windows;
using GuiElements.ApplicationModels;
using GuiElements.Common.Types;

namespace GuiElements.DocumentTree
{
    public class TreeItem : ExplorerTreeItemModel
    {
        #region Fields (10) 

        private bool _isFinite;
        private bool _isFinGhostVisible;
        private bool _isBelowFinite;
        private bool _isChosen;
        private uint _embodimentMark;
        private uint _projectionMode;
        private uint _PLMStatus;
        private uint _PLMChanges;
        private uint _PLMComposition;

        /// <summary>
        /// Set to -1 in the constructor, unlike the uint fields, which start at 0.
        /// </summary>
        private int _opNumber;

        #endregion Fields

        #region Properties (10) 

        public bool IsChosen
        {
            get
            {
                return _isChosen;
            }
            set
            {
                // The same compare-then-notify pattern as the other setters: an equal value raises
                // nothing, and the string must match the property name for bindings to refresh.
                if (_isChosen != value)
                {
                    _isChosen = value;
                    NotifyPropertyChanged("IsChosen");
                }
            }
        }

        /// <summary>
        /// Get-only, so these nested models can be assigned only in the constructor; bindings to
        /// them stay on the same instances while their contents change.
        /// </summary>
        public LoadTypeModel LoadType { get; }

        public VisibilityModeModel VisibilityMode { get; }

        public EditModeModel EditMode { get; }

        public uint EmbodimentMark
        {
            get
            {
                return _embodimentMark;
            }

            set
            {
                if (value != _embodimentMark)
                {
                    _embodimentMark = value;
                    NotifyPropertyChanged("EmbodimentMark");
                }
            }
        }

        public Subject2CalculationsModel Subject2Calculations { get; }


        public uint ProjectionMode
        {
            get
            {
                return _projectionMode;
            }

            set
            {
                if (value != _projectionMode)
                {
                    _projectionMode = value;
                    NotifyPropertyChanged("ProjectionMode");
                }
            }
        }

        public uint PLMStatus
        {
            get
            {
                return _PLMStatus;
            }

            set
            {
                if (value != _PLMStatus)
                {
                    _PLMStatus = value;
                    NotifyPropertyChanged("PLMStatus");
                }
            }
        }

        public uint PLMChanges
        {
            get
            {
                return _PLMChanges;
            }

            set
            {
                if (value != _PLMChanges)
                {
                    _PLMChanges = value;
                    NotifyPropertyChanged("PLMChanges");
                }
            }
        }

        public uint PLMComposition
        {
            get
            {
                return _PLMComposition;
            }

            set
            {
                if (value != _PLMComposition)
                {
                    _PLMComposition = value;
                    NotifyPropertyChanged("PLMComposition");
                }
            }
        }
        public int OpNumber
        {
            get { return _opNumber; }
            set
            {
                if (_opNumber != value)
                {
                    _opNumber = value;
                    NotifyPropertyChanged("OpNumber");
                }
            }
        }

        #endregion Properties

        #region Functions (6) 

        /// <summary>
        /// Creates the four nested models; the explicit false and 0 assignments match the field
        /// defaults.
        /// </summary>
        public TreeItem()
        {
            _isFinGhostVisible = false;
            _isBelowFinite = false;
            LoadType = new LoadTypeModel();
            VisibilityMode = new VisibilityModeModel();
            EditMode = new EditModeModel();
            _embodimentMark = 0;
            _projectionMode = 0;
            _PLMStatus = 0;
            _PLMChanges = 0;
            _PLMComposition = 0;
            _opNumber = -1;
            Subject2Calculations = new Subject2CalculationsModel();
        }

        //сделать узел предыдущим (финальным для предыдущих концевых элементов)
        public void MakePreviousFinite()
        {
            ((FeatureTreeModel)BasisModel).PreviousFiniteNode = this;
        }

        public bool IsFinite
        {
            get
            {
                return _isFinite;
            }

            set
            {
                // The setter requires BasisModel to be a FeatureTreeModel; this check runs only in
                // debug builds.
                Debug.Assert(BasisModel is FeatureTreeModel);
                FeatureTreeModel featureTreeModel = BasisModel as FeatureTreeModel;

                // When this node is already CurrentFiniteNode, only the flag changes, and the
                // model keeps pointing at this node even after it is set to false.
                if (featureTreeModel.CurrentFiniteNode == this)
                {
                    if (_isFinite != value)
                    {
                        _isFinite = value;
                        NotifyPropertyChanged("IsFinite");
                    }
                    return;
                }
                if (_isFinite != value)
                {
                    // Clears the previous finite node first; because that node is current, its own
                    // setter takes the branch above and leaves CurrentFiniteNode for this code to
                    // reassign.
                    if (featureTreeModel.CurrentFiniteNode != null)
                        featureTreeModel.CurrentFiniteNode.IsFinite = false;

                    _isFinite = value;

                    // With node A current, B.IsFinite = true turns A false, sets B true and makes
                    // B current; setting a finite node false when it is not current leaves no
                    // current node.
                    if (_isFinite)
                        featureTreeModel.CurrentFiniteNode = this;
                    else
                        featureTreeModel.CurrentFiniteNode = null;

                    NotifyPropertyChanged("IsFinite");
                }
            }
        }

        public bool IsBelowFinite
        {
            get
            {
                return _isBelowFinite;
            }
            set
            {
                if (_isBelowFinite != value)
                {
                    _isBelowFinite = value;
                    NotifyPropertyChanged("IsBelowFinite");
                }
            }
        }

        public bool IsFinGhostVisible
        {
            get
            {
                return _isFinGhostVisible;
            }
            set
            {
                if (_isFinGhostVisible != value)
                {
                    _isFinGhostVisible = value;
                    NotifyPropertyChanged("IsFinGhostVisible");
                }
            }
        }

        public void UpdateIconBrush()
        {
            // Raises a change for IconBrush without changing any state here, so bindings read that
            // value again.
            NotifyPropertyChanged("IconBrush");
        }

        public override FrameworkElement ProvideRoamingControl()
        {
            // Returns a new DraggedNode on every call.
            return new DraggedNode();
        }

        public override TreeItemType Type()
        {
            // Always reports featureItem.
            return TreeItemType.featureItem;
        }

        #endregion Functions
    }
}
