using System;
using System.Collections.Generic;
using GuiElements.Common;
using GuiElements.Common.Models;

namespace GuiElements.ApplicationModels
{
    /// <summary>
    /// The transparent (mirror) copy of a tree panel, shown in a roaming window over the work
    /// area. It shows the master and detail of the wrapped master/detail model; its availability
    /// is set by the host and follows the docked panel it is bound to.
    /// </summary>
    public class MirrorModel : MasterDetailModel
    {
        /// <summary>
        /// Layout parameters saved when a context's mirror is released, so the next mirror of the
        /// same context opens where the last one was.
        /// </summary>
        private static readonly Dictionary<int, LayoutParameters> _savedStates = new Dictionary<int, LayoutParameters>();

        private readonly MasterDetailModel _originalModel;
        private MasterDetailModel _visibilityBindingModel;
        private bool _isMaximizedWorkArea;

        public MirrorModel(MasterDetailModel originalModel, uint id)
            : base((uint)LayoutObjectsIdLedger.PanelID.TransparentTree)
        {
            _originalModel = originalModel;
            Uid = id.ToString();
            LayoutObjectID = "LOBJ_TRANSPARENT_TREE";
            Header = originalModel?.Header;
            MasterModel = originalModel?.MasterModel;
            DetailModel = originalModel?.DetailModel;
            defaultLayoutParameters = new LayoutParameters { LayoutDockModern = LayoutDockEnum.Roaming };
            customLayoutParameters = defaultLayoutParameters;
        }

        public MasterDetailModel OriginalModel
        {
            get { return _originalModel; }
        }

        public bool IsMaximizedWorkArea
        {
            get { return _isMaximizedWorkArea; }
            set
            {
                if (_isMaximizedWorkArea != value)
                {
                    _isMaximizedWorkArea = value;
                    NotifyPropertyChanged(nameof(IsMaximizedWorkArea));
                }
            }
        }

        /// <summary>
        /// The mirror is shown while the given docked panel is available and hidden with it.
        /// </summary>
        public void SetVisibilityBindingModel(MasterDetailModel model)
        {
            if (_visibilityBindingModel != null)
                _visibilityBindingModel.AvailableChanged -= BindingModel_AvailableChanged;
            _visibilityBindingModel = model;
            if (_visibilityBindingModel != null)
                _visibilityBindingModel.AvailableChanged += BindingModel_AvailableChanged;
        }

        private void BindingModel_AvailableChanged(object sender, EventArgs e)
        {
            IsAvailable = _visibilityBindingModel.IsAvailable;
        }

        /// <summary>
        /// The tree's own availability does not move the mirror; the host and the bound panel do.
        /// </summary>
        protected override void OnMasterModelIsAvailableChanged(bool isAvailable)
        {
        }

        public void SaveState()
        {
            _savedStates[ContextId] = CustomLayoutParameters;
            SetVisibilityBindingModel(null);
        }

        public void RestoreState()
        {
            if (_savedStates.TryGetValue(ContextId, out LayoutParameters saved))
                CustomLayoutParameters = saved;
        }
    }
}
