/*
 * Button control for a tree row that shows and changes a calculation state held as a uint.
 * SelectedValue is pushed into the ModeSelectorModel taken from the DataContext. A click either
 * cycles the value and reports it through NotifyValueChanged, which raises the bubbling
 * CalcChanged event with TreeStateEventArgs for the row's item, or opens an extended menu in a
 * second popup built in code. The template popup's command handler sets SelectedValue from the
 * chosen entry. Handlers are wired in the constructor and OnApplyTemplate, re-added on Loaded and
 * detached on Unloaded, and two flags keep a press on the open popup over this button from
 * reopening it.
 */
using System.Windows;
using System.Windows.Input;
using GuiElements.Utils;
using System.Windows.Controls;
using System.Windows.Data;
using GuiElements.Localization.Provider;
using GuiElements.Common;
using GuiElements.ApplicationCommands;
using GuiElements.Commands;
using System.Windows.Controls.Primitives;
using GuiElements.UIControls;
using dui = GuiElements.Common.Models;

namespace GuiElements.DocumentTree
{
    internal partial class Subject2CalculationsSelector : ToolButton
    {
        #region constructors
        /// <summary>
        /// Registration runs once per type. The uint cast on the default 0 is needed because a
        /// dependency property rejects a default whose type differs from the property type.
        /// </summary>
        static Subject2CalculationsSelector()
        {
            CalcChangedEvent = EventManager.RegisterRoutedEvent(
                "CalcChanged",
                RoutingStrategy.Bubble,
                typeof(RoutedEventHandler),
                typeof(Subject2CalculationsSelector));
            SelectedValueProperty = DependencyProperty.Register("SelectedValue",
                                                                typeof(uint),
                                                                typeof(Subject2CalculationsSelector),
                                                                new UIPropertyMetadata((uint)0));
        }

        public Subject2CalculationsSelector()
        {
            InitializeComponent();

            // Cached so Loaded, Unloaded and OnApplyTemplate add and remove one and the same
            // delegate.
            _commandExecuted = CommandExecuted;

            Loaded += Subject2CalculationsSelector_Loaded;
            Unloaded += Subject2CalculationsSelector_Unloaded;

            // Picks up a model already present in the inherited DataContext; later DataContext
            // changes arrive through OnPropertyChanged.
            model = DataContext as ModeSelectorModel;

            _extCommandExecuted = ExternalCommandExecuted;

            // The extended-menu list and its popup are created in code, not in the template;
            // OnApplyTemplate later adds the popup to PART_Grid.
            _extItems = new ListOfMenuItems();
            _extItems.Uid = "ExternCmdList|";
            _extItems.DataContext = null;

            _extPopup = new PopupEmbedded();
            _extPopup.PlacementTarget = this;
            _extPopup.Placement = PlacementMode.Bottom;
            // Entries chosen in the extended menu go to ExternalCommandExecuted, separate from the
            // template popup's CommandExecuted.
            _extPopup.AddHandler(Property.CommandExecutedEvent, _extCommandExecuted);
            _extPopup.Content = _extItems;
        }

        #endregion

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _border = GetTemplateChild("PART_Border") as Border;
            _icon = GetTemplateChild("PART_Glyph") as TextBlock;
            popup = GetTemplateChild("PART_Popup") as PopupEmbedded;

            // Wiring happens only for a popup that has no placement callback yet. Removing before
            // adding keeps a single CommandExecuted handler even if Loaded already attached one.
            if (popup.CustomPopupPlacementCallback == null)
            {
                popup.CustomPopupPlacementCallback = DeterminePopupLocation;

                popup.RemoveHandler(Property.CommandExecutedEvent, _commandExecuted);
                popup.AddHandler(Property.CommandExecutedEvent, _commandExecuted);
            }

            (GetTemplateChild("PART_Grid") as Grid).Children.Add(_extPopup);
        }

        #region events

        #region CalcChanged

        /// <summary>
        ///     Event for calc change
        /// </summary>
        public event RoutedEventHandler CalcChanged
        {
            add { AddHandler(CalcChangedEvent, value); }
            remove { RemoveHandler(CalcChangedEvent, value); }
        }

        /// <summary>
        ///     Event for calc change
        /// </summary>
        public static readonly RoutedEvent CalcChangedEvent;

        #endregion CalcChanged
        #endregion events

        #region dependency properties
        #region SelectedValue

        /// <summary>
        ///     Выбранное значение для данного контрола
        /// </summary>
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

        /// <summary>
        ///     Для SelectedValue
        /// </summary>
        public static readonly DependencyProperty SelectedValueProperty;

        #endregion SelectedValue
        #endregion dependency properties

