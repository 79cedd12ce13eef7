using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using GuiElements.DocumentTree.PropertiesTree.Models;
using GuiElements.UIControls;

namespace GuiElements.DocumentTree.PropertiesTree.Cells
{
    /// <summary>
    /// Check box cell of a PropertyCellBoolModel: a click stores the new state in the model and
    /// commits the edit to the host.
    /// </summary>
    public class BoolCell : CheckBox, IPropertyCell
    {
        public BoolCell()
        {
            IsThreeState = false;
        }

        public bool IsEditMode { get; set; }

        private PropertyCellBoolModel Model
        {
            get { return DataContext as PropertyCellBoolModel; }
        }

        protected override void OnClick()
        {
            base.OnClick();

            PropertyCellBoolModel model = Model;
            if (model == null || model.IsReadOnlyTreeNode || !model.IsEnabled)
                return;

            model.IsChecked = IsChecked;
            CommitEdit();
        }

        public void FocusCell()
        {
            Keyboard.Focus(this);
        }

        public void CommitEdit()
        {
            PropertyCellBoolModel model = Model;
            if (model != null)
                RaiseEvent(new PropertyNodeEventArgs(PropertiesTree.EditCommittedEvent, model.NodeModel.NodeData, model.CellId));
        }
    }

    /// <summary>
    /// Drop-down cell of a PropertyCellListModel: choosing another entry stores its index in the
    /// model and commits the edit to the host.
    /// </summary>
    public class ListCell : ComboBox, IPropertyCell
    {
        private bool _isUpdating;

        public bool IsEditMode
        {
            get { return IsDropDownOpen; }
            set { IsDropDownOpen = value; }
        }

        private PropertyCellListModel Model
        {
            get { return DataContext as PropertyCellListModel; }
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.Property == DataContextProperty)
            {
                PropertyCellListModel model = Model;
                _isUpdating = true;
                ItemsSource = model?.Items;
                SelectedIndex = model != null ? model.SelectedIndex : -1;
                _isUpdating = false;
            }
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);

            PropertyCellListModel model = Model;
            if (_isUpdating || model == null || model.SelectedIndex == SelectedIndex || SelectedIndex < 0)
                return;

