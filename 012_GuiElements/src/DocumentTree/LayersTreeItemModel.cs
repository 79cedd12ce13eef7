/*
 * Tree node model for a layers entry, holding a color-layer attribute model created in the
 * constructor and an activity value that raises a change notification only when it actually
 * changes.
 */
using GuiElements.Common.Models;
using GuiElements.Common.Types;

namespace GuiElements.DocumentTree {
  public class LayersTreeItemModel : TreeItem {
    uint _activity;

    public LayersTreeItemModel() {
      _activity = 0;
      Layer = new ColorLayerAttrModel();
    }
    public override TreeItemType Type() { return TreeItemType.layersTreeItem; }

    public uint Activity {
      get { return _activity; }
      set { if (value != _activity) { _activity = value; NotifyPropertyChanged("Activity"); } }
    }
    public ColorLayerAttrModel Layer { get; private set; }
  }
}