        #region protected virtual properties
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // A new DataContext swaps the model field; the as-cast leaves it null if the context
            // is not a ModeSelectorModel.
            if (e.Property == DataContextProperty)
            {
                model = DataContext as ModeSelectorModel;
            }
            else if (e.Property == SelectedValueProperty)
            {
                // This is how a SelectedValue set by binding or by CommandExecuted reaches the
                // model's EnumValue.
                model.EnumValue = SelectedValue;
            }
        }

        protected virtual void NotifyValueChanged(uint value)
        {
            TreeViewItem node = GuiUtils.VisualTreeHelper.GetParent<TreeViewItem>(this);

            // Only a live row's item is reported; a container holding
            // BindingOperations.DisconnectedSource is skipped to avoid an invalid cast.
            if (node != null && BindingOperations.DisconnectedSource != node.DataContext)
            {
                // CalcChanged bubbles, so handlers on ancestors receive the row's item and the new
                // state.
                RaiseEvent(new TreeStateEventArgs(CalcChangedEvent, (dui.BaseTreeItem)node.DataContext, value));
            }
        }

        #endregion

        #region overriden protected methods

        protected override void OnMeasureOverride(Size sz)
        {
            //to avoid strange additional ToolButtons stretching in operation panel tool bar
        }

        protected void OpenPopup()
        {
            // _popupGranted is set by the preceding mouse down and consumed here, so each press
            // opens the popup at most once. The popup's mouse handlers are attached only while it
            // is open.
            if (_popupGranted && !popup.IsOpen)
            {
                _popupGranted = false;
                popup.IsOpen = true;

                popup.PreviewMouseDown += Popup_PreviewMouseDown;
                popup.MouseWheel += Popup_MouseWheel;
            }
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);

            // A mouse down flagged by the popup's PreviewMouseDown is swallowed once. The ban is
            // cleared and no grant is given, so that press cannot open the popup.
            if (_popupBanned)
            {
                _popupBanned = false;
                return;
            }
            else
            {
                _popupGranted = true;
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            // Every key press is marked handled after base processing, so keyboard events stop
            // here and do not bubble to the enclosing row or tree.
            e.Handled = true;
        }

        protected override void OnClick()
        {
            base.OnClick();

            // An open popup is closed instead of changing the value, so one click never does both.
            if (popup.IsOpen)
            {
                ClosePopup();
            }
            else
            {
                OnShortClick();
            }
        }

        #endregion overriden protected methods

        #region private methods

        private void OnShortClick()
        {
            uint frmVal = this.model.EnumValue;

            // Values 4 and 5, or a non-empty StatesMenu, send the click to the extended menu;
            // otherwise the click cycles the value directly.
            if (frmVal != 4u &&
                frmVal != 5u &&
                Model().StatesMenu.Count == 0)
            {  // If there is no extended menu - just switch between available values
                // Cycling stays below 4. For example, 2 goes to 3 if 3 is a defined
                // Subject2CalculationsEnum value, while 3 (successor 4 is not below 4), or any
                // value whose successor is undefined, restarts at 2.
                if (System.Enum.IsDefined(typeof(Subject2CalculationsEnum), frmVal + 1) &&
                    frmVal + 1 < 4u)
                {
                    frmVal = frmVal + 1;
                }
                else
                {
                    frmVal = 2u;
                }

                // The new value is only reported through NotifyValueChanged; SelectedValue is not
                // set here.
                NotifyValueChanged(frmVal);
            }
            else
            {
                if (Model().IsPopupMenuEnabled)
                {
                    // The menu list is rebuilt from the model on each click, and the extended
                    // popup toggles, so a second click closes it.
                    _extItems.ItemsSource = Model().GetExtendedMenu();
                    _extPopup.IsOpen = !_extPopup.IsOpen;
                }
            }
        }

        private void CommandExecuted(object sender, RoutedEventArgs e)
        {
            // Handled stops the command event from bubbling past this selector; the popup closes
            // before the value is read.
            e.Handled = true;
            ClosePopup();

            FrameworkElement originalSource = e.OriginalSource as FrameworkElement;
            if (originalSource != null)
            {
                IStateAware item = originalSource.DataContext as IStateAware;
                // Only an entry whose DataContext is IStateAware changes the value, and only when
                // its WParam differs, so picking the current entry again raises no property
                // change.
                if (item != null && this.SelectedValue != item.Command.WParam)
                {
                    this.SelectedValue = item.Command.WParam;
                }
            }
        }
        private void ExternalCommandExecuted(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            _extPopup.IsOpen = false;
            // The chosen entry's WParam is the new state; the cast chain expects the original
            // source to be a menu item whose DataContext is a dui.MenuItem.
            uint frmVal = ((e.OriginalSource as MenuItem).DataContext as dui.MenuItem).Command.WParam;

            // WParam 0 is not a state: it asks to navigate to the row's item through GoToVariable
            // instead.
            if (frmVal > 0)
            {
                NotifyValueChanged(frmVal);
            }
            else
            {
                TreeViewItem node = GuiUtils.VisualTreeHelper.GetParent<TreeViewItem>(this);

                if (node != null && BindingOperations.DisconnectedSource != node.DataContext)
                {
                    GuiCommands.GoToVariable.Execute((dui.BaseTreeItem)node.DataContext);
                }
            }
        }

        private Subject2CalculationsModel Model()
        {
            // OnShortClick calls members on this result directly, so this selector expects its
            // model to be a Subject2CalculationsModel; otherwise the as-cast gives null.
            return this.model as Subject2CalculationsModel;
        }

        #endregion

        #region private methods

        #region popup

        private void Subject2CalculationsSelector_Loaded(object sender, RoutedEventArgs e)
        {
            // The template may not be applied yet when Loaded first fires, hence the null check.
            // Remove-then-add avoids a second handler after an unload and reload.
            if (popup != null)
            {
                popup.RemoveHandler(Property.CommandExecutedEvent, _commandExecuted);
                popup.AddHandler(Property.CommandExecutedEvent, _commandExecuted);
            }
        }

        private void Subject2CalculationsSelector_Unloaded(object sender, RoutedEventArgs e)
        {
            if (popup != null)
            {
                // Detaching pairs with the attaches in OpenPopup and Loaded, so an unloaded
                // selector no longer reacts to its popup's events.
                popup.PreviewMouseDown -= Popup_PreviewMouseDown;
                popup.MouseWheel -= Popup_MouseWheel;

                if (_commandExecuted != null)
                {
                    popup.RemoveHandler(Property.CommandExecutedEvent, _commandExecuted);
                }
            }
        }

        private CustomPopupPlacement[] DeterminePopupLocation(Size popupSize, Size targetSize, Point offset)
        {
            // WPF tries the placements in order: first directly below the target, 1 px to the
            // left; otherwise above it, overlapping by 5 px. For example, a 20 px tall target and
            // a 100 px popup give offsets (-1, 20) and (-1, -95).
            return new CustomPopupPlacement[]
            {
                new CustomPopupPlacement(new Point(-1, targetSize.Height), PopupPrimaryAxis.Vertical),
                new CustomPopupPlacement(new Point(-1, -popupSize.Height + 5), PopupPrimaryAxis.Vertical)
            };
        }

        private void ClosePopup()
        {
            // Removes the handlers attached by OpenPopup before closing; removing a handler that
            // was never added does nothing.
            popup.PreviewMouseDown -= Popup_PreviewMouseDown;
            popup.MouseWheel -= Popup_MouseWheel;

            popup.IsOpen = false;
        }

        private void Popup_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // When IsMouseOverThis reports true, the press sets the ban that the next OnMouseDown
            // consumes.
            bool isFromSelector = this.IsMouseOverThis();

            if (isFromSelector)
            {
                _popupBanned = true;
            }
        }

        private void Popup_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Marking the wheel event handled keeps scrolling inside the popup from bubbling
            // further.
            e.Handled = true;
        }

        #endregion

        #endregion

        #region private data

        /// <summary>
        /// Protected so derived selectors can use it; null when DataContext is not a
        /// ModeSelectorModel.
        /// </summary>
        protected ModeSelectorModel model;
        protected PopupEmbedded popup;

        private Border _border = null;
        private TextBlock _icon = null;
        private RoutedEventHandler _commandExecuted = null;

        /// <summary>
        /// _popupBanned is set from the popup's PreviewMouseDown and cleared by the next
        /// OnMouseDown; _popupGranted is set by that mouse down and consumed by OpenPopup.
        /// </summary>
        private bool _popupBanned;
        private bool _popupGranted;

        PopupEmbedded _extPopup;
        ListOfMenuItems _extItems;
        private RoutedEventHandler _extCommandExecuted = null;
        #endregion

        public override string GetHint()
        {
            // Reads the DataContext, not the model field. For example, ParentHint Row and base
            // hint Calc give Row - Calc; without a ModeSelectorModel the base hint is returned
            // unchanged.
            ModeSelectorModel m = DataContext as ModeSelectorModel;
            if (m != null)
            {
                return m.ParentHint + " - " + base.GetHint();
            }
            else
            {
                return base.GetHint();
            }
        }
    }
}
