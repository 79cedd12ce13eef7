/*
 * Holds the state behind a properties tree basement: a native handle for the master tree, a
 * parameter grid model and a preview slide-box model. Handle, grid and preview setters raise
 * PropertyChanged only on an actual change, compared by value for the handle and by reference for
 * the models. IsPreviewVisible is derived from the preview's Visibility rather than stored.
 */
using GuiElements.Common.Models;
using GuiElements.Panels.Model;
using System;
using System.Windows;

namespace GuiElements.ApplicationModels {

  public class PropertiesTreeBasementModel : BaseModel {
    private IntPtr _masterTreePtr;
    private ParamGridModel _gridModel;
    private ParamSlideBoxModel _previewModel;

    public PropertiesTreeBasementModel() {
      _masterTreePtr = IntPtr.Zero;
      _gridModel = new ParamGridModel();
      // The preview starts 200 units high with its visibility check hidden.
      _previewModel = new ParamSlideBoxModel() {
        ShowVisibilityCheck = false,
        Height = 200d
      };
    }

    public IntPtr MasterTreePtr {
      get { return _masterTreePtr; }
      set {
        if (_masterTreePtr != value) {
          _masterTreePtr = value;
          NotifyPropertyChanged("MasterTreePtr");
        }
      }
    }

    public bool IsPreviewVisible {
      get {
        // A null preview reads as not visible; setting false collapses the preview rather than
        // hiding it, and setting on a null preview does nothing.
        return this.PreviewModel == null ? false : this.PreviewModel.Visibility == Visibility.Visible;
      }
      set {
        if (this.PreviewModel != null) {
          this.PreviewModel.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
        }
      }
    }

    public ParamGridModel GridModel {
      get { return _gridModel; }
      set {
        if (!object.ReferenceEquals(_gridModel, value)) {
          _gridModel = value;
          NotifyPropertyChanged("GridModel");
        }
      }
    }

    public ParamSlideBoxModel PreviewModel {
      get { return _previewModel; }
      set {
        if (!object.ReferenceEquals(_previewModel, value)) {
          _previewModel = value;
          NotifyPropertyChanged("PreviewModel");
        }
      }
    }
  }
}
