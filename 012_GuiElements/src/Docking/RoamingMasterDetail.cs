using System.Windows;
using System.Windows.Controls;
using GuiElements.Common;

namespace GuiElements.Docking
{
  /// <summary>
  /// Content of a roaming window that shows a master/detail panel pair: a resizable chrome around
  /// the tandem view of the model (its DataContext).
  /// </summary>
  internal class RoamingMasterDetail : RoamingWindowChrome
  {
    public RoamingMasterDetail()
    {
      var tandem = CreateTandem();
      // The model decides whether the detail sits below or beside the master.
      tandem.SetBinding(MasterDetailTandem.OrientationProperty, new System.Windows.Data.Binding("Orientation"));
      Content = tandem;
    }

    protected virtual MasterDetailTandem CreateTandem()
    {
      return new MasterDetailTandem();
    }

    /// <summary>
    /// Rebuilds the panel menu for the current model: it closes the panel (the model becomes
    /// unavailable, and the layout manager takes the window away).
    /// </summary>
    internal void InitializeMenu()
    {
      var model = DataContext as ILayoutObject;
      if (model == null)
      {
        ContextMenu = null;
        return;
      }

      var close = new System.Windows.Controls.MenuItem
      {
        Header = Localization.Provider.Utils.LocText(Properties.Resources.String_Close)
      };
      close.Click += (s, e) => model.IsAvailable = false;
      ContextMenu = new ContextMenu { Items = { close } };
    }

    protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
    {
      base.OnPropertyChanged(e);
      if (e.Property == DataContextProperty)
      {
        InitializeMenu();
      }
    }
  }

  /// <summary>
  /// Roaming content of the properties master/detail pair.
  /// </summary>
  internal class RoamingPropertiesMasterDetail : RoamingMasterDetail
  {
    protected override MasterDetailTandem CreateTandem()
    {
      return new PropertiesMasterDetailTandem();
    }
  }
}
