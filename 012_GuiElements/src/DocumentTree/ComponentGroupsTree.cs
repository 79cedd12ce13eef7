/*
 * A WPF tree view shows component groups and keeps each bound document's vertical scroll position
 * in its ComponentsTree model. The scroll viewer from the control template reports every scroll
 * change to the model's VerticalScrollOffset. When a new model arrives as DataContext, or the
 * template is applied while a model is present, the stored offset is restored. Key handling keeps
 * arrow keys inside the tree, and makes Home and End scroll to one end and select the model's top
 * visible node or last node.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GuiElements.ApplicationModels;

namespace GuiElements.DocumentTree
{
    internal class ComponentGroupsTree : TreeView
    {
        internal ComponentGroupsTreeItem HighlightedNode;
        public int LastItemIndex { get; set; }
        private ScrollViewer _scrollViewer;
        private ComponentsTree _model;

        static ComponentGroupsTree()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ComponentGroupsTree), new FrameworkPropertyMetadata(typeof(ComponentGroupsTree)));
        }

        public ComponentGroupsTree()
        {
            Loaded += ComponentGroupsTree_Loaded;
            Unloaded += ComponentGroupsTree_Unloaded;
        }

        /// <summary>
        /// Generated rows use ComponentGroupsTreeItem as their container instead of the default
        /// TreeViewItem.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new ComponentGroupsTreeItem();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _scrollViewer = GetTemplateChild("PART_ScrollViewer") as ScrollViewer;
            if (_scrollViewer != null)
            {
                // Removing the handler before adding it keeps a single subscription if the
                // template is applied again to the same viewer.
                _scrollViewer.ScrollChanged -= ScrollViewer_ScrollChanged;
                _scrollViewer.ScrollChanged += ScrollViewer_ScrollChanged;
            }

            // This covers a DataContext that was set before the template existed, since restoring
            // the offset needs the scroll viewer.
            if (_model != null)
            {
                MakeReadyToBeDisplayed();
            }
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (ReferenceEquals(e.Property, DataContextProperty))
            {
                // A DataContext of any other type leaves _model null, which stops both offset
                // recording and restoring.
                _model = DataContext as ComponentsTree;

                // Делаем скролл только если все компоненты уже отрисованы.
                // Если компоненты не отрисованы, то ожидаем это событие и при его возникновении делаем скролл.
                if (_model != null && IsLoaded)
                {
                    MakeReadyToBeDisplayed();
                }
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            switch (e.Key)
            {
                // Делаем нажатие курсорных клавиш запрещенным вне дерева...
                case Key.Left:
                case Key.Up:
                case Key.Right:
                case Key.Down:
                    // The base class still moves the selection, and marking the key handled stops
                    // it from bubbling to parent elements.
                    base.OnKeyDown(e);
                    e.Handled = true;
                    break;

                // ...а вот эти клавиши сдвигают "окно" дерева, но не меняют текущий выбранный элемент
                case Key.Home:
                    // Home and End are never passed to the base class, so only the code below
                    // decides the scroll and the selection.
                    e.Handled = true;
                    _scrollViewer.ScrollToHome();
                    var topItem = _model.GetTopVisibleNode();
                    if (topItem != null)
                    {
                        topItem.SetIsSelected(true, false);
                    }
                    break;
                case Key.End:
                    e.Handled = true;
                    _scrollViewer.ScrollToBottom();
                    var lastItem = _model.GetLastNode();
                    if (lastItem != null)
                    {
                        lastItem.SetIsSelected(true, false);
                    }
                    break;

                default:
                    base.OnKeyDown(e);
                    break;
            }
        }

        internal void ScrollUp()
        {
            this._scrollViewer.LineDown();
        }

        internal void ScrollDown()
        {
            this._scrollViewer.LineUp();
        }

        /// <summary>
        /// Скроллит дерево компонентов на нужное значение, на котором ранее остановился скроллинг пользователем,
        /// воссоздавая тем самым плавное пролистывание дерева при переключении между документами.
        /// </summary>
        private void MakeReadyToBeDisplayed()
        {
            if (_scrollViewer != null)
            {
                // The offset is copied first because ScrollToHome and the forced layout raise
                // ScrollChanged, whose handler writes 0 into the model. For example, a stored 240
                // survives in toScroll and is reapplied, after which the handler records 240
                // again.
                double toScroll = _model.VerticalScrollOffset;
                _scrollViewer.ScrollToHome();
                this.UpdateLayout();
                // Докручиваем до позиции скролла, которая была на первоначальном документе
                _scrollViewer.ScrollToVerticalOffset(toScroll);
            }
        }

        private void ComponentGroupsTree_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        private void ComponentGroupsTree_Loaded(object sender, RoutedEventArgs e)
        {
            // LastItemIndex goes back to 0 each time the control is loaded.
            LastItemIndex = 0;
        }

        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (_model != null)
            {
                // Every scroll is written to the model, including those made by Home, End and
                // offset restoring.
                _model.VerticalScrollOffset = e.VerticalOffset;
            }
        }
    }
}
