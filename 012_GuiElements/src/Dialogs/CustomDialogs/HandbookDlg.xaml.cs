/*
 * Shows a handbook tree in a content dialog and lets the user pick one leaf item. The tree
 * selection sets ResultItem only to a node without children, and the dialog's positive button is
 * visible only while such a leaf is selected. Double-clicking a leaf confirms the dialog through a
 * routed dialog command. On load, every node of the tree, at any depth, is added to the model's
 * search source, and a picked search result is scrolled into view.
 */
using GuiElements.ApplicationModels;
using GuiElements.Common.Models;
using GuiElements.Dialogs.BaseDialogControls;
using GuiElements.DocumentTree;
using GuiElements.Trees;
using GuiElements.UIControls.ComboBoxSearch;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace GuiElements.Dialogs.CustomDialogs
{
    public partial class HandbookDlg : UserControl, IBaseDialogControl
    {
        /// <summary>
        /// Replaced only by SetTreeModel. The search list is built from it in Loaded, so a model
        /// set after loading is not indexed.
        /// </summary>
        public HandbookTreeModel TreeModel { get; private set; }
        /// <summary>
        /// Null unless the current selection is a leaf; a node with children never becomes the
        /// result.
        /// </summary>
        public HandbookTreeItemModel ResultItem { get; private set; }

        private ContentDialog _dialog = null;

        /// <summary>
        /// A class handler cannot be removed, so it is registered once for all dialogs and passes
        /// the double click to the dialog that holds the item.
        /// </summary>
        static HandbookDlg()
        {
            EventManager.RegisterClassHandler(typeof(HandbookTreeItem), MouseDoubleClickEvent, new MouseButtonEventHandler(TreeItem_ClassMouseDoubleClick));
        }

        public HandbookDlg()
        {
            InitializeComponent();

            TreeModel = new HandbookTreeModel();
            ResultItem = null;

            Loaded += HandbookDlg_Loaded;
        }

        private void HandbookDlg_Loaded(object sender, RoutedEventArgs e)
        {
            _dialog = Window.GetWindow(this) as ContentDialog;
            // Hidden at first because nothing is selected yet; Tree_SelectedItemChanged shows it
            // once a leaf is chosen.
            _dialog.ButtonBar.SetButtonVisibility(Buttons.Positive, false);

            //Заполнение списка для поиска всеми элементами дерева
            if (TreeModel != null)
            {
                // Clearing first drops the tokens of an earlier load before the tree is walked
                // again.
                TreeModel.SearchSource.Clear();
                foreach (var item in TreeModel.Items)
                {
                    AddSearchToken(item);
                }
            }
        }

        private static void TreeItem_ClassMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Walks up the visual tree from the double-clicked item to the nearest enclosing
            // HandbookDlg. Items outside any such dialog reach null and are ignored.
            DependencyObject node = sender as DependencyObject;
            while (node != null && !(node is HandbookDlg))
            {
                node = VisualTreeHelper.GetParent(node);
            }
            HandbookDlg dlg = node as HandbookDlg;
            if (dlg != null)
            {
                dlg.TreeItem_MouseDoubleClick(sender, e);
            }
        }

        private void TreeItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only a leaf confirms; double-clicking a node with children leaves the dialog open.
            // ResultItem is checked too, so a leaf confirms only once the selection handler has
            // accepted it.
            if (!(e.Source as HandbookTreeItem).HasItems && ResultItem != null)
            {
                RaiseEvent(new DialogCommandRoutedEventArgs(DialogWindow.DialogCommandTriggeredEvent, DialogCommandEnum.Affirmative));
            }
        }

        private void TreeSearch_SearchResSelected(object sender, RoutedEventArgs e)
        {
            BaseTreeItem item = (e as TreeSelectionEventArgs).NodeModelItem;
            // Scrolls the tree to the node picked in the search results.
            _tree.BringIntoView(item);
        }

        private void TreeSearch_EscapePressed()
        {
            //Закрываем диалоговое окно по нажатию на клавишу "Escape", но только если выпадающий список не открыт
            if (!_locator.IsPopupOpen())
            {
                RaiseEvent(new DialogCommandRoutedEventArgs(DialogWindow.DialogCommandTriggeredEvent, DialogCommandEnum.Cancel));
            }
        }

        /// <summary>
        /// Выбранный элемент дерева изменился
        /// </summary>
        private void Tree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            var selectedItem = e.NewValue as HandbookTreeItemModel;
            // Example: selecting a group with three children gives null and hides the positive
            // button; selecting a leaf under it sets ResultItem and shows the button.
            ResultItem = (selectedItem != null) && (selectedItem.Items.Count == 0) ? selectedItem : null;
            _dialog.ButtonBar.SetButtonVisibility(Buttons.Positive, ResultItem != null);
        }

        /// <summary>
        /// Adds the item and then, depth first, all of its descendants to the search source.
        /// </summary>
        private void AddSearchToken(BaseTreeItem treeItem)
        {
            TreeModel.AddSearchToken(treeItem);
            foreach (var item in treeItem.Items)
            {
                AddSearchToken(item);
            }
        }

        public void SetTreeModel(BaseTreeModel model)
        {
            // A model of any other type is ignored and the current TreeModel is kept.
            var handbookModel = model as HandbookTreeModel;
            if (handbookModel != null)
            {
                TreeModel = handbookModel;
            }
        }

        #region IDialogControl, IBaseDialogControl members
        //Обработка нажатия кнопки OK
        public virtual bool PositiveButtonClick()
        {
            // Each button handler returns true without checks. GetData returns null, so the chosen
            // leaf is available only through ResultItem.
            return true;
        }

        //Обработка нажатия кнопки Нет
        public virtual bool NegativeButtonClick()
        {
            return true;
        }

        //Обработка нажатия кнопки Отмена
        public virtual bool CancelButtonClick()
        {
            return true;
        }

        //Обработка нажатия кнопки "Расширенные"
        public virtual bool AdditionalButtonClick()
        {
            return true;
        }

        public virtual void HelpButtonClick() { }

        //Обработка получения данных
        public virtual object GetData() { return null; }

        public virtual UIElement GetElementToFocus() { return null; }

        public void OnParentNotify(IntPtr wParam, IntPtr lParam) { }
        #endregion
    }
}
