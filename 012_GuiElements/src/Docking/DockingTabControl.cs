using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.Docking.Model;

namespace GuiElements.Docking
{
  /// <summary>
  /// A tab column of a docking hub. Its DataContext is a TabControlModel; each tab shows the panel
  /// model of one AdapterModel. The selected tab is the one in the foreground: selecting a tab
  /// raises PanelActivatedEvent, and a panel brought to the foreground by its model is selected.
  /// </summary>
  public class DockingTabControl : TabControl
  {
    public static readonly RoutedEvent PanelActivatedEvent = EventManager.RegisterRoutedEvent("PanelActivated",
      RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DockingTabControl));

    public static readonly RoutedEvent ResizingComplitedEvent = EventManager.RegisterRoutedEvent("ResizingComplited",
      RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DockingTabControl));

    private double _storedContentWidth = double.NaN;

    public DockingTabControl()
    {
      SetBinding(ItemsSourceProperty, new Binding("Items"));
      ContentTemplate = CreateAdoptedModelTemplate();
      SizeChanged += DockingTabControl_SizeChanged;
    }

    /// <summary>
    /// Width of the column's content as last laid out or applied; the hub keeps it per column.
    /// </summary>
    internal double StoredContentWidth
    {
      get { return double.IsNaN(_storedContentWidth) ? ActualWidth : _storedContentWidth; }
    }

    private TabControlModel Model
    {
      get { return DataContext as TabControlModel; }
    }

    /// <summary>
    /// Brings the tab of the given adapter to the foreground.
    /// </summary>
    public void ExpandTab(AdapterModel adapter)
    {
      if (adapter == null)
      {
        return;
      }

      SelectedItem = adapter;
      var lateral = adapter.AdoptedModel as ILayoutObjectLateral;
      if (lateral != null)
      {
        Model?.SetTabBackground(lateral, false, false);
      }
    }

    /// <summary>
    /// Rebuilds the tab list menu: one entry per tab, choosing one brings that tab forward.
    /// </summary>
    internal void InitializeMenu()
    {
      var menu = new ContextMenu();
      foreach (var adapter in Items.OfType<AdapterModel>())
      {
        var item = new System.Windows.Controls.MenuItem { Header = (adapter.AdoptedModel as ILayoutObject)?.LayoutObjectID, Tag = adapter };
        item.Click += (s, e) => ExpandTab((AdapterModel)((FrameworkElement)s).Tag);
        menu.Items.Add(item);
      }

      ContextMenu = menu.Items.Count > 1 ? menu : null;
    }

    /// <summary>
    /// Applies a stored column width; NaN lets the column size to its content.
    /// </summary>
    internal void ApplyWidth(double width)
    {
      _storedContentWidth = width;
      if (Model != null)
      {
        Model.Width = width;
      }

      Width = width;
    }

    /// <summary>
    /// Restores the height kept in the model (bottom hub columns).
    /// </summary>
    internal void RestoreHeight()
    {
      if (Model != null)
      {
        Height = Model.Height;
      }
    }

    protected override void OnSelectionChanged(SelectionChangedEventArgs e)
    {
      base.OnSelectionChanged(e);

      var adapter = SelectedItem as AdapterModel;
      var lateral = adapter?.AdoptedModel as ILayoutObjectLateral;
      if (lateral != null && e.AddedItems.Contains(adapter))
      {
        Model?.SetTabBackground(lateral, false, false);
        RaiseEvent(new PanelActivatedEventArgs(PanelActivatedEvent, lateral));
      }
    }

    protected override void OnItemsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
      base.OnItemsChanged(e);

      // The foreground panel (the one that is not a background tab) is the selected one.
      var foreground = Items.OfType<AdapterModel>().LastOrDefault(n => n.AdoptedModel is ILayoutObjectLateral l && !l.IsBackgroundTab);
      SelectedItem = foreground ?? (SelectedItem ?? Items.OfType<AdapterModel>().FirstOrDefault());
      InitializeMenu();
    }

    private void DockingTabControl_SizeChanged(object sender, SizeChangedEventArgs e)
    {
      if (!double.IsNaN(_storedContentWidth) && e.WidthChanged)
      {
        _storedContentWidth = e.NewSize.Width;
      }

      if (Model != null && (!double.IsNaN(Model.Width) || !double.IsNaN(Model.Height)))
      {
        // A column whose size the user set reports the end of the resize to the hub, which stores
        // the new widths in the layout manager.
        Width = Model.Width;
        _storedContentWidth = double.IsNaN(Model.Width) ? _storedContentWidth : Model.Width;
        RaiseEvent(new RoutedEventArgs(ResizingComplitedEvent));
      }
    }

    /// <summary>
    /// The content of a tab is its AdapterModel; the template shows the adopted panel model with
    /// the panel view that DockingAdapterTemplateSelector picks for its type.
    /// </summary>
    private static DataTemplate CreateAdoptedModelTemplate()
    {
      var presenter = new FrameworkElementFactory(typeof(ContentPresenter));
      presenter.SetBinding(ContentPresenter.ContentProperty, new Binding("AdoptedModel"));
      presenter.SetValue(ContentPresenter.ContentTemplateSelectorProperty, new DockingAdapterTemplateSelector());
      var template = new DataTemplate { VisualTree = presenter };
      template.Seal();
      return template;
    }
  }
}
