/*
 * Coordinates a master-detail pair whose detail appears either in a simple docked panel or in an
 * extended bottom-docked window, chosen by the master tree's extended-mode flag. The outer model
 * owns both sub-models and pushes its master, detail and proportion into each. It follows the
 * master's IsAvailable and IsExtendedMode changes through the master's PropertyChanged event.
 * InitializeModels must be given a data context so both sub-models are registered under their own
 * panel IDs, restored when available and subscribed. Closing the extended window moves the simple
 * model to a background tab and notifies the tree.
 */
using GuiElements.Common.Models;
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using GuiElements.Common;
using GuiElements.Common.Serialization;
using System.Windows;

namespace GuiElements.ApplicationModels {

  #region PropertiesMasterDetailModel

  public class PropertiesMasterDetailModel : BaseModel, IMasterDetailModel, ILayoutObjectLateral, ILayoutObject {

    #region Fields

    private BaseModel _masterModel;
    private BaseModel _detailModel;
    private SimplePropertiesMasterDetailSubModel _simpleModel;
    private ExtendedPropertiesMasterDetailSubModel _extendedModel;
    private string _layoutObjectID;
    private uint _panelID;
    private bool _isAvailable;
    private double _proportion;
    #endregion

    #region Constructor

    /// <summary>
    /// Both sub-models start unavailable, and the proportion defaults to 0.54 before any detail is
    /// assigned.
    /// </summary>
    public PropertiesMasterDetailModel() {
      _layoutObjectID = "LOBJ_MASTER_DETAIL";
      _panelID = 1007u;
      IsCustomAvailability = false;
      _isAvailable = false;
      _simpleModel = new SimplePropertiesMasterDetailSubModel() {
        IsAvailable = false
      };
      _extendedModel = new ExtendedPropertiesMasterDetailSubModel() {
        IsAvailable = false
      };
      // Hooked once for the life of this model so that closing the extended window reaches
      // ExtendedWindowClosed.
      _extendedModel.WindowClosed += ExtendedWindowClosed;
      _proportion = 0.54;
    }
    #endregion

    #region Properties

    public SimplePropertiesMasterDetailSubModel SimpleModel {
      get { return _simpleModel; }
    }

    public ExtendedPropertiesMasterDetailSubModel ExtendedModel {
      get { return _extendedModel; }
    }

    public BaseModel MasterModel {
      get {
        return _masterModel;
      }
      set {
        // Assigning the same instance is a no-op; otherwise the PropertyChanged subscription moves
        // to the new master so only the current master drives availability and mode changes.
        if (!object.ReferenceEquals(_masterModel, value)) {
          if (_masterModel != null) {
            _masterModel.PropertyChanged -= MasterModel_PropertyChanged;
          }
          _masterModel = value;
          _masterModel.PropertyChanged += MasterModel_PropertyChanged;
          _simpleModel.MasterModel = _masterModel;
          _extendedModel.MasterModel = _masterModel;
        }
      }
    }

    public BaseModel DetailModel {
      get { return _detailModel; }
      set {
        // The current proportion is re-pushed whenever the detail changes, so sub-models get it
        // even if it was set before any detail existed; no change notification is raised here.
        if (!object.ReferenceEquals(_detailModel, value)) {
          _detailModel = value;
          _simpleModel.DetailModel = _detailModel;
          _extendedModel.DetailModel = _detailModel;
          _simpleModel.MasterDetailProportion = _proportion;
          _extendedModel.MasterDetailProportion = _proportion;
        }
      }
    }

    public double MasterDetailProportion {
      get {
        return _proportion;
      }
      set {
        // Exact comparison: any different double, however close, is forwarded to both sub-models
        // before PropertyChanged fires.
        if (_proportion != value) {
          _proportion = value;
          _simpleModel.MasterDetailProportion = _proportion;
          _extendedModel.MasterDetailProportion = _proportion;
          NotifyPropertyChanged("MasterDetailProportion");
        }
      }
    }

    #endregion

    #region ILayoutObject Implementation

    [XmlIgnore]
    public bool IsAvailable {
      get {
        return _isAvailable;
      }
      set {
        if (_isAvailable != value) {
          _isAvailable = value;
          // Going unavailable hides both sub-models; going available shows exactly one, chosen by
          // FixSubMoldelsAvailability.
          if (!_isAvailable) {
            SimpleModel.IsAvailable = false;
            ExtendedModel.IsAvailable = false;
          } else {
            FixSubMoldelsAvailability();
          }
          NotifyPropertyChanged("IsAvailable");
          // Raised after the property notification, so handlers of both see the sub-models already
          // updated.
          this.AvailableChanged?.Invoke(this, EventArgs.Empty);
        }
      }
    }

    [XmlIgnore]
    public bool IsCustomAvailability {
      get;
      set;
    }
    #endregion

