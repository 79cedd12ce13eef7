/*
 * Handbook tree model that starts with IsFinLegit on, load type off and visibility mode on. By
 * default it docks at index 0 of the left hub with an undefined tab index. Its flags are exposed
 * as properties that raise a change notification only when the value actually changes. It provides
 * no roaming control and reports itself as a rollback tree unless a subclass overrides that.
 */
using System;
using System.Windows;
using System.Xml.Serialization;

namespace GuiElements.ApplicationModels
{
    [Serializable]
    public class HandbookTreeModel : BaseTreeModel
    {
        [XmlIgnore]
        internal DocumentTree.TreeItem CurrentFiniteNode;

        [XmlIgnore]
        private bool _isFinLegit;

        [XmlIgnore]
        private bool _isLoadTypeEnabled;

        [XmlIgnore]
        private bool _isVisibilityModeEnabled;

        public HandbookTreeModel() : base(TreeKindEnum.HandbookTree)
        {
            _isFinLegit = true;
            _isLoadTypeEnabled = false;
            _isVisibilityModeEnabled = true;

            layoutObjectID = "LOBJ_FEATURE_TREE";
            defaultLayoutParameters = new Common.LayoutParameters();
            defaultLayoutParameters.LayoutDockModern = Common.LayoutDockEnum.LeftHub;
            defaultLayoutParameters.HubIndexModern = 0;
            defaultLayoutParameters.StrandIndexModern = 0;
            defaultLayoutParameters.TabIndexModern = Common.LayoutParameters.UndefinedTabIndex;
            // The custom layout starts out equal to the defaults.
            customLayoutParameters = defaultLayoutParameters;
        }

        public override FrameworkElement ProvideRoamingControl()
        {
            // Null means this tree has no roaming control to provide.
            return null;
        }

        public virtual bool IsRollbackTree => true;

        public override bool IsFinLegit
        {
            get { return _isFinLegit; }
            set
            {
                if (_isFinLegit != value)
                {
                    _isFinLegit = value;
                    NotifyPropertyChanged("IsFinLegit");
                }
            }
        }

        /// <summary>
        /// This property is excluded from XML serialization, as is the visibility flag below.
        /// </summary>
        [XmlIgnore]
        public bool IsLoadTypeEnabled
        {
            get { return _isLoadTypeEnabled; }
            set
            {
                if (_isLoadTypeEnabled != value)
                {
                    _isLoadTypeEnabled = value;
                    NotifyPropertyChanged("IsLoadTypeEnabled");
                }
            }
        }

        [XmlIgnore]
        public bool IsVisibilityModeEnabled
        {
            get { return _isVisibilityModeEnabled; }
            set
            {
                if (_isVisibilityModeEnabled != value)
                {
                    _isVisibilityModeEnabled = value;
                    NotifyPropertyChanged("IsVisibilityModeEnabled");
                }
            }
        }
    }
}
