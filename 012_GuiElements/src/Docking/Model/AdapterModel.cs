using GuiElements.Common.Models;

namespace GuiElements.Docking.Model
{
  /// <summary>
  /// One tab of a docking tab control: the panel model it shows (AdoptedModel) and its tab index.
  /// </summary>
  public class AdapterModel : BaseModel
  {
    private int _index;

    public AdapterModel(object adoptedModel, int index)
    {
      AdoptedModel = adoptedModel;
      _index = index;
    }

    public object AdoptedModel { get; private set; }

    public int Index
    {
      get { return _index; }
      set
      {
        if (_index != value)
        {
          _index = value;
          NotifyPropertyChanged();
        }
      }
    }
  }
}