    #region IMasterDetailModel Implementation

    public event EventHandler AvailableChanged;

    public string LayoutObjectID {
      get {
        // With the constructor defaults this yields "LOBJ_MASTER_DETAIL:1007"; the setter replaces
        // only the base part, and the suffix is still added on read.
        return _panelID > 0 ? _layoutObjectID + ":" + _panelID.ToString() : _layoutObjectID;
      }
      set {
        _layoutObjectID = value;
      }
    }

    [XmlIgnore]
    public bool IsSynchronous {
      get { return true; }
    }

    public LayoutParameters CustomLayoutParameters {
      // Each read returns a fresh empty instance and the setter discards its value; real layout
      // lives on the sub-models.
      get {
        return new LayoutParameters();
      }
      set {
      }
    }

    public LayoutParameters DefaultLayoutParameters {
      get {
        return new LayoutParameters();
      }
      set {
      }
    }

    public virtual object[] ExtendedData {
      get {
        return new object[0];
      }
      set {
      }
    }

    public void InitializeModels(DataContext dc) {
      // The indexer replaces any entry already stored under the sub-model's panel ID.
      dc.Models[SimpleModel.PanelID] = SimpleModel;
      SimpleModel.ContextId = dc.Id;
      dc.Models[ExtendedModel.PanelID] = ExtendedModel;
      ExtendedModel.ContextId = dc.Id;
      // Only sub-models already marked available are restored, but both are subscribed below
      // regardless.
      if (SimpleModel.IsAvailable) {
        dc.RestoreLayoutObject(SimpleModel.PanelID);
      }
      if (ExtendedModel.IsAvailable) {
        dc.RestoreLayoutObject(ExtendedModel.PanelID);
      }
      dc.SubscribeLayoutObject(dc.Models[SimpleModel.PanelID]);
      dc.SubscribeLayoutObject(dc.Models[ExtendedModel.PanelID]);
    }

    public uint PanelID {
      get { return _panelID; }
      // Assignments are ignored; the panel ID stays 1007.
      set { }
    }

    public string Icon {
      get { return string.Empty; }
      set { }
    }

    public string Uid {
      get { return string.Empty; }
    }

    public virtual FrameworkElement ProvideRoamingControl() {
      return null;
    }

    public virtual void SerializeVisibility(string docType) {
      VisibilitySerialization.SerializeVisibilityBase(this, docType);
      ILayoutObject masterLayoutObject = this.MasterModel as ILayoutObject;
      if (masterLayoutObject != null) {
        // After base serialization only the custom-availability flag is copied to the master, if
        // the master is an ILayoutObject.
        masterLayoutObject.IsCustomAvailability = this.IsCustomAvailability;
      }
    }

    public virtual void DeserializeVisibility(string docType) {
      VisibilitySerialization.DeserializeVisibilityBase(this, docType);
      ILayoutObject masterLayoutObject = this.MasterModel as ILayoutObject;
      if (masterLayoutObject != null) {
        // If the master raises PropertyChanged for IsAvailable here, MasterModel_PropertyChanged
        // writes the same value back, which the IsAvailable setter's equality check turns into a
        // no-op.
        masterLayoutObject.IsAvailable = this.IsAvailable;
        masterLayoutObject.IsCustomAvailability = this.IsCustomAvailability;
      }
    }
    #endregion

    #region IEventsDisable Implementation

    /// <summary>
    /// Event-disabling members are inert: events report as never allowed and enable/disable do
    /// nothing.
    /// </summary>
    public bool EventsAllowed { get { return false; } set { } }

    public void DisableEvent() { }

    public void EnableEvent() { }

    public bool IsEnableEvent() { return false; }
    #endregion

    #region IDocking Implementation

    public bool IsBackgroundTab { get { return false; } set { } }

    public LayoutObjectAdoptionEnum Adoption { get { return LayoutObjectAdoptionEnum.Programmatic; } set { } }
    #endregion

    #region Event Handling

    private void ExtendedWindowClosed(object sender, EventArgs e) {
      // Called via ExtendedPropertiesMasterDetailSubModel.NotifyWindowClosed; the simple panel is
      // pushed behind other tabs before the tree is told the extended window is closing.
      SimpleModel.IsBackgroundTab = true;
      PropertiesTree.ExtendedWindowClosing();
    }

    private void FixSubMoldelsAvailability() {
      if (PropertiesTree.IsExtendedMode) {
        // Each branch hides one sub-model before showing the other, so the two are never available
        // at the same time between assignments.
        SimpleModel.IsAvailable = false;
        ExtendedModel.IsAvailable = true;
      } else {
        ExtendedModel.IsAvailable = false;
        SimpleModel.IsAvailable = true;
      }
    }

