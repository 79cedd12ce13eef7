/*
 * A combo box for choosing a component group and renaming it in place, driven by the
 * ComponentGroupsModel in its DataContext. When the model's IsEditable turns true, it remembers
 * the selected group and focuses the text box. When IsEditable turns false, it restores that group
 * as the selection. An edit is committed on Return, on losing keyboard focus or on opening the
 * drop-down: Text is written into the group's Header and GrpHeaderChanged is raised. Escape
 * reverts the text instead. Selection changes raise GrpSelectionChanged when the model allows
 * events.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System;
using GuiElements.ComponentGroupsPanel.Model;
using GuiElements.UIControls;
using GuiElements.ApplicationModels;

namespace GuiElements.ComponentGroupsPanel
{
    internal class GroupsComboBoxControl : ComboBoxControl
    {
        /// <summary>
        /// The group being renamed, captured when editing starts. Null means no edit is in
        /// progress, and commits then do nothing.
        /// </summary>
        private ComponentGroupModel _editGroup;
        private ComponentGroupsModel _model;

        public void ScrollToHome()
        {
            var textBox = TextBoxElement();
            if (textBox != null)
            {
                textBox.Focus();
                textBox.CaretIndex = 0;
            }
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == DataContextProperty)
            {
                // The handler moves from the old model to the new one, so a replaced DataContext
                // stops sending its changes to this control.
                if (_model != null)
                {
                    _model.PropertyChanged -= Model_PropertyChanged;
                }
                _model = DataContext as ComponentGroupsModel;
                if (_model != null)
                {
                    _model.PropertyChanged += Model_PropertyChanged;
                }
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (!IsReadOnly)
            {
                if (e.Key == Key.Escape)
                {
                    ScrollToHome();
                    // Deferred at Input priority so the text reset and the switch to read-only run
                    // after the current key handling. The text reverts to the stored header, or to
                    // null when no group is being edited.
                    Dispatcher.BeginInvoke(DispatcherPriority.Input, 
                        new Action(() =>
                        {
                            Text = _editGroup?.Header;
                            IsReadOnly = true;
                        }));
                    e.Handled = true;
                }
                else if (e.Key == Key.Return)
                {
                    ScrollToHome();
                    NotifyGroupHeaderChanged();
                }
            }
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (_model != null && _model.IsEnableEvent())
            {
                // When nothing is selected, the payload carries UInt32.MaxValue instead of a group
                // id.
                RaiseEvent(new ComponentGroupsEventArgs(ComponentGroupsControl.GrpSelectionChangedEvent, 
                    _model.SelectedItem != null ? _model.SelectedItem.Id : UInt32.MaxValue)
                );
            }
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            if (!this.IsKeyboardFocusWithin && TextBoxElement() != null)
            {
                // A commit is skipped while the text box's context menu is open, because focus
                // moving to that menu does not end the edit.
                if (TextBoxElement().ContextMenu == null || !TextBoxElement().ContextMenu.IsOpen)
                {
                    TextBoxElement().ScrollToHome();
                    NotifyGroupHeaderChanged();
                }
            }
        }

        protected override void OnDropDownOpened(EventArgs e)
        {
            // Commits any pending edit before the list opens, so the items already show the new
            // header.
            NotifyGroupHeaderChanged();
            base.OnDropDownOpened(e);
        }

        private void NotifyGroupHeaderChanged(bool update = true)
        {
            // Runs only during an edit. Whether or not the text changed, it ends by making the box
            // read-only again.
            if (!IsReadOnly && _editGroup != null)
            {
                if (_editGroup.Header != Text)
                {
                    var groupId = _editGroup.Id;
                    // Writes the new header into the model item with the edited id and makes that
                    // group current. The update flag is true at every call here, so Items also
                    // raises a collection change.
                    _model.Items.FirstOrDefault(n => n.Id == groupId).Header = Text;
                    _model.SetCurrentGroup(groupId);

                    if (update)
                    {
                        _model.Items.NotifyCollectionChanged();
                    }

                    if (_model != null && _model.IsEnableEvent())
                    {
                        RaiseEvent(new ComponentGroupsEventArgs(ComponentGroupsControl.GrpHeaderChangedEvent,
                            groupId));
                    }
                }

                IsReadOnly = true;
            }
        }

        private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (String.CompareOrdinal(e.PropertyName, "IsEditable") == 0)
            {
                if ((DataContext as ComponentGroupsModel).IsEditable)
                {
                    _editGroup = _model.SelectedItem;
                    Keyboard.Focus(TextBoxElement());
                }
                else
                {
                    SelectedItem = _editGroup;
                    _editGroup = null;
                }
            }
        }
    }
}
