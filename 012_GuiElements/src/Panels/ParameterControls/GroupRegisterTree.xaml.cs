/*
 * A multiselect tree that takes a group register model from its DataContext and turns user actions
 * into routed CommandExecutedEvent messages tagged with the model's Id. Selection changes are
 * copied into the model and then reported with the selected indexes. The Delete key and the trash
 * button both send REMOVE_VALUE with that same index list, and double cells commit their edits on
 * Enter or on focus loss. Loaded subscribes to the model and the context menu and Unloaded removes
 * both, so pushing selection from the model to the view works only while the control is loaded.
 */
using GuiElements.Commands;
using GuiElements.Panels.Model;
using GuiElements.Trees;
using GuiElements.UIControls;
using GuiUtils;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GuiElements.Panels.ParameterControls
{
    internal partial class GroupRegisterTree : MultiselectTreeView
    {
        /// <summary>
        /// Set by OnApplyTemplate from PART_TrashButton; OnKeyDown reads its Visibility, so the
        /// Delete key only removes values while this button is shown.
        /// </summary>
        private OutlineButton _deleteButton;
        /// <summary>
        /// One menu instance is reused for every opening; OnLoaded binds its ItemsSource to the
        /// model's ContextMenuItems.
        /// </summary>
        private readonly ContextMenuControl _contextMenu = new ContextMenuControl();

        public GroupRegisterTree()
        {
            InitializeComponent();

            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _deleteButton = GetTemplateChild("PART_TrashButton") as OutlineButton;
        }

        /// <summary>
        /// Each item container is a GroupRegisterTreeItem, which OnContextMenuOpening looks for as
        /// an ancestor of the clicked element.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new GroupRegisterTreeItem();
        }

        protected override void OnContextMenuOpening(ContextMenuEventArgs e)
        {
            base.OnContextMenuOpening(e);

            // The flag is inverted: false sets e.Handled, which cancels the menu. A right-click
            // outside any item, or on an item whose request leaves no menu items, cancels it. A
            // right-click inside a TextBox within an item raises no request, and the menu is not
            // cancelled.
            bool isHandled = true;

            ParamGroupRegisterModel? model = (ParamGroupRegisterModel?)DataContext;
            if(model != null)
            {
                // Old entries are cleared first, and the count is checked right after the request
                // is raised, so only items added synchronously by a handler of that event are
                // shown.
                model.ClearContextMenu();

                if(VisualTreeHelper.GetParent<GroupRegisterTreeItem>(e.OriginalSource as DependencyObject) != null)
                {
                    if(VisualTreeHelper.GetParent<TextBox>(e.OriginalSource as DependencyObject) == null)
                    {
                        RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new ProcessCommandParams(ProcessMessages.CONTEXT_MENU_REQUEST, model.Id)));
                        if(model.ContextMenuItems.Count == 0)
                        {
                            isHandled = false;
                        }
                    }
                }
                else
                {
                    isHandled = false;
                }
            }

            if(isHandled == false)
            {
                e.Handled = true;
            }
        }

        protected override void OnMultiSelectChanged()
        {
            base.OnMultiSelectChanged();

            ParamGroupRegisterModel? model = (ParamGroupRegisterModel)DataContext;
            // The view's indexes go into the model before RememberSelectedIndexes and
            // GetSelectedIndexes, so the reported list matches the current selection.
            model.SelectedItemIndex = SelectedItemIndex;
            model.SelectionAnchorIndex = SelectionAnchorIndex;
            model.RememberSelectedIndexes();

            List<int> list = new List<int>();
            model.GetSelectedIndexes(list);
            RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new ProcessCommandParams(ProcessMessages.SELECTED_INDEX_CHANGED, model.Id) { OParam = list.ToArray() }));
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // The IsRepeat check means holding Delete sends a single removal.
            if(e.Key == Key.Delete && e.IsRepeat == false && _deleteButton.Visibility == Visibility.Visible)
            {
                ParamGroupRegisterModel? model = (ParamGroupRegisterModel)DataContext;
                List<int> list = new List<int>();
                model.GetSelectedIndexes(list);
                RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new ProcessCommandParams(ProcessMessages.REMOVE_VALUE, model.Id) { OParam = list.ToArray() }));

                e.Handled = true;
            }

            // The base handler still runs even after Delete was handled here.
            base.OnKeyDown(e);
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            ParamGroupRegisterModel? model = (ParamGroupRegisterModel)DataContext;
            if(model != null)
            {
                model.PropertyChanged += Model_PropertyChanged;
            }

            _contextMenu.CommandExecuted += ContextMenuCommandExecuted;
            // The menu is assigned at load, not in the constructor, because its items come from
            // the DataContext model.
            ContextMenu = _contextMenu;
            if(model != null)
            {
                ContextMenu.ItemsSource = model.ContextMenuItems;
            }
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            ParamGroupRegisterModel? model = (ParamGroupRegisterModel)DataContext;
            if(model != null)
            {
                model.PropertyChanged -= Model_PropertyChanged;
            }

            // Only the command handler is detached; the ContextMenu property stays set for a later
            // load.
            _contextMenu.CommandExecuted -= ContextMenuCommandExecuted;
        }

        private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ParamGroupRegisterModel? model = (ParamGroupRegisterModel)DataContext;
            // Only a "SelectItems" notification pushes the model's indexes into the view; other
            // property names are ignored.
            if(e.PropertyName == "SelectItems")
            {
                SelectedItemIndex = model.SelectedItemIndex;
                SelectionAnchorIndex = model.SelectionAnchorIndex;
            }
        }

        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            ParamGroupRegisterModel? model = (ParamGroupRegisterModel)DataContext;
            List<int> list = new List<int>();
            model.GetSelectedIndexes(list);
            RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new ProcessCommandParams(ProcessMessages.REMOVE_VALUE, model.Id) { OParam = list.ToArray() }));
        }

        private void DoubleCell_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                CommitDoubleCell((TextBox)sender);
                // Marking Enter as handled keeps the key from reaching the tree's own key
                // handling.
                e.Handled = true;
            }
        }

        private void DoubleCell_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            CommitDoubleCell((TextBox)sender);
        }

        /// <summary>
        /// A valid, changed number is committed and sent as NEW_VALUE with the cell's index; an
        /// invalid one is replaced by the last valid value.
        /// </summary>
        private void CommitDoubleCell(TextBox box)
        {
            var cell = box.DataContext as ParamModels.GroupRegisterDoubleCellModel;
            ParamGroupRegisterModel model = DataContext as ParamGroupRegisterModel;
            if (cell == null || model == null)
                return;
            // The typed text is pushed to the source first, so the validation checks below see the
            // current input.
            box.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
            // On a binding error or a failed validator, the cell is reset and nothing is sent.
            if (Validation.GetHasError(box) || (cell.Validator != null && !cell.Validator.IsValid))
            {
                cell.RestoreValidValue();
                return;
            }
            // An unchanged value raises no event.
            if (!FormatValue.IsDifferent(cell.ControlValue, cell.Value))
                return;
            cell.InitParamExpression();
            cell.GetValue();
            // When events are disabled, the value is still applied to the cell, but the host is
            // not told.
            if (model.IsEnableEvent())
            {
                RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new ProcessCommandParams(ProcessMessages.NEW_VALUE, model.Id, cell.Index)));
            }
        }

        private void ContextMenuCommandExecuted(CommandParams commandParams)
        {
            // Forwards the menu's message, WParam and LParam unchanged as a routed event from this
            // tree.
            RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new ProcessCommandParams(commandParams.Message, commandParams.WParam, commandParams.LParam)));
        }
    }
}
