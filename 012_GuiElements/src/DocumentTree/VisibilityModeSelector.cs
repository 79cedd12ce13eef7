/*
 * A tree-row toggle button that shows and changes an item's visibility mode, backed by a
 * ModeSelectorModel taken from its DataContext. A click either opens an embedded popup of states,
 * when the model's StatesMenu is non-empty and its popup menu is enabled, or cycles the model's
 * enum value directly. Picking a popup entry arrives as a routed command-executed event; the
 * control copies that command's WParam into SelectedValue, which forwards it to the model's
 * EnumValue. After each change, a bubbling VisibilityChanged event carries the nearest enclosing
 * tree item's data. Mouse-down flags work with the popup so that the press which closes it does
 * not reopen it.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.Common.Types;
using GuiElements.ToolBarTray.Model;
using GuiElements.UIControls;
using GuiElements.Commands;
using GuiElements.Utils;
using GuiUtils;

namespace GuiElements.DocumentTree
{
    public class ModeSelectorModel : ToolBarSplitCommandModel
    {
        public ModeSelectorModel()
            : base()
        { }
        /// <summary>
        /// Reads the active item's command WParam, or 0 when there is no active item; setting
        /// records a new latest command built from the value and then raises change notification.
        /// </summary>
        public uint EnumValue
        {
            get
            {
                if (ActiveItem == null) return 0;
                return ActiveItem.Command.WParam;
            }
            set
            {
                SetLatestCommand(new WpfCommandParams(value));
                NotifyPropertyChanged("EnumValue");
            }
        }
        public String ParentHint { get; set; }
        virtual internal bool RotateEnumValue()
        {
            return true;
        }
        internal void RemoveItems()
        {
            _items.Clear();
        }
    }

    internal partial class VisibilityModeSelector : ToolButton
    {
        /// <summary>
        /// Bubbles, so handlers on ancestor tree elements receive it, with TreeEventArgs
        /// identifying the affected item.
        /// </summary>
        public static readonly RoutedEvent VisibilityChangedEvent =
            EventManager.RegisterRoutedEvent("VisibilityChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(VisibilityModeSelector));

        public static readonly DependencyProperty SelectedValueProperty =
            DependencyProperty.Register("SelectedValue", typeof(UInt32), typeof(VisibilityModeSelector), new UIPropertyMetadata((UInt32)0));
        protected ModeSelectorModel model;
        protected PopupEmbedded popup;
        private Border _border;
        private TextBlock _icon;
        private RoutedEventHandler _commandExecuted;
        /// <summary>
        /// _popupGranted is set by a mouse-down and consumed by OpenPopup; _popupBanned marks a
        /// press on this button while the popup is open, so that press grants nothing.
        /// </summary>
        private bool _popupBanned = false;
        private bool _popupGranted = false;

        public VisibilityModeSelector()
        {
            InitializeComponent();
            // Kept in a field so the same delegate can be removed and re-added to the popup
            // without stacking duplicate handlers.
            _commandExecuted = new RoutedEventHandler(CommandExecuted);

            Loaded += VisibilityModeSelector_Loaded;
            Unloaded += VisibilityModeSelector_Unloaded;

            // DataContext may not be set yet here; OnPropertyChanged refreshes model whenever
            // DataContext changes.
            model = DataContext as ModeSelectorModel;
        }
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _border = GetTemplateChild("PART_Border") as Border;
            _icon = GetTemplateChild("PART_Glyph") as TextBlock;
            popup = GetTemplateChild("PART_Popup") as PopupEmbedded;

            // A popup that already has a placement callback has been wired, so reapplying the
            // template does not wire it twice.
            if (popup.CustomPopupPlacementCallback == null)
            {
                popup.CustomPopupPlacementCallback = new CustomPopupPlacementCallback(DeterminePopupLocation);
                popup.RemoveHandler(Property.CommandExecutedEvent, _commandExecuted);
                popup.AddHandler(Property.CommandExecutedEvent, _commandExecuted);
            }
        }
        public event RoutedEventHandler VisibilityChanged
        {
            add { AddHandler(VisibilityChangedEvent, value); }
            remove { RemoveHandler(VisibilityChangedEvent, value); }
        }
        public UInt32 SelectedValue
        {
            get { return Convert.ToUInt32(GetValue(SelectedValueProperty)); }
            set { SetValue(SelectedValueProperty, value); }
        }
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == DataContextProperty)
            {
                model = DataContext as ModeSelectorModel;
            }
            else if (e.Property == SelectedValueProperty)
            {
                // Every SelectedValue change, including ones from bindings, is pushed into the
                // model.
                model.EnumValue = SelectedValue;
            }
        }
        /// <summary>
        /// Intentionally does nothing with the given size.
        /// </summary>
        protected override void OnMeasureOverride(Size sz)
        {
            return;
        }
        protected void OpenPopup()
        {
            // Opens only with a grant from the preceding mouse-down, and consumes it, so one press
            // opens the popup at most once. The wheel and preview handlers live only while the
            // popup is open.
            if (_popupGranted && popup.IsOpen == false)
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
            // Sequence when the popup is open and the button is pressed: Popup_PreviewMouseDown
            // sets the ban, this clears it without granting, and OnClick then closes the popup
            // instead of reopening it.
            if (_popupBanned)
            {
                _popupBanned = false;
            }
            else
            {
                _popupGranted = true;
            }
        }
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // All keys are marked handled.
            e.Handled = true;
        }
        protected override void OnClick()
        {
            base.OnClick();
            if (popup.IsOpen)
            {
                ClosePopup();
            }
            else
            {
                OnShortClick();
            }
        }
        private void OnShortClick()
        {
            if (Model().StatesMenu.Count > 0 && Model().IsPopupMenuEnabled)
            {
                OpenPopup();
            }
            else
            {
                // Steps to the next value while it is a defined VisibilityModeEnum member below
                // DEPENDS_ON_OLD; otherwise wraps to VISIBLE. The increment reads EnumValue and
                // writes back value + 1 through the setter.
                if (Enum.IsDefined(typeof(VisibilityModeEnum), model.EnumValue + 1) && model.EnumValue + 1 < (uint)VisibilityModeEnum.DEPENDS_ON_OLD)
                {
                    model.EnumValue++;
                }
                else
                {
                    model.EnumValue = (uint)VisibilityModeEnum.VISIBLE;
                }
                // Raised on both the step and the wrap.
                NotifyValueChanged();
            }
        }
        private void CommandExecuted(object sender, RoutedEventArgs e)
        {
            // Handled so the command event stops here once the popup has closed.
            e.Handled = true;
            ClosePopup();
            FrameworkElement elem = e.OriginalSource as FrameworkElement;
            if (elem != null)
            {
                IStateAware stateware = elem.DataContext as IStateAware;
                if (stateware != null)
                {
                    // Assigning only on change avoids a redundant model update; the event is still
                    // raised so listeners see the selection.
                    if (SelectedValue != stateware.Command.WParam)
                    {
                        SelectedValue = stateware.Command.WParam;
                    }
                    NotifyValueChanged();
                }
            }
        }
        protected virtual void NotifyValueChanged()
        {
            // Prefers an enclosing RegularTreeItem, falls back to a LayersTreeItem, and skips
            // containers whose DataContext is disconnected; with neither, no event is raised.
            RegularTreeItem childitem = VisualTreeHelper.GetParent<RegularTreeItem>(this);
            if (childitem != null && childitem.DataContext != BindingOperations.DisconnectedSource)
            {
                RaiseEvent(new TreeEventArgs(VisibilityChangedEvent, (BaseTreeItem)childitem.DataContext));
            }
            else
            {
                LayersTreeItem layerItem = VisualTreeHelper.GetParent<LayersTreeItem>(this);
                if (layerItem != null && layerItem.DataContext != BindingOperations.DisconnectedSource)
                {
                    RaiseEvent(new TreeEventArgs(VisibilityChangedEvent, (BaseTreeItem)layerItem.DataContext));
                }
            }
        }
        /// <summary>
        /// Null when the model is not a VisibilityModeModel.
        /// </summary>
        private VisibilityModeModel Model()
        {
            return this.model as VisibilityModeModel;
        }
        void VisibilityModeSelector_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.popup != null)
            {
                // Re-attaches after Unloaded removed it, for example when the row is recycled and
                // loaded again.
                this.popup.RemoveHandler(Property.CommandExecutedEvent, _commandExecuted);
                this.popup.AddHandler(Property.CommandExecutedEvent, _commandExecuted);
            }
        }
        void VisibilityModeSelector_Unloaded(object sender, RoutedEventArgs e)
        {
            if (this.popup != null)
            {
                this.popup.PreviewMouseDown -= new MouseButtonEventHandler(Popup_PreviewMouseDown);
                this.popup.MouseWheel -= new MouseWheelEventHandler(Popup_MouseWheel);
                if (_commandExecuted != null)
                {
                    this.popup.RemoveHandler(Property.CommandExecutedEvent, _commandExecuted);
                }
            }
        }
        /// <summary>
        /// Offers two placements, both 1 px left: below the button (y = target height), or above it
        /// overlapping by 5 px (y = 5 - popup height). With target 20 and popup 100, that is y = 20
        /// or y = -95; WPF tries them in order.
        /// </summary>
        CustomPopupPlacement[] DeterminePopupLocation(Size popupSize, Size targetSize, Point offset)
        {
            Double ooff = -1.0;
            Double toff = targetSize.Height;
            Double roff = 5.0 - popupSize.Height;
            return new CustomPopupPlacement[] {
                    new CustomPopupPlacement(new Point(ooff, toff), PopupPrimaryAxis.Vertical),
                    new CustomPopupPlacement(new Point(ooff, roff), PopupPrimaryAxis.Vertical)
                 };
        }
        private void ClosePopup()
        {
            // Fresh delegates still remove the originals, since delegates compare by target and
            // method.
            popup.PreviewMouseDown -= new MouseButtonEventHandler(Popup_PreviewMouseDown);
            popup.MouseWheel -= new MouseWheelEventHandler(Popup_MouseWheel);
            popup.IsOpen = false;
        }
        private void Popup_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only presses landing on this button set the ban; clicks elsewhere leave OnMouseDown
            // free to grant.
            if (this.IsMouseOverThis())
            {
                // to avoid opening the popup again by OnMouseDown
                _popupBanned = true;
            }
        }
        private void Popup_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Stops wheel events in the open popup from bubbling further.
            e.Handled = true;
        }

        public override String GetHint()
        {
            // Reads DataContext afresh rather than the field; with ParentHint "Layer" this gives
            // "Layer - " followed by the base hint.
            ModeSelectorModel model = DataContext as ModeSelectorModel;
            if (model != null)
            {
                return model.ParentHint + " - " + base.GetHint();
            }
            return base.GetHint();
        }
    }
}
