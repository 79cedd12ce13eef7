using System.Windows;
using System.Windows.Controls;

namespace GuiElements.UIControls
{
    /// <summary>
    /// Таблица выбора с двумя настраиваемыми по ширине столбцами
    /// </summary>
    public class ExtSelGrid : ItemsControl
    {
        /// <summary>
        /// Свойство - показывать заголовки столбцов или нет
        /// </summary>
        public static readonly DependencyProperty IsColumnHeaderVisibleProperty =
            DependencyProperty.Register("IsColumnHeaderVisible", typeof(bool), typeof(ExtSelGrid),
            new UIPropertyMetadata(true));
        /// <summary>
        /// Свойство - показывать заголовки столбцов или нет
        /// </summary>
        public bool IsColumnHeaderVisible
        {
            get { return (bool)GetValue(IsColumnHeaderVisibleProperty); }
            set { SetValue(IsColumnHeaderVisibleProperty, value); }
        }

        /// <summary>
        /// Свойство - ширина первого столбца в таблице
        /// </summary>
        public static readonly DependencyProperty Column1WidthProperty =
            DependencyProperty.Register("Column1Width", typeof(GridLength), typeof(ExtSelGrid),
            new UIPropertyMetadata(new GridLength(100)));
        /// <summary>
        /// Свойство - ширина первого столбца в таблице
        /// </summary>
        public GridLength Column1Width
        {
            get { return (GridLength)GetValue(Column1WidthProperty); }
            set { SetValue(Column1WidthProperty, value); }
        }

        /// <summary>
        /// Свойство - ширина второго столбца в таблице
        /// </summary>
        public static readonly DependencyProperty Column2WidthProperty =
            DependencyProperty.Register("Column2Width", typeof(GridLength), typeof(ExtSelGrid),
            new UIPropertyMetadata(new GridLength(100)));
        /// <summary>
        /// Свойство - ширина второго столбца в таблице
        /// </summary>
        public GridLength Column2Width
        {
            get { return (GridLength)GetValue(Column2WidthProperty); }
            set { SetValue(Column2WidthProperty, value); }
        }

        /// <summary>
        /// Статический конструктор - связывает свойства среды разработки с новым контролом
        /// </summary>
        static ExtSelGrid()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(ExtSelGrid),
                new FrameworkPropertyMetadata(typeof(ExtSelGrid)));
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public ExtSelGrid()
        {
            Loaded += ExtSelGrid_Loaded;
            Unloaded += ExtSelGrid_Unloaded;
        }

        /// <summary>
        /// Перезаписанный метод создания контрола
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _splitter1 = GetTemplateChild(@"PART_Splitter1") as GridSplitter;
            _splitter2 = GetTemplateChild(@"PART_Splitter2") as GridSplitter;
        }

        /// <summary>
        /// Метод получения uid айтема
        /// </summary>
        /// <returns></returns>
        public string NextUid() => (_itemUid++).ToString();

        /// <summary>
        /// Метод для отписки от всех событий
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ExtSelGrid_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_splitter1 != null)
                _splitter1.DragDelta -= Splitter1_DragDelta;
            if (_splitter2 != null)
                _splitter2.DragDelta -= Splitter2_DragDelta;
        }

        /// <summary>
        /// Метод для подписки на все события
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ExtSelGrid_Loaded(object sender, RoutedEventArgs e)
        {
            if (_splitter1 != null)
                _splitter1.DragDelta += Splitter1_DragDelta;
            if (_splitter2 != null)
                _splitter2.DragDelta += Splitter2_DragDelta;
        }

        /// <summary>
        /// Метод обработки смещения первого сплиттера
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Splitter1_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            // Dragging left widens column 2 by the distance dragged, as long as column 1 is not
            // below the minimum. Once it is, column 1 is clamped back to the minimum.
            if (e.HorizontalChange < 0)
            {
                if (Column1Width.Value < _columnMinSize)
                {
                    Column1Width = new GridLength(_columnMinSize);
                }
                else
                {
                    Column2Width = new GridLength(Column2Width.Value - e.HorizontalChange);
                }
            }
            else
            {
                // Dragging right shrinks column 2, but never below the minimum.
                var newColumn2Width = Column2Width.Value - e.HorizontalChange;
                if (newColumn2Width >= _columnMinSize)
                {
                    Column2Width = new GridLength(newColumn2Width);
                }

                // Column 1 is then trimmed so that both columns plus one minimum width still fit.
                // For example, with ActualWidth 500 and column 2 at 150, column 1 is capped at
                // 250.
                if (Column1Width.Value + Column2Width.Value + _columnMinSize > ActualWidth)
                {
                    Column1Width = new GridLength(ActualWidth - Column2Width.Value - _columnMinSize);
                }
            }
        }

        /// <summary>
        /// Метод обработки смещения второго сплиттера
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Splitter2_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            // Dragging left changes widths only after column 2 has fallen below the minimum. In
            // that case column 2 is restored and column 1 shrinks by the distance dragged, but not
            // below the minimum.
            if (e.HorizontalChange < 0)
            {
                if (Column2Width.Value < _columnMinSize)
                {
                    Column2Width = new GridLength(_columnMinSize);
                    var newColumn1Width = Column1Width.Value + e.HorizontalChange;
                    if (newColumn1Width >= _columnMinSize)
                    {
                        Column1Width = new GridLength(newColumn1Width);
                    }
                }
            }
            else
            {
                // Dragging right only caps column 2 so the row keeps room for a third column of at
                // least the minimum width.
                if (Column1Width.Value + Column2Width.Value + _columnMinSize > ActualWidth)
                {
                    Column2Width = new GridLength(ActualWidth - Column1Width.Value - _columnMinSize);
                }
            }
        }

        /// <summary>
        /// Счётчик uid айтемов
        /// </summary>
        private int _itemUid;
        private GridSplitter _splitter1;
        private GridSplitter _splitter2;
        /// <summary>
        /// Минимальный размер столбца
        /// </summary>
        private int _columnMinSize = 100;
    }
}
