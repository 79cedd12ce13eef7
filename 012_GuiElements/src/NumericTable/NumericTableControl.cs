/*
 * Defines a templated WPF control made of a group combo box, a filtering data grid, name and
 * number filter boxes, a sort toggle and a delete button, along with a routed-event argument type
 * and two value converters. The control looks up its template parts in OnApplyTemplate, attaches
 * their handlers there and again in Loaded, and detaches them in Unloaded. Selection changes are
 * reported as bubbling routed events, gated by event flags on the DataContext model. Sorting and
 * deletion go out as CommandExecutedEvent carrying a command id. The control's height tracks the
 * space left below it in the enclosing DockingTabControl.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

using GuiElements.Docking;
using GuiElements.Docking.Model;
using GuiElements;
using GuiElements.ApplicationModels;
using GuiElements.Common;
using GuiElements.Commands;
using GuiElements.UIControls;

using GuiUtils;

namespace GuiElements.NumericTable
{
  /// <summary>
  /// Параметры события нажатия кнопок панели NumericToolBar
  /// </summary>
  public class NumericToolBarEventArgs : RoutedEventArgs
  {
    /// <summary>
    /// Carries which toolbar command was pressed and the index of the item it applies to; both
    /// values are fixed at construction.
    /// </summary>
    public NumericToolBarEventArgs(RoutedEvent routedEvent, NumericToolBarCommandsEnum command, int itemIndex) : base(routedEvent)
    {
      _command = command;
      _itemIndex = itemIndex;
    }

    public NumericToolBarCommandsEnum Command
    {
      get { return _command; }
    }

    public int ItemIndex
    {
      get { return _itemIndex; }
    }

    private NumericToolBarCommandsEnum _command;
    private int _itemIndex;
  }

  [ValueConversion(typeof(bool), typeof(double))]
  public class TrueToAngleConverter : System.Windows.Data.IValueConverter
  {
    /// <summary>
    /// Maps true to 270 and false to 90. Any non-bool value, including null, gives 0.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      if (value is bool)
      {
        var b = System.Convert.ToBoolean(value);
        return b ? 270.0 : 90.0;
      }
      return 0.0;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      return new NotImplementedException();
    }
  }

  public class LastRowConverter : System.Windows.Data.IMultiValueConverter
  {
    public object Convert(object[] values, Type targetType, object parameter,
        System.Globalization.CultureInfo culture)
    {
      // Expects the current index first and an ItemCollection second. For example, index 2 with 3
      // items gives true and index 1 gives false.
      if (values.Length == 2)
      {
        if (values[0] is Int32)
        {
          var curIndex = System.Convert.ToInt32(values[0]);
          var items = values[1] as ItemCollection;
          if (items != null && curIndex > -1 && items.Count > 0)
          {
            return curIndex == items.Count - 1;
          }
        }
      }
      // Every case that can't be evaluated falls through to true: a wrong value count, a non-int
      // index, a missing or empty collection, or a negative index.
      return true;
    }

    public object[] ConvertBack(object value, Type[] targetType, object parameter,
        System.Globalization.CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }


  public class NumericTableControl : ContentControl, GuiElements.Common.IUndockable
  {
    #region События

    //Событие необходимое для коммуникации с окружением

    /// <summary>
    /// Событие нажатия кнопки панели панели NumericToolBar
    /// </summary>
    public static readonly RoutedEvent ToolBarCommandEvent =
        EventManager.RegisterRoutedEvent("ToolBarCommand", RoutingStrategy.Bubble,
        typeof(RoutedEventHandler), typeof(NumericTableControl));

    /// <summary>
    /// Событие нажатия кнопки панели NumericToolBar
    /// </summary>
    public event RoutedEventHandler ToolBarCommand
    {
      add { AddHandler(ToolBarCommandEvent, value); }
      remove { RemoveHandler(ToolBarCommandEvent, value); }
    }

    //Событие необходимое для коммуникации с окружением

    /// <summary>
    /// Событие выбора объекта из таблицы
    /// </summary>
    public static readonly RoutedEvent ObjSelectionChangedEvent =
      EventManager.RegisterRoutedEvent("ObjSelectionChanged", RoutingStrategy.Bubble,
                                       typeof(RoutedEventHandler), typeof(NumericTableControl));

    /// <summary>
    /// Событие выбора объекта из таблицы
    /// </summary>
    public event RoutedEventHandler ObjSelectionChanged
    {
      add { AddHandler(ObjSelectionChangedEvent, value); }
      remove { RemoveHandler(ObjSelectionChangedEvent, value); }
    }

    /// <summary>
    /// Событие выбора группы из выпадающего списка
    /// </summary>
    public static readonly RoutedEvent GrpSelectionChangedEvent =
      EventManager.RegisterRoutedEvent("GrpSelectionChanged", RoutingStrategy.Bubble,
                                       typeof(RoutedEventHandler), typeof(NumericTableControl));

    /// <summary>
    /// Событие события выбора объекта из выпадающего списка
    /// </summary>
    public event RoutedEventHandler GrpSelectionChanged
    {
      add { AddHandler(GrpSelectionChangedEvent, value); }
      remove { RemoveHandler(GrpSelectionChangedEvent, value); }
    }
    #endregion
    #region Конструктор
    static NumericTableControl()
    {
      // Points the default style key at this type, so the theme style for NumericTableControl
      // supplies the template whose PART_ names OnApplyTemplate looks up.
      DefaultStyleKeyProperty.OverrideMetadata(typeof(NumericTableControl),
                                               new FrameworkPropertyMetadata(typeof(NumericTableControl)));
    }

    protected override void OnInitialized(EventArgs e)
    {
      base.OnInitialized(e);
      // Loaded and Unloaded are attached once here, while template-part handlers are re-attached
      // on every Loaded.
      Loaded += NumericTableControl_Loaded;
      Unloaded += NumericTableControl_Unloaded;
    }

    #endregion
    #region Методы

    /// <summary>
    /// Когда в визуальном дереве готов шаблон, получаем доступ к его составным элементам
    /// </summary>
    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();
      // A part missing from the template stays null, and each handler hookup below skips null
      // parts.
      _numGroups = GetTemplateChild("PART_GroupsCombo") as ComboBox;
      _groupTable = GetTemplateChild("PART_GroupTable") as DataGridWithFilter;
      _nameFilterEdit = GetTemplateChild("PART_NameFilterEdit") as TextBoxControl;
      _numberFilterEdit = GetTemplateChild("PART_NumberFilterEdit") as TextBoxControl;
      _sort = GetTemplateChild("PART_Sort") as Grid;

      _deleteButton = GetTemplateChild("PART_DelObj") as ToolButton;
      // A click sends the same command as the Delete key; the host's CanExecute answer enables it.
      if (_deleteButton != null)
        Property.SetCommand(_deleteButton, new WmCommandParams(MainWindowCommands.DEL_FROM_NUMERIC_GROUP));

      // The same call runs again from Loaded, where _container is first known. Before then,
      // SizeChanged isn't watched.
      SubscribeEvents();
    }

    #endregion
    #region IUndockable


    public void Undock()
    {
      LateralDecoupler.Decouple(this, null);
    }
    #endregion
    protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
    {
      base.OnPropertyChanged(e);
      if (e.Property == DataContextProperty)
      {
        // Cached for SelectDockingTab. Any DataContext of another type clears it to null.
        _model = DataContext as NumericGroupsModel;
      }
    }

    private void SelectDockingTab()
    {
      // Only a model not marked as a background tab asks for its tab to be expanded. The tab is
      // found by comparing the adapter's AdoptedModel with this model by reference.
      if (_model != null && !_model.IsBackgroundTab)
      {
        var tabControl = GuiUtils.VisualTreeHelper.GetParent<DockingTabControl>(this);
        if (tabControl != null)
        {
          var tab = tabControl.Items.OfType<AdapterModel>().FirstOrDefault(n => n.AdoptedModel == _model);
          if (tab != null)
          {
            tabControl.ExpandTab(tab);
          }
        }
      }
    }

    private void NumericTableControl_Unloaded(object sender, RoutedEventArgs e)
    {
      // Only handlers are detached. The container reference survives, so a later Loaded re-finds
      // it anyway.
      UnsubscribeEvents();
    }

    private void NumericTableControl_Loaded(object sender, RoutedEventArgs e)
    {
      _container = GuiUtils.VisualTreeHelper.GetParent<DockingTabControl>(this);
      if (_container != null)
      {
        // The control's top-left is measured inside the container. For example, a 600-high
        // container with the control at Y = 120 gives Height 480.
        var lefttop = TransformToAncestor(_container).Transform(new Point(0, 0));
        Height = _container.ActualHeight - lefttop.Y;
      }

      SubscribeEvents();
      SelectDockingTab();
    }

    private void SubscribeEvents()
    {
      // Detaching first keeps handlers from stacking, since this runs from both OnApplyTemplate
      // and Loaded.
      UnsubscribeEvents();
      if (_container != null)
      {
        _container.SizeChanged += Container_SizeChanged;
      }

      if (_nameFilterEdit != null)
      {
        _nameFilterEdit.TextChanged += NameFilter_Changed;
      }

      if (_numberFilterEdit != null)
      {
        _numberFilterEdit.TextChanged += NumberFilter_Changed;
      }

      if (_sort != null)
      {
        _sort.MouseLeftButtonUp += Sort_LmbUP;
      }

      if (_groupTable != null)
      {
        _groupTable.SelectionChanged += GroupTable_SelectionChanged;
        _groupTable.TargetUpdated += Grid_TargetUpdated;
      }

      if (_numGroups != null)
      {
        _numGroups.SelectionChanged += GroupsList_SelectionChanged;
      }
    }

    private void UnsubscribeEvents()
    {
      if (_container != null)
      {
        _container.SizeChanged -= Container_SizeChanged;
      }

      if (_nameFilterEdit != null)
      {
        _nameFilterEdit.TextChanged -= NameFilter_Changed;
      }

      if (_numberFilterEdit != null)
      {
        _numberFilterEdit.TextChanged -= NumberFilter_Changed;
      }

      if (_sort != null)
      {
        _sort.MouseLeftButtonUp -= Sort_LmbUP;
      }

      if (_groupTable != null)
      {
        _groupTable.SelectionChanged -= GroupTable_SelectionChanged;
        _groupTable.TargetUpdated -= Grid_TargetUpdated;
      }

      if (_numGroups != null)
      {
        _numGroups.SelectionChanged -= GroupsList_SelectionChanged;
      }
    }

    private void Grid_TargetUpdated(object sender, DataTransferEventArgs e)
    {
      // Collapsing the first column to zero and forcing a layout pass before setting it back to 4
      // star makes the grid recompute that column's width after the bound data changes.
      var column = _groupTable.Columns[0];
      column.Width = 0d;
      _groupTable.UpdateLayout();
      column.Width = new DataGridLength(4, DataGridLengthUnitType.Star);
    }

    private void GroupTable_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      var model = DataContext as NumericGroupsModel;
      if (model != null)
      {
        //Выстреливаем, только если события не запрещены для группы и для итема 
        if (model.IsEnableEvent())
        {
          // ObjSelectionChanged fires only when both the model and its selected item allow events.
          // A null selected item counts as allowing them.
          if (model.SelectedItem == null || model.SelectedItem.IsEnableEvent())
          {
            RaiseEvent(new RoutedEventArgs(ObjSelectionChangedEvent));
          }
        }
      }

    }

    private void GroupsList_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      var model = DataContext as NumericGroupsModel;
      if (model != null)
      {
        if (model.IsEnableEvent())
        {
          if (model.SelectedItem == null || model.SelectedItem.IsEnableEvent())
          {
            // The group event uses the same gate as the table selection event.
            RaiseEvent(new RoutedEventArgs(GrpSelectionChangedEvent));
          }
        }

        //Таблицу синхронизируем в любом случае 
        if (model.SelectedItem != null && model.SelectedItem.SelectedData != null)
        {
          _groupTable.OnFilterChanged(0, _nameFilterEdit.Text);
          _groupTable.OnFilterChanged(1, _numberFilterEdit.Text);
        }
      }
    }

    private void Container_SizeChanged(object sender, SizeChangedEventArgs e)
    {
      // TransformToAncestor throws when the container isn't an ancestor, so the size is recomputed
      // only while this control is still inside it. The result is clamped at 0 when the control
      // sits below the container's visible height.
      if (e.HeightChanged && IsDescendantOf(_container))
      {
        var trans = TransformToAncestor(_container);
        if (trans != null)
        {
          var relToContainerPosition = trans.Transform(new Point(0, 0));
          var newHeight = _container.ActualHeight - relToContainerPosition.Y;
          Height = newHeight > 0.0 ? newHeight : 0.0;
        }
      }
    }

    private void Sort_LmbUP(object sender, MouseButtonEventArgs e)
    {
      var model = DataContext as NumericGroupsModel;
      if (model != null)
      {
        // The flag is flipped before the command is raised, so whatever handles SORT_NUMERIC_GROUP
        // reads the new direction.
        model.IsAscendingSort = !model.IsAscendingSort;
        RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new WmCommandParams(MainWindowCommands.SORT_NUMERIC_GROUP)));
      }
    }

    private void NameFilter_Changed(object sender, TextChangedEventArgs e)
    {
      var model = DataContext as NumericGroupsModel;
      if (model != null)
      {
        // Filtering is skipped while the selected item or its data is absent. In that case the
        // typed text takes effect on the next group change, through GroupsList_SelectionChanged.
        if (model.SelectedItem != null && model.SelectedItem.SelectedData != null)
        {
          _groupTable.OnFilterChanged(0, _nameFilterEdit.Text);
        }
      }
    }

    private void NumberFilter_Changed(object sender, TextChangedEventArgs e)
    {
      var model = DataContext as NumericGroupsModel;
      if (model != null)
      {
        if (model.SelectedItem != null && model.SelectedItem.SelectedData != null)
        {
          _groupTable.OnFilterChanged(1, _numberFilterEdit.Text);
        }
      }
    }

    protected override void OnPreviewKeyDown(KeyEventArgs e)
    {
      // The Delete key is honored only while the delete button is enabled. That ties the key to
      // the same CanExecute answer that drives the button.
      if ((e.Key == Key.Delete) && (_deleteButton.IsEnabled == true))
      {
        RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new WmCommandParams(MainWindowCommands.DEL_FROM_NUMERIC_GROUP)));
        // Marking the preview as handled stops the key from tunnelling on to the inner grid and
        // text boxes, so Delete there doesn't also act locally.
        e.Handled = true;
      }
      base.OnPreviewKeyDown(e);
    }
    #region Поля
    /// <summary>
    /// Ссылка на собственную модель 
    /// </summary>
    private NumericGroupsModel _model;

    /// <summary>
    /// Ссылки на составные элементы шаблона этого элемента
    /// </summary>
    private ComboBox _numGroups;
    private DataGridWithFilter _groupTable;

    private TextBoxControl _nameFilterEdit;
    private TextBoxControl _numberFilterEdit;
    private Grid _sort;

    /// <summary>
    /// Set in Loaded to the nearest DockingTabControl ancestor. It stays null when the control
    /// isn't hosted in one, which turns off height tracking.
    /// </summary>
    private FrameworkElement _container;

    private ToolButton _deleteButton;
    #endregion
  }
}
