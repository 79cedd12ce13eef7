/*
 * Implements a tree-row button that shows and changes an edit mode value, either by stepping it in
 * place or by choosing from a popup menu. SelectedValue is the public face, and each change to it
 * is copied into the ModeSelectorModel taken from DataContext. A click or a popup command that
 * changes the mode ends with an EditModeChanged routed event carrying the enclosing tree item's
 * data. Opening the popup is gated by two flags: one is set on mouse down and the other is read
 * there, so a press that lands on the button while the popup is open closes the popup without
 * reopening it. Popup handlers are attached on template apply and Loaded and detached on Unloaded
 * and on close.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.Common.Types;
using GuiElements.UIControls;
using GuiElements.Utils;
using GuiUtils;

namespace GuiElements.DocumentTree
{
    internal partial class EditModeSelector
    {
        /// <summary>
        /// Bubbling routed event raised by NotifyValueChanged; handlers receive TreeEventArgs
        /// naming the tree item whose mode changed.
        /// </summary>
        public static readonly RoutedEvent EditModeChangedEvent;
        /// <summary>
        /// uint dependency property defaulting to 0; OnPropertyChanged copies each change into
        /// model.EnumValue.
        /// </summary>
        public static readonly DependencyProperty SelectedValueProperty;
        /// <summary>
        /// Refreshed whenever DataContext changes; it becomes null if the new context is not a
        /// ModeSelectorModel.
        /// </summary>
        protected ModeSelectorModel model;
        protected PopupEmbedded popup;
        /// <summary>
        /// Created once in the constructor so that RemoveHandler matches the same delegate instance
        /// that AddHandler registered.
        /// </summary>
        private RoutedEventHandler _commandExecuted;

        /// <summary>
        /// Set when the popup sees a press over this control; the next OnMouseDown consumes it
        /// instead of granting a popup.
        /// </summary>
        private bool _popupBanned;
        /// <summary>
        /// Set by OnMouseDown and consumed by OpenPopup, so the popup opens only on a click that
        /// began with a press on this control.
        /// </summary>
        private bool _popupGranted;

        static EditModeSelector()
        {
            EditModeChangedEvent = EventManager.RegisterRoutedEvent("EditModeChanged", RoutingStrategy.Bubble,
                        typeof(RoutedEventHandler), typeof(EditModeSelector));

            SelectedValueProperty = DependencyProperty.Register("SelectedValue", typeof(uint), typeof(EditModeSelector),
                    new UIPropertyMetadata(0u));
        }

        public EditModeSelector()
        {
            InitializeComponent();

            _commandExecuted = new RoutedEventHandler(CommandExecuted);
            Loaded += new RoutedEventHandler(EditModeSelector_Loaded);
            Unloaded += new RoutedEventHandler(EditModeSelector_Unloaded);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            popup = GetTemplateChild("PART_Popup") as PopupEmbedded;

            // A non-null callback means this popup was already wired, so applying the template
            // again does not register anything twice.
            if (popup.CustomPopupPlacementCallback == null)
            {
                // Регистрация обработчика логики определения положения всплывающего окна
                popup.CustomPopupPlacementCallback = new CustomPopupPlacementCallback(DeterminePopupLocation);

                // Removing before adding keeps exactly one subscription even if Loaded already
                // attached the handler.
                popup.RemoveHandler(Property.CommandExecutedEvent, _commandExecuted);
                popup.AddHandler(Property.CommandExecutedEvent, _commandExecuted);
            }
        }

        public event RoutedEventHandler EditModeChanged
        {
            add
            {
                AddHandler(EditModeChangedEvent, value);
            }

            remove
            {
                RemoveHandler(EditModeChangedEvent, value);
            }
        }

        public uint SelectedValue
        {
            get
            {
                return Convert.ToUInt32(GetValue(SelectedValueProperty));
            }

            set
            {
                SetValue(SelectedValueProperty, value);
            }
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.Property == FrameworkElement.DataContextProperty)
                model = DataContext as ModeSelectorModel;

            // Pushes the new value into the model; this also runs when CommandExecuted assigns
            // SelectedValue.
            if (e.Property == SelectedValueProperty)
                model.EnumValue = SelectedValue;
        }

        protected override void OnMeasureOverride(Size sz)
        { }

        protected void OpenPopup()
        {
            // Opens only if the last mouse down granted it and the popup is closed; the grant is
            // used up at once, and the mouse handlers stay attached only while it is open so
            // ClosePopup can detach them.
            if (_popupGranted && !(popup).IsOpen)
            {
                _popupGranted = false;
                popup.IsOpen = true;
                popup.PreviewMouseDown += new MouseButtonEventHandler(Popup_PreviewMouseDown);
                popup.MouseWheel += new MouseWheelEventHandler(Popup_MouseWheel);
            }
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);

            // A press that the popup already reported as over this button is swallowed here, so
            // the click that follows closes the open popup and does not reopen it.
            if (_popupBanned)
            {
                _popupBanned = false;
                return;
            }
            _popupGranted = true;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // Marks every key event handled, so no keyboard input routes further from this
            // control.
            e.Handled = true;
        }

        protected override void OnClick()
        {
            base.OnClick();

            // A click while the popup is open only closes it.
            if (popup.IsOpen)
            {
                ClosePopup();
                return;
            }

            OnShortClick();
        }

        private void OnShortClick()
        {
            // Inside a layers tree row whose model allows rotation, a click steps the value
            // instead of opening a menu.
            if (VisualTreeHelper.GetParent<LayersTreeItem>(this) != null && model.RotateEnumValue())
            {
                // Steps to the next value while it is defined in EditModeEnum and below 4,
                // otherwise wraps to 2: 2 becomes 3 if 3 is defined, and 3 becomes 2 because 4 is
                // not below 4.
                if (Enum.IsDefined(typeof(EditModeEnum), model.EnumValue + 1) && model.EnumValue + 1 < 4)
                    model.EnumValue += 1;
                else
                    model.EnumValue = 2; //delete FragmentLayer
                NotifyValueChanged();
            }
            else if (Model().IsPopupMenuEnabled)
            {
                // Reached when the EditModeModel allows a menu; OpenPopup still requires a granted
                // mouse down.
                OpenPopup();
            }
        }

        private void CommandExecuted(object sender, RoutedEventArgs e)
        {
            // Stops the command from bubbling past this control, then closes the popup before
            // reading the chosen item.
            e.Handled = true;

            ClosePopup();
            FrameworkElement fe = e.OriginalSource as FrameworkElement;

            if (fe == null)
                return;

            IStateAware ctx = fe.DataContext as IStateAware;

            if (ctx == null)
                return;

            // The command's WParam becomes the new mode; assigning it also updates the model
            // through OnPropertyChanged.
            if (SelectedValue != ctx.Command.WParam)
                SelectedValue = ctx.Command.WParam;

            // Raised even when the chosen value equals the current one.
            NotifyValueChanged();
        }

        protected virtual void NotifyValueChanged()
        {
            // A regular tree row ancestor wins; the layers row is tried only when none is found or
            // its context is disconnected.
            RegularTreeItem pair = VisualTreeHelper.GetParent<RegularTreeItem>(this);

            // DisconnectedSource marks a container that no longer stands for a data item, so no
            // event is raised for it.
            if (pair != null && pair.DataContext != BindingOperations.DisconnectedSource)
            {
                RaiseEvent(new TreeEventArgs(EditModeChangedEvent, (BaseTreeItem)pair.DataContext));
                return;
            }

            LayersTreeItem layerPair = VisualTreeHelper.GetParent<LayersTreeItem>(this);

            if (layerPair != null && layerPair.DataContext != BindingOperations.DisconnectedSource)
                RaiseEvent(new TreeEventArgs(EditModeChangedEvent, (BaseTreeItem)layerPair.DataContext));
        }

        private EditModeModel Model()
        {
            // Null when the model is absent or is another kind of ModeSelectorModel.
            return model as EditModeModel;
        }

        private void EditModeSelector_Loaded(object sender, RoutedEventArgs e)
        {
            if (popup != null)
            {
                // Reattaches the command handler that Unloaded removed when the control returns to
                // the visual tree.
                popup.RemoveHandler(Property.CommandExecutedEvent, _commandExecuted);
                popup.AddHandler(Property.CommandExecutedEvent, _commandExecuted);
            }
        }

        private void EditModeSelector_Unloaded(object sender, RoutedEventArgs e)
        {
            if (popup != null)
            {
                // Detaches the mouse handlers in case the control unloads while the popup is open.
                popup.PreviewMouseDown -= new MouseButtonEventHandler(Popup_PreviewMouseDown);
                popup.MouseWheel -= new MouseWheelEventHandler(Popup_MouseWheel);
                if (_commandExecuted != null)
                {
                    popup.RemoveHandler(Property.CommandExecutedEvent, _commandExecuted);
                }
            }
        }

        private CustomPopupPlacement[] DeterminePopupLocation(Size popupSize, Size targetSize, Point offset)
        {
            // WPF tries these in order: first below the button, one pixel to the left; if that
            // does not fit on screen, above it with a 5-pixel overlap, e.g. (-1, -95) for a popup
            // 100 high.
            return new[] {
				       new CustomPopupPlacement(new Point(-1, targetSize.Height), PopupPrimaryAxis.Vertical),
				       new CustomPopupPlacement(new Point(-1, -popupSize.Height + 5), PopupPrimaryAxis.Vertical)
				    };
        }

        private void ClosePopup()
        {
            // Unsubscribing is a no-op for handlers that are not attached.
            popup.PreviewMouseDown -= new MouseButtonEventHandler(Popup_PreviewMouseDown);
            popup.MouseWheel -= new MouseWheelEventHandler(Popup_MouseWheel);

            popup.IsOpen = false;
        }

        private void Popup_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Flags a press that hits this button while the popup is open, so OnMouseDown will not
            // grant a reopen.
            if (this.IsMouseOverThis())
                _popupBanned = true;
        }

        /// <summary>
        /// Marks wheel events handled while the popup is open so they do not bubble further.
        /// </summary>
        private void Popup_MouseWheel(object sender, MouseWheelEventArgs e) { e.Handled = true; }

        public override string GetHint()
        {
            var localmodel = DataContext as ModeSelectorModel;
            if (localmodel != null)
            {
                // The separator is always added: ParentHint "Mode" with base hint "Edit" gives
                // "Mode - Edit".
                return localmodel.ParentHint + " - " + base.GetHint();
            }
            return base.GetHint();
        }
    }
}