            model.SelectedIndex = SelectedIndex;
            CommitEdit();
        }

        public void FocusCell()
        {
            Keyboard.Focus(this);
        }

        public void CommitEdit()
        {
            PropertyCellListModel model = Model;
            if (model != null)
                RaiseEvent(new PropertyNodeEventArgs(PropertiesTree.EditCommittedEvent, model.NodeModel.NodeData, model.CellId));
        }
    }

    /// <summary>
    /// Material cell: shows the material designation of a PropertyCellMaterialModel; the
    /// material itself is chosen by the host, so a click (or Enter) asks it through
    /// CellButtonClick.
    /// </summary>
    public class MaterialCell : ContentControl, IPropertyCell
    {
        public MaterialCell()
        {
            Focusable = true;
        }

        public bool IsEditMode { get => false; set { } }

        private PropertyCellMaterialModel Model
        {
            get { return DataContext as PropertyCellMaterialModel; }
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.Property == DataContextProperty)
            {
                PropertyCellMaterialModel model = Model;
                Content = model == null ? null : model.ShowInvitation ? model.CommonPart
                    : string.IsNullOrEmpty(model.Numerator) && string.IsNullOrEmpty(model.Denominator)
                        ? model.CommonPart + model.Ending
                        : model.CommonPart + " " + model.Numerator + "/" + model.Denominator + model.Ending;
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            e.Handled = true;
            CommitEdit();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Key == Key.Return)
            {
                e.Handled = true;
                CommitEdit();
            }
        }

        public void FocusCell()
        {
            Keyboard.Focus(this);
        }

        public void CommitEdit()
        {
            PropertyCellMaterialModel model = Model;
            if (model != null && model.IsEnabled && !model.IsReadOnlyTreeNode)
                RaiseEvent(new PropertyNodeEventArgs(PropertiesTree.CellButtonClickEvent, model.NodeModel.NodeData, model.CellId));
        }
    }

    /// <summary>
    /// Text cell edited in place: it enters edit mode on focus, commits on Return or when it loses
    /// focus, and Escape restores the text it had before the edit.
    /// </summary>
    public abstract class EditableTextCell : TextBoxElementary, IPropertyCell
    {
        protected string _textBeforeEdit;

        public bool IsEditMode { get; set; }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            CommitEdit();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (IsEditMode && e.Key == Key.Return)
            {
                e.Handled = true;
                CommitEdit();
                return;
            }
            if (IsEditMode && e.Key == Key.Escape)
            {
                e.Handled = true;
                IsEditMode = false;
                Text = _textBeforeEdit;
                return;
            }
            base.OnKeyDown(e);
        }

        public void FocusCell()
        {
            Keyboard.Focus(this);
        }

        public abstract void CommitEdit();
    }

    /// <summary>
    /// Name cell of a node (DataContext: PropertiesTreeNodeModel): edits the node header in place;
    /// a changed name goes to the host as NodeNameChanged. Escape restores the old name.
    /// </summary>
    public class HeaderCell : EditableTextCell
    {
        private PropertiesTreeNodeModel Model
        {
            get { return DataContext as PropertiesTreeNodeModel; }
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.Property == DataContextProperty && !IsEditMode)
                Text = Model?.Header;
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);

            PropertiesTreeNodeModel model = Model;
            IsReadOnly = model == null || model.IsHeaderReadOnly || model.IsReadOnly || !model.IsHeaderEnabled;
            if (!IsReadOnly && !IsEditMode)
            {
                IsEditMode = true;
                _textBeforeEdit = model.Header;
                Text = model.UnformattedHeader ?? model.Header;
                SelectAll();
            }
        }

        public override void CommitEdit()
        {
            if (!IsEditMode)
                return;

            IsEditMode = false;
            PropertiesTreeNodeModel model = Model;
            string newText = Text?.Trim();
            if (model == null || string.IsNullOrEmpty(newText) || string.Equals(newText, model.UnformattedHeader ?? _textBeforeEdit, StringComparison.CurrentCulture))
            {
                Text = _textBeforeEdit;
                return;
            }

            model.UnformattedHeader = newText;
            model.Header = newText;
            RaiseEvent(new PropertyNodeEventArgs(PropertiesTree.NodeNameChangedEvent, model.NodeData, model.HeaderCellId));
        }
    }
}

namespace GuiElements
{
    using GuiElements.DocumentTree.PropertiesTree;
    using GuiElements.DocumentTree.PropertiesTree.Cells;

    /// <summary>
    /// Designation cell of a node (DataContext: PropCellDesignationModel): edits the designation
    /// text in place and commits a changed text to the host.
    /// </summary>
    public class DesignationCell : EditableTextCell
    {
        private PropCellDesignationModel Model
        {
            get { return DataContext as PropCellDesignationModel; }
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.Property == DataContextProperty && !IsEditMode)
                Text = Model?.DesignationText;
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);

            PropCellDesignationModel model = Model;
            IsReadOnly = model == null || !model.IsEnabled || model.IsReadOnlyTreeNode;
            if (!IsReadOnly && !IsEditMode)
            {
                IsEditMode = true;
                _textBeforeEdit = model.DesignationText;
            }
        }

        public override void CommitEdit()
        {
            if (!IsEditMode)
                return;

            IsEditMode = false;
            PropCellDesignationModel model = Model;
            if (model == null || string.Equals(Text, _textBeforeEdit, System.StringComparison.CurrentCulture))
                return;

            model.DesignationText = Text;
            RaiseEvent(new PropertyNodeEventArgs(PropertiesTree.EditCommittedEvent, model.NodeModel.NodeData, model.CellId));
        }
    }
}
