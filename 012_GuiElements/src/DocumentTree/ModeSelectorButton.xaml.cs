/*
 * Provides the shared behaviour of mode buttons: a uint SelectedValue copied into a
 * ModeSelectorModel, a drop-down popup of commands, and click handling that either closes the open
 * popup or hands off to OnShortClick. Derived classes supply OnShortClick and AssignToolTip. A
 * popup command writes its WParam into SelectedValue, which updates the model and the tooltip
 * through OnPropertyChanged. Popup opening uses a grant flag set on mouse down and a ban flag set
 * by presses over the button while the popup is open. Handlers are attached on template apply and
 * Loaded and detached on Unloaded.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using GuiElements.Common;
using GuiElements.UIControls;
using GuiElements.Utils;

namespace GuiElements.DocumentTree
{
    internal abstract partial class ModeSelectorButton
    {
        /// <summary>
        /// uint dependency property defaulting to 0; each change is copied into model.EnumValue and
        /// refreshes the tooltip.
        /// </summary>
        public static readonly DependencyProperty SelectedValueProperty;
        protected ModeSelectorModel model;
        protected PopupEmbedded popup;
        /// <summary>
        /// Template parts captured in OnApplyTemplate; null if the template lacks them or they are
        /// of another type.
        /// </summary>
        private Border _border;
        private TextBlock _icon;
        /// <summary>
        /// Created once so that RemoveHandler matches the instance that AddHandler registered.
        /// </summary>
        private RoutedEventHandler _commandExecuted;
        /// <summary>
        /// The ban is set by a press over this button while the popup is open and is consumed by
        /// the next OnMouseDown; the grant is set by OnMouseDown and consumed by OpenPopup.
        /// </summary>
        private bool _popupBanned;
        private bool _popupGranted;

        static ModeSelectorButton()
        {
            SelectedValueProperty = DependencyProperty.Register("SelectedValue", typeof(uint), typeof(ModeSelectorButton),
                                   new UIPropertyMetadata(0u));
        }

        protected ModeSelectorButton()
        {
            InitializeComponent();

            _commandExecuted = new RoutedEventHandler(CommandExecuted);
            Loaded += new RoutedEventHandler(ModeSelectorButton_Loaded);
            Unloaded += new RoutedEventHandler(ModeSelectorButton_Unloaded);
        }

        public uint SelectedValue
        {
            get
            {
                return System.Convert.ToUInt32(GetValue(SelectedValueProperty));
            }

            set
            {
                SetValue(SelectedValueProperty, value);
            }
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.Property == SelectedValueProperty)
            {
                model.EnumValue = SelectedValue;
                // Runs after the model update so the tooltip reflects the new value.
                AssignToolTip();
            }
        }

        protected override void OnMeasureOverride(Size sz)
        { }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _border = GetTemplateChild("PART_Border") as Border;
            _icon = GetTemplateChild("PART_Glyph") as TextBlock;
            popup = GetTemplateChild("PART_Popup") as PopupEmbedded;

            // A non-null callback means the popup is already wired, so applying the template again
            // does not register anything twice.
            if (popup.CustomPopupPlacementCallback == null)
            {
                // Регистрация обработчика логики определения положения всплывающего окна
                popup.CustomPopupPlacementCallback = new CustomPopupPlacementCallback(DeterminePopupLocation);

                popup.RemoveHandler(Property.CommandExecutedEvent, _commandExecuted);
                popup.AddHandler(Property.CommandExecutedEvent, _commandExecuted);
            }
        }

        /// <summary>
        /// Hook for a click while the popup is closed; the base does nothing, so derived classes
        /// decide whether to call OpenPopup.
        /// </summary>
        protected virtual void OnShortClick() { }
        /// <summary>
        /// Hook called on each SelectedValue change; empty by default.
        /// </summary>
        protected virtual void AssignToolTip() { }

        private CustomPopupPlacement[] DeterminePopupLocation(Size popupSize, Size targetSize, Point offset)
        {
            // First choice is below the button, one pixel to the left; if that does not fit on
            // screen, WPF uses the placement above it, overlapping it by 5 pixels.
            return new[] {
				       new CustomPopupPlacement(new Point(-1, targetSize.Height), PopupPrimaryAxis.Vertical),
				       new CustomPopupPlacement(new Point(-1, -popupSize.Height + 5), PopupPrimaryAxis.Vertical)
				    };
        }

        protected void OpenPopup()
        {
            // Opens only if a mouse down granted it and the popup is closed; the grant is used up
            // immediately.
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

            // A press the popup flagged as over this button is swallowed, so the following click
            // closes the popup without reopening it.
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
            // Every key event is marked handled here.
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

        private void ClosePopup()
        {
            popup.PreviewMouseDown -= new MouseButtonEventHandler(Popup_PreviewMouseDown);
            popup.MouseWheel -= new MouseWheelEventHandler(Popup_MouseWheel);

            popup.IsOpen = false;
        }

        private void ModeSelectorButton_Unloaded(object sender, RoutedEventArgs e)
        {
            if (popup != null)
            {
                // Detaches the mouse handlers in case the control unloads with the popup open.
                popup.PreviewMouseDown -= new MouseButtonEventHandler(Popup_PreviewMouseDown);
                popup.MouseWheel -= new MouseWheelEventHandler(Popup_MouseWheel);
                if (_commandExecuted != null)
                {
                    popup.RemoveHandler(Property.CommandExecutedEvent, _commandExecuted);
                }
            }

            // Syncs SelectedValue from the model first; if they differ, this reruns
            // OnPropertyChanged and AssignToolTip. The binding is then removed, so later source
            // changes no longer reach this control.
            if (model != null)
                SelectedValue = model.EnumValue;

            BindingOperations.ClearBinding(this, SelectedValueProperty);
        }

        private void ModeSelectorButton_Loaded(object sender, RoutedEventArgs e)
        {
            if (popup != null)
            {
                // Reattaches the command handler that Unloaded removed when the control returns to
                // the tree.
                popup.RemoveHandler(Property.CommandExecutedEvent, _commandExecuted);
                popup.AddHandler(Property.CommandExecutedEvent, _commandExecuted);
            }
        }

        private void Popup_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Marks a press over this button so OnMouseDown will not grant a reopen.
            if (this.IsMouseOverThis())
                _popupBanned = true;
        }

        /// <summary>
        /// Marks wheel events handled while the popup is open so they stop bubbling.
        /// </summary>
        private void Popup_MouseWheel(object sender, MouseWheelEventArgs e) { e.Handled = true; }

        /// <summary>
        /// Virtual so derived buttons can add work; this version only closes the popup and copies
        /// the chosen command's WParam into SelectedValue, raising no event.
        /// </summary>
        protected virtual void CommandExecuted(object sender, RoutedEventArgs e)
        {
            e.Handled = true;

            ClosePopup();
            FrameworkElement fe = e.OriginalSource as FrameworkElement;

            if (fe == null)
                return;

            IStateAware ctx = fe.DataContext as IStateAware;

            if (ctx != null && (SelectedValue != ctx.Command.WParam))
                SelectedValue = ctx.Command.WParam;
        }
        public override string GetHint()
        {
            var localmodel = DataContext as ModeSelectorModel;
            if (localmodel != null)
            {
                string bothint = base.GetHint();
                // Drops the separator when the base hint is empty: ParentHint "Mode" gives "Mode"
                // with an empty base hint and "Mode - Edit" with "Edit".
                var endhint = string.IsNullOrEmpty(bothint) ? string.Empty : " - " + bothint;
                return localmodel.ParentHint + endhint;
            }
            return base.GetHint();
        }
    }
}