    private void MasterModel_PropertyChanged(object sender, PropertyChangedEventArgs e) {
      // Ordinal comparison of the property name; an IsAvailable change copies the master's value
      // into this model's IsAvailable.
      if (string.CompareOrdinal(e.PropertyName, "IsAvailable") == 0) {
        IsAvailable = (_masterModel as ILayoutObject).IsAvailable;
      }
      if (string.CompareOrdinal(e.PropertyName, "IsExtendedMode") == 0) {
        // A mode change re-picks the visible sub-model whether or not this outer model is
        // currently available.
        FixSubMoldelsAvailability();
      }
    }
    #endregion

    internal PropertiesTreeModel PropertiesTree {
      get {
        // Null when the master is not a PropertiesTreeModel.
        return MasterModel as PropertiesTreeModel;
      }
    }
  }
  #endregion

  #region PropertiesMasterDetailSubModelBase

  public class PropertiesMasterDetailSubModelBase : MasterDetailModel {

    protected LayoutParameters customLayoutParameters;
    protected LayoutParameters defaultLayoutParameters;

    public PropertiesMasterDetailSubModelBase(uint modelKey) :
      base(modelKey) {
      // Default layout: left hub, hub and strand 0, tab 5; the custom parameters start as the same
      // instance, so changes to one show in the other until either is replaced.
      this.defaultLayoutParameters = new LayoutParameters();
      this.defaultLayoutParameters.LayoutDockModern = LayoutDockEnum.LeftHub;
      this.defaultLayoutParameters.HubIndexModern = 0;
      this.defaultLayoutParameters.StrandIndexModern = 0;
      this.defaultLayoutParameters.TabIndexModern = 5;
      this.customLayoutParameters = this.defaultLayoutParameters;
      this.Uid = "Inner_PropertiesMasterDetailTandem";
    }

    public override FrameworkElement ProvideRoamingControl() {
      return null;
    }

    /// <summary>
    /// Empty: sub-models ignore master availability; the outer model sets their IsAvailable
    /// directly.
    /// </summary>
    protected override void OnMasterModelIsAvailableChanged(bool isAvailable) {
    }

    public override LayoutParameters CustomLayoutParameters {
      get {
        return customLayoutParameters;
      }
      set {
        customLayoutParameters = value;
      }
    }

    public override LayoutParameters DefaultLayoutParameters {
      get {
        return defaultLayoutParameters;
      }
      set {
        defaultLayoutParameters = value;
        // Setting new defaults also resets the custom parameters to that same instance.
        customLayoutParameters = defaultLayoutParameters;
      }
    }

    [XmlIgnore]
    public override bool IsSynchronous {
      // Unlike the outer model, which reports true.
      get { return false; }
    }

    internal PropertiesTreeModel PropertiesTree {
      get {
        return MasterModel as PropertiesTreeModel;
      }
    }
  }
  #endregion

  #region SimplePropertiesMasterDetailSubModel

  public class SimplePropertiesMasterDetailSubModel : PropertiesMasterDetailSubModelBase {

    /// <summary>
    /// Panel ID 1008, one above the outer model's 1007.
    /// </summary>
    public SimplePropertiesMasterDetailSubModel() :
      base(1008u) {
    }

    public override FrameworkElement ProvideRoamingControl() {
      return new GuiElements.Docking.RoamingPropertiesMasterDetail();
    }
  }
  #endregion

  #region ExtendedPropertiesMasterDetailSubModel

  public class ExtendedPropertiesMasterDetailSubModel : PropertiesMasterDetailSubModelBase {

    /// <summary>
    /// Panel ID 1009; the base defaults are replaced by a bottom-hub layout and the custom
    /// parameters reset to match.
    /// </summary>
    public ExtendedPropertiesMasterDetailSubModel() :
      base(1009u) {
      this.defaultLayoutParameters = new LayoutParameters();
      this.defaultLayoutParameters.LayoutDockModern = LayoutDockEnum.BottomHub;
      this.defaultLayoutParameters.RoamingPosition = RoamingPositionEnum.BottomStratched;
      this.customLayoutParameters = this.defaultLayoutParameters;
      this.Orientation = System.Windows.Controls.Orientation.Horizontal;
    }

    public override FrameworkElement ProvideRoamingControl() {
      // The roaming tree binds to this sub-model and copies its current header once at creation.
      return new GuiElements.Common.RoamingExtendedPropertiesTree() {
        DataContext = this,
        Header = this.Header
      };
    }

    public event EventHandler WindowClosed;

    /// <summary>
    /// Raises WindowClosed, which the owning PropertiesMasterDetailModel handles.
    /// </summary>
    internal void NotifyWindowClosed() {
      WindowClosed?.Invoke(this, EventArgs.Empty);
    }
  }
  #endregion
}
