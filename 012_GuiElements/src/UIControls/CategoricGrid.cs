using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GuiElements.UIControls
{
  /// <summary>
  /// Класс, реализующий контрол категорической сетки группирования элементов.
  /// </summary>
  public class CategoricGrid: ListBox
  {
    /// <summary>
    /// Свойства высоты и ширины элементов в сетке.
    /// </summary>
    public static readonly DependencyProperty ItemRectHeightProperty;
    /// <summary>
    /// Both sizes default to 24.0 and are used as the cell size before any container has been
    /// created.
    /// </summary>
    public static readonly DependencyProperty ItemRectWidthProperty;

    /// <summary>
    /// Событие двойного нажатия кнопкой мыши на сетку.
    /// </summary>
    public event Action<MouseButtonEventArgs> ItemsPresenterMouseDoubleClick;

    /// <summary>
    /// Высота элемента в сетке.
    /// </summary>
    public double ItemRectHeight
    {
      get
      {
        return (double)GetValue(ItemRectHeightProperty);
      }
      set
      {
        SetValue(ItemRectHeightProperty, value);
      }
    }

    /// <summary>
    /// Ширина элемента в сетке.
    /// </summary>
    public double ItemRectWidth
    {
      get
      {
        return (double)GetValue(ItemRectWidthProperty);
      }
      set
      {
        SetValue(ItemRectWidthProperty, value);
      }
    }

    /// <summary>
    /// Скроллер для элементов.
    /// </summary>
    private ScrollViewer _itemsPresenterScrollViewer;
    /// <summary>
    /// Скроллер для заголовков столбцов.
    /// </summary>
    private ScrollViewer _columnHeadersScrollViewer;
    /// <summary>
    /// Скроллер для заголовков строк.
    /// </summary>
    private ScrollViewer _rowHeadersScrollViewer;
    /// <summary>
    /// Модель для контрола.
    /// </summary>
    private CategoricGridModel _model;

    /// <summary>
    /// Статический конструктор.
    /// </summary>
    static CategoricGrid()
    {
      // This line makes WPF look for the default style keyed by this type, not the ListBox style.
      DefaultStyleKeyProperty.OverrideMetadata(typeof(CategoricGrid),
        new FrameworkPropertyMetadata(typeof(CategoricGrid)));

      ItemRectHeightProperty =
        DependencyProperty.Register("ItemRectHeight", typeof(double), typeof(CategoricGrid),
          new UIPropertyMetadata(24.0));
      ItemRectWidthProperty =
        DependencyProperty.Register("ItemRectWidth", typeof(double), typeof(CategoricGrid),
          new UIPropertyMetadata(24.0));
    }

    /// <summary>
    /// Конструктор.
    /// </summary>
    public CategoricGrid()
    {
      // Scroll handlers are attached on Loaded and removed on Unloaded, so reloading the control
      // does not attach them twice.
      Loaded += CategoricGrid_Loaded;
      Unloaded += CategoricGrid_Unloaded;
    }

    /// <summary>
    /// Делает возможным привязку к модели с помощью DataContext. Устанавливает модель при изменении DataContext.
    /// </summary>
    /// <param name="e">Аргументы.</param>
    protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
    {
      base.OnPropertyChanged(e);
      if (e.Property == FrameworkElement.DataContextProperty)
      {
        // A DataContext that is not a CategoricGridModel sets _model to null, and
        // GetDesiredEnoughtSize then returns 0x0.
        _model = this.DataContext as CategoricGridModel;
      }
    }

    /// <summary>
    /// Override-и.
    /// </summary>
    #region Override

    /// <summary>
    /// Применяет шаблон контрола, устанавливает скроллеры для ScrollViewer.
    /// </summary>
    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();
      // A template without one of these parts leaves its field null, and wiring for that part is
      // skipped on load.
      _itemsPresenterScrollViewer = this.GetTemplateChild("PART_ItemsPresenterScroll") as ScrollViewer;
      _columnHeadersScrollViewer = this.GetTemplateChild("PART_ColumnHeadersScroll") as ScrollViewer;
      _rowHeadersScrollViewer = this.GetTemplateChild("PART_RowHeadersScroll") as ScrollViewer;
    }


    #endregion

    /// <summary>
    /// Обработчики событий.
    /// </summary>
    #region Событие

    /// <summary>
    /// Обработчик события загрузки контрола, на скроллеры вешаются обработчики событий.
    /// </summary>
    /// <param name="sender">Отправитель.</param>
    /// <param name="e">Аргументы.</param>
    protected void CategoricGrid_Loaded(object sender, RoutedEventArgs e)
    {
      // This relies on OnApplyTemplate having already run, which normally happens before Loaded.
      if (_itemsPresenterScrollViewer != null)
      {
        _itemsPresenterScrollViewer.ScrollChanged += ItemsPresenterScrollViewer_ScrollChanged;
        _itemsPresenterScrollViewer.MouseDoubleClick += ItemsPresenterScrollViewer_MouseDoubleClick;
      }
      if (_columnHeadersScrollViewer != null)
      {
        _columnHeadersScrollViewer.ScrollChanged += ColumnHeadersScrollViewer_ScrollChanged;
      }
      if (_rowHeadersScrollViewer != null)
      {
        _rowHeadersScrollViewer.ScrollChanged += RowHeadersScrollViewer_ScrollChanged;
      }
    }

    /// <summary>
    /// Обработчик события выгрузки контрола, удаляются обработчики событий.
    /// </summary>
    /// <param name="sender">Отправитель.</param>
    /// <param name="e">Аргументы.</param>
    protected void CategoricGrid_Unloaded(object sender, RoutedEventArgs e)
    {
      if (_itemsPresenterScrollViewer != null)
      {
        _itemsPresenterScrollViewer.ScrollChanged -= ItemsPresenterScrollViewer_ScrollChanged;
        _itemsPresenterScrollViewer.MouseDoubleClick -= ItemsPresenterScrollViewer_MouseDoubleClick;
      }
      if (_columnHeadersScrollViewer != null)
      {
        _columnHeadersScrollViewer.ScrollChanged -= ColumnHeadersScrollViewer_ScrollChanged;
      }
      if (_rowHeadersScrollViewer != null)
      {
        _rowHeadersScrollViewer.ScrollChanged -= RowHeadersScrollViewer_ScrollChanged;
      }
    }

    /// <summary>
    /// Обработчик события изменения скроллера для ячеек.
    /// </summary>
    /// <param name="sender">Отправитель.</param>
    /// <param name="e">Аргументы.</param>
    private void ItemsPresenterScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
    {
      // The cells drive both header scrollers. This handler uses them without a null check, so the
      // template must supply both headers whenever the cell scroller exists.
      _columnHeadersScrollViewer.ScrollToHorizontalOffset(e.HorizontalOffset);
      // Each header follows only its own axis: the column headers scroll horizontally and the row
      // headers scroll vertically.
      _rowHeadersScrollViewer.ScrollToVerticalOffset(e.VerticalOffset);
    }

    /// <summary>
    /// Обработчик события двойного нажатия кнопкой мыши на ячейки.
    /// </summary>
    /// <param name="sender">Отправитель.</param>
    /// <param name="e">Аргументы.</param>
    private void ItemsPresenterScrollViewer_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
      if (ItemsPresenterMouseDoubleClick != null)
      {
        ItemsPresenterMouseDoubleClick.Invoke(e);
      }
    }

    /// <summary>
    /// Обработчик события изменения скроллера заголовков столбцов.
    /// </summary>
    /// <param name="sender">Отправитель.</param>
    /// <param name="e">Аргументы.</param>
    private void ColumnHeadersScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
    {
      // The header and cell scrollers feed each other's offsets. The loop ends because scrolling
      // to the current offset raises no further change.
      _itemsPresenterScrollViewer.ScrollToHorizontalOffset(e.HorizontalOffset);
    }

    /// <summary>
    /// Обработчик события изменения скроллера заголовков строк.
    /// </summary>
    /// <param name="sender">Отправитель.</param>
    /// <param name="e">Аргументы.</param>
    private void RowHeadersScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
    {
      _itemsPresenterScrollViewer.ScrollToVerticalOffset(e.VerticalOffset);
    }

    #endregion

       /// <summary>
       /// Методы.
       /// </summary>
    #region Методы

    /// <summary>
    /// Устанавливает размер контрола через изменение свойств ширины и высоты элементов.
    /// </summary>
    /// <param name="newSize">Новый размер.</param>
    public void SetItemSize(double newSize)
    {
      // Width and height are set together, so cells always stay square.
      ItemRectHeight = newSize;
      ItemRectWidth = newSize;
    }

    /// <summary>
    /// Получает желаемый размер контрола.
    /// </summary>
    /// <returns>Желаемый размер.</returns>
    internal Size GetDesiredEnoughtSize()
    {
      Size desiredEnoughtSize = new Size(0, 0);

      if (_model != null)
      {
        Size itemSize = new Size(ItemRectWidth, ItemRectHeight);

        // Once the control is loaded, the real size of the first container replaces the
        // dependency-property size, because a template can make cells differ from ItemRectWidth
        // and ItemRectHeight.
        if (IsLoaded == true)
        {
          FrameworkElement topLeftElement = ItemContainerGenerator.ContainerFromIndex(0) as FrameworkElement;
          if (topLeftElement != null)
          {
            itemSize = new Size(topLeftElement.ActualWidth, topLeftElement.ActualHeight);
          }
        }

        // One extra cell is added per axis for the header row and column, plus 2 for the border.
        // For example, 24-pixel cells with 5 columns and 3 rows need 24*6+2 = 146 by 24*4+2 = 98.
        desiredEnoughtSize = new Size(itemSize.Width *
          (_model.ColumnHeaderCollection.Count + 1) + 2, itemSize.Height * (_model.RowHeaderCollection.Count + 1) + 2);
      }

      return desiredEnoughtSize;
    }

    #endregion

  }
}
