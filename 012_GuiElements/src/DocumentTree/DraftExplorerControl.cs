/*
 * Hosts a document-tree panel whose template supplies view and layer combos, a search locator and
 * a filter, and turns user actions on those parts into bubbling routed events carrying the model's
 * ID. OnApplyTemplate fetches the parts, and Loaded and Unloaded attach and detach their handlers;
 * SubscribeEvents detaches first, so running it from both places never doubles a handler. A
 * DataContext that is a DraftTreeModel is kept in _model, and its FilterExecuted and FocusSearch
 * changes drive the locator. For text-document and spec tree contexts the navigation controls and
 * filter are hidden and the combo handlers are not attached. In overlay mode, mouse enter and
 * leave animate the background colour using theme brushes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using GuiElements.ApplicationCommands;
using GuiElements.ApplicationModels;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.UIControls;
using GuiElements.UIControls.ComboBoxSearch;
using GuiElements.Properties;
using GuiElements.Utils.Events;
using GuiElements.Commands;
using GuiThemes;

namespace GuiElements.DocumentTree
{
    /// <summary>
    /// Besides Undock, its public surface is three dependency properties and six bubbling routed
    /// events that ancestors handle without needing a reference to this control.
    /// </summary>
    public class DraftExplorerControl : ContentControl, IUndockable
    {
        #region Dependency Properties 
        /// <summary>
        /// When true, mouse enter and leave animate the background, and the model's FilterExecuted
        /// and FocusSearch changes are ignored.
        /// </summary>
        public static readonly DependencyProperty IsOverlayProperty;
        public static readonly DependencyProperty IsToolBarEmptyProperty;
        /// <summary>
        /// Defaults to null; holds the StateAwareModel items whose buttons feed CommandExecuted.
        /// </summary>
        public static readonly DependencyProperty ToolBarItemsProperty;
        #endregion
        #region Routed Events
        public static readonly RoutedEvent ToolBarCommandEvent;
        public static readonly RoutedEvent ViewChangedEvent;
        public static readonly RoutedEvent LayerChangedEvent;
        public static readonly RoutedEvent ViewLinkClickedEvent;
        public static readonly RoutedEvent LayerLinkClickedEvent;
        public static readonly RoutedEvent FilterChangedEvent;
        #endregion 

        /// <summary>
        /// Created on Loaded only when IsOverlay is true; its key frames are rebuilt from theme
        /// resources whenever the theme changes.
        /// </summary>
        private ColorAnimationUsingKeyFrames _mouseEnterTreeAnimation;
        private ColorAnimation _mouseLeaveTreeAnimation;
        private DraftTreeModel _model;
        private Grid _navControls;
        private ComboWithLink _viewCombo;
        private ComboWithLink _layerCombo;
        private ComboBoxSearch _locator;
        private SearchFilter _filter;
        /// <summary>
        /// One delegate instance is kept so that RemoveHandler in UnsubscribeEvents matches the
        /// instance passed to AddHandler.
        /// </summary>
        private RoutedEventHandler _commandExecutedHandler;
        /// <summary>
        /// NaN means nothing is saved; otherwise it holds the popup MaxHeight from before
        /// Filter_Toggle shrank it, restored and reset to NaN when the popup closes.
        /// </summary>
        private double _popupBaseMaxHeight = double.NaN;

        static DraftExplorerControl()
        {
            // Points the control at its default theme style, which supplies the template whose
            // PART_ elements OnApplyTemplate looks up.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DraftExplorerControl), new FrameworkPropertyMetadata(typeof(DraftExplorerControl)));
            IsOverlayProperty =
             DependencyProperty.Register("IsOverlay",
                                                   typeof(bool),
                                                   typeof(DraftExplorerControl),
                                                   new FrameworkPropertyMetadata(false));
            IsToolBarEmptyProperty =
             DependencyProperty.Register("IsToolBarEmpty",
                                                   typeof(bool),
                                                   typeof(DraftExplorerControl),
                                                   new FrameworkPropertyMetadata(false));
            ToolBarItemsProperty =
             DependencyProperty.Register("ToolBarItems",
                                                   typeof(ObservableItemsCollection<StateAwareModel>),
                                                   typeof(DraftExplorerControl),
                                                   new FrameworkPropertyMetadata(null));

            // All six events bubble, and each handler below raises them only when the model
            // reports events as enabled.
            ToolBarCommandEvent =
                EventManager.RegisterRoutedEvent("ToolBarCommand",
                                          RoutingStrategy.Bubble,
                                          typeof(RoutedEventHandler),
                                          typeof(DraftExplorerControl));
            ViewChangedEvent =
                EventManager.RegisterRoutedEvent("ViewChanged",
                                          RoutingStrategy.Bubble,
                                          typeof(RoutedEventHandler),
                                          typeof(DraftExplorerControl));
            LayerChangedEvent =
                EventManager.RegisterRoutedEvent("LayerChanged",
                                          RoutingStrategy.Bubble,
                                          typeof(RoutedEventHandler),
                                          typeof(DraftExplorerControl));
            ViewLinkClickedEvent =
                EventManager.RegisterRoutedEvent("ViewLinkClicked",
                                          RoutingStrategy.Bubble,
                                          typeof(RoutedEventHandler),
                                          typeof(DraftExplorerControl));
            LayerLinkClickedEvent =
                EventManager.RegisterRoutedEvent("LayerLinkClicked",
                                          RoutingStrategy.Bubble,
                                          typeof(RoutedEventHandler),
                                          typeof(DraftExplorerControl));
            FilterChangedEvent =
                EventManager.RegisterRoutedEvent("FilterChanged",
                                          RoutingStrategy.Bubble,
                                          typeof(RoutedEventHandler),
                                          typeof(DraftExplorerControl));
        }

        public DraftExplorerControl()
        {
            _commandExecutedHandler = new RoutedEventHandler(CommandExecuted);
        }

#region Properties
        public bool IsOverlay
        {
            get { return (bool)GetValue(IsOverlayProperty); }
            set { SetValue(IsOverlayProperty, value); }
        }
        public bool IsToolBarEmpty
        {
            get { return (bool)GetValue(IsToolBarEmptyProperty); }
            set { SetValue(IsToolBarEmptyProperty, value); }
        }
        public ObservableItemsCollection<StateAwareModel> ToolBarItems
        {
            get { return GetValue(ToolBarItemsProperty) as ObservableItemsCollection<StateAwareModel>; }
            set { SetValue(ToolBarItemsProperty, value); }
        }
#endregion Properties

        #region Events
        public event RoutedEventHandler ToolBarCommand
        {
            add { AddHandler(ToolBarCommandEvent, value); }
            remove { RemoveHandler(ToolBarCommandEvent, value); }
        }
        public event RoutedEventHandler ViewChanged
        {
            add { AddHandler(ViewChangedEvent, value); }
            remove { RemoveHandler(ViewChangedEvent, value); }
        }
        public event RoutedEventHandler LayerChanged
        {
            add { AddHandler(LayerChangedEvent, value); }
            remove { RemoveHandler(LayerChangedEvent, value); }
        }
        public event RoutedEventHandler ViewLinkClicked
        {
            add { AddHandler(ViewLinkClickedEvent, value); }
            remove { RemoveHandler(ViewLinkClickedEvent, value); }
        }
        public event RoutedEventHandler LayerLinkClicked
        {
            add { AddHandler(LayerLinkClickedEvent, value); }
            remove { RemoveHandler(LayerLinkClickedEvent, value); }
        }
        public event RoutedEventHandler FilterChanged
        {
            add { AddHandler(FilterChangedEvent, value); }
            remove { RemoveHandler(FilterChangedEvent, value); }
        }
        #endregion Events

        /// <summary>
        /// Loaded and Unloaded are attached here, so template handlers are attached on each load
        /// and detached on each unload.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            Loaded += DraftExplorerControl_Loaded;
            Unloaded += DraftExplorerControl_Unloaded;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Parts are read with as, so a missing or differently typed part leaves its field
            // null; SubscribeEvents and UnsubscribeEvents skip any that are null.
            _navControls = GetTemplateChild("PART_NavControls") as Grid;
            _viewCombo = GetTemplateChild("PART_ViewsCombo") as ComboWithLink;
            _layerCombo = GetTemplateChild("PART_LayersCombo") as ComboWithLink;
            _locator = GetTemplateChild("PART_Locator") as ComboBoxSearch;
            _filter = GetTemplateChild("PART_Filter") as SearchFilter;
            // Text-document and spec trees have no views, layers or filter, so those parts are
            // collapsed; SubscribeEvents applies the same test to skip the combo handlers.
            if(DataContext is TextDocumentTreeModel || DataContext is SpecTreeModel)
            {
                _navControls.Visibility = Visibility.Collapsed;
                _filter.Visibility = Visibility.Collapsed;
            }
            // Also called here to cover a template applied after Loaded has run; the unsubscribe
            // at its start keeps the handler count at one.
            SubscribeEvents();
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // Moves the PropertyChanged handler from the old model to the new one; a DataContext
            // that is not a DraftTreeModel leaves _model null, and model-driven behaviour stops.
            if (e.Property == FrameworkElement.DataContextProperty)
            {
                if (_model != null)
                    _model.PropertyChanged -= Model_PropertyChanged;
                _model = DataContext as DraftTreeModel;
                if (_model != null)
                    _model.PropertyChanged += Model_PropertyChanged;
            }
        }

        public void Undock()
        {
            LateralDecoupler.Decouple(this, Internal.Error_Tree_UndockFailed);
        }

        private void DraftExplorerControl_Unloaded(object sender, RoutedEventArgs e)
        {
            UnsubscribeEvents();
        }

        private void DraftExplorerControl_Loaded(object sender, RoutedEventArgs e)
        {
            SubscribeEvents();
            
            // StaysOpen keeps outside clicks from closing the popup; closing goes through
            // CloseSearchPopup, which refuses while the mouse is over the filter, the locator or
            // the popup.
            if (_locator != null && _locator.SearchPopup != null)
            {
                _locator.SearchPopup.CloseHandler = CloseSearchPopup;
                _locator.SearchPopup.StaysOpen = true;
            }
            // The animations exist only in overlay mode; OnMouseEnter, OnMouseLeave and
            // OnThemeChanged all test IsOverlay before touching them.
            if (IsOverlay)
            {
                _mouseEnterTreeAnimation = new ColorAnimationUsingKeyFrames();
                _mouseEnterTreeAnimation.Duration = TimeSpan.FromSeconds(0.6);
                SetNewAnimationFrames();
                // No From value is given, so the fade to transparent over 0.2 s starts from the
                // brush's current colour.
                _mouseLeaveTreeAnimation = new ColorAnimation(Colors.Transparent, TimeSpan.FromSeconds(0.2));
            }
        }

        private void SubscribeEvents()
        {
            // Removing first makes repeated calls harmless, because C# event removal and
            // RemoveHandler ignore handlers that are not attached.
            UnsubscribeEvents();
            this.AddHandler(Property.CommandExecutedEvent, _commandExecutedHandler);
            if (_model != null)
                _model.PropertyChanged += Model_PropertyChanged;

            if (_filter != null)
            {
                _filter.FilterChecked += Filter_Checked;
                _filter.FilterToggle += Filter_Toggle;
                _filter.SizeChanged += Filter_SizeChanged;
            }

            if (_locator != null)
            {
                _locator.SearchTextChanged += SearchTextInput;
                _locator.EscapePressed += Locator_EscapePressed;
                if(_locator.SearchPopup != null)
                {
                    _locator.SearchPopup.Opened += SearchPopup_Opened;
                    _locator.SearchPopup.Closed += SearchPopup_Closed;
                }
            }
            // UnsubscribeEvents checks the same condition, so the DataContext type at each call
            // decides whether combo handlers are attached or detached.
            if(!(DataContext is TextDocumentTreeModel) && !(DataContext is SpecTreeModel))
            {
                if (_viewCombo != null)
                {
                    _viewCombo.AttrLinkClicked += View_LinkClicked;
                    _viewCombo.DropDownOpened += _viewCombo_DropDownOpened;
                    _viewCombo.DropDownClosed += _viewCombo_DropDownClosed;
                }
                if (_layerCombo != null)
                {
                    _layerCombo.AttrLinkClicked += Layer_LinkClicked;
                    _layerCombo.DropDownOpened += _layerCombo_DropDownOpened;
                    _layerCombo.DropDownClosed += _layerCombo_DropDownClosed;
                }
            }
            // Theme changes rebuild the overlay animation colours through OnThemeChanged.
            ThemesHelper.SubscribeOnThemeChanged(OnThemeChanged);
        }
        private void UnsubscribeEvents()
        {
            this.RemoveHandler(Property.CommandExecutedEvent, _commandExecutedHandler);
            if (_model != null)
                _model.PropertyChanged -= Model_PropertyChanged;

            if (_filter != null)
            {
                _filter.FilterChecked -= Filter_Checked;
                _filter.FilterToggle -= Filter_Toggle;
                _filter.SizeChanged -= Filter_SizeChanged;
            }

            if (_locator != null)
            {
                _locator.SearchTextChanged -= SearchTextInput;
                _locator.EscapePressed -= Locator_EscapePressed;
                if (_locator.SearchPopup != null)
                {
                    _locator.SearchPopup.Opened -= SearchPopup_Opened;
                    _locator.SearchPopup.Closed -= SearchPopup_Closed;
                }
            }
            if (!(DataContext is TextDocumentTreeModel) && !(DataContext is SpecTreeModel))
            {
                if (_viewCombo != null)
                {
                    _viewCombo.AttrLinkClicked -= View_LinkClicked;
                    _viewCombo.DropDownOpened -= _viewCombo_DropDownOpened;
                    _viewCombo.DropDownClosed -= _viewCombo_DropDownClosed;
                }
                if (_layerCombo != null)
                {
                    _layerCombo.AttrLinkClicked -= Layer_LinkClicked;
                    _layerCombo.DropDownOpened -= _layerCombo_DropDownOpened;
                    _layerCombo.DropDownClosed -= _layerCombo_DropDownClosed;
                }
            }
            ThemesHelper.UnsubscribeOnThemeChanged(OnThemeChanged);
        }

        /// <summary>
        /// Rebuilds the key frames so the next mouse enter uses colours from the new theme; this
        /// happens only in overlay mode, the only mode in which the animation exists.
        /// </summary>
        private void OnThemeChanged(object sender, EventArgs e)
        {
            if (IsOverlay)
            {
                SetNewAnimationFrames();
            }
        }
        /// <summary>
        /// Builds two linear frames, reaching the highlight colour at 0.2 s and the plain
        /// transparent tree colour at 0.6 s, which matches the 0.6 s duration set on Loaded.
        /// Clearing first keeps the frame count at two across theme changes. Both brushes come from
        /// TryFindResource and are cast to SolidColorBrush.
        /// </summary>
        private void SetNewAnimationFrames()
        {
            _mouseEnterTreeAnimation.KeyFrames.Clear();
            LinearColorKeyFrame colorFrame = new LinearColorKeyFrame((TryFindResource("AnimationTransparentDraftTreeBackgroundBrush") as SolidColorBrush).Color, TimeSpan.FromSeconds(0.2));
            _mouseEnterTreeAnimation.KeyFrames.Add(colorFrame);
            LinearColorKeyFrame colorFrame2 = new LinearColorKeyFrame((TryFindResource("TransparentDraftTreeBackgroundBrush") as SolidColorBrush).Color, TimeSpan.FromSeconds(0.6));
            _mouseEnterTreeAnimation.KeyFrames.Add(colorFrame2);
        }
        /// <summary>
        /// A fresh brush is assigned before each animation so that the animated Color belongs to a
        /// new, unfrozen instance rather than to any shared brush.
        /// </summary>
        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            if (IsOverlay && _model != null && _model.ShowBackground)
            {
                Background = new SolidColorBrush();
                Background.BeginAnimation(SolidColorBrush.ColorProperty, _mouseEnterTreeAnimation);
            }
        }
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            if(IsOverlay && _model != null && _model.ShowBackground)
            {
                Background = new SolidColorBrush();
                Background.BeginAnimation(SolidColorBrush.ColorProperty, _mouseLeaveTreeAnimation);
            }
        }

        /// <summary>
        /// While the popup is open, the application-wide close-popup command is routed to
        /// CloseSearchPopup; SearchPopup_Closed removes that binding again.
        /// </summary>
        private void SearchPopup_Opened(object sender, EventArgs e)
        {
            GuiCommands.BindOnClosePopup(CloseSearchPopup);
            _locator.SearchPopup.ReleaseMouseCapture();
        }
        /// <summary>
        /// Restores the MaxHeight saved by Filter_Toggle, so the next opening starts from the full
        /// height rather than the reduced one.
        /// </summary>
        private void SearchPopup_Closed(object sender, EventArgs e)
        {
            GuiCommands.UnbindOnClosePopup(CloseSearchPopup);
            if (!double.IsNaN(_popupBaseMaxHeight) && _locator != null && _locator.SearchPopup != null)
            {
                _locator.SearchPopup.MaxHeight = _popupBaseMaxHeight;
                _popupBaseMaxHeight = double.NaN;
            }
        }
        /// <summary>
        /// Closes the popup only when the mouse is outside the filter, the locator and the popup,
        /// so clicks inside any of them keep it open.
        /// </summary>
        private void CloseSearchPopup()
        {
            if(!_filter.IsMouseOver && !_locator.IsMouseOver && !_locator.SearchPopup.IsMouseOver)
            {
                _locator.SearchPopup.IsOpen = false;
            }
        }
        /// <summary>
        /// Runs two independent steps: it shrinks an open popup when the filter is enabled, then it
        /// executes TreeFilterOnOff with the model ID if model events are enabled.
        /// </summary>
        private void Filter_Toggle(object sender, bool e)
        {
            if(_filter != null && _filter.IsFilterEnable && _locator != null && _locator.SearchPopup != null && _locator.IsPopupOpen())
            {
                // Keyboard-focus adornment is turned off while the popup is resized;
                // Filter_SizeChanged turns it back on once the filter has its new size.
                _locator.SetValue(Property.AdornKbdFocusProperty, false);
                // With the filter shown over an open popup, the popup height shrinks by the filter
                // height plus the popup offset, rounded up. Example: filter 37.4 and offset 2 take
                // 40 off MaxHeight. The reduction is taken from the original height each time.
                if (double.IsNaN(_popupBaseMaxHeight))
                    _popupBaseMaxHeight = _locator.SearchPopup.MaxHeight;
                _locator.SearchPopup.MaxHeight = _popupBaseMaxHeight - Math.Ceiling(_filter.DesiredSize.Height + _locator.SearchPopup.VerticalOffset);
            }
            if (_model != null && _model.IsEnableEvent())
                GuiCommands.TreeFilterOnOff.Execute(_model.ID);
        }
        /// <summary>
        /// Lets the popup open again and replays the current search text, so FilterChanged is
        /// raised with the new filter state.
        /// </summary>
        private void Filter_Checked()
        {
            _locator.PopupForbidden = false;
            SearchTextInput(_locator.SearchText);
        }
        /// <summary>
        /// Fires after the filter changes size, which can happen after Filter_Toggle has shrunk the
        /// popup.
        /// </summary>
        private void Filter_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if(_locator != null)
            {
                _locator.SetValue(Property.AdornKbdFocusProperty, true);
                if(_locator.SearchPopup != null && _locator.SearchPopup.IsOpen)
                {
                    // Setting VerticalOffset to a different value and back forces the open popup
                    // to recompute its position under the resized filter; assigning the unchanged
                    // value alone would not register as a change.
                    double verticalOffset = _locator.SearchPopup.VerticalOffset;
                    _locator.SearchPopup.VerticalOffset = verticalOffset - 1;
                    _locator.SearchPopup.VerticalOffset = verticalOffset;
                }
            }
        }
        /// <summary>
        /// Raises FilterChanged with the text and the model ID; nothing is raised without a model
        /// or while its events are disabled.
        /// </summary>
        private void SearchTextInput(string text)
        {
            if(_model != null && _model.IsEnableEvent())
                RaiseEvent(new TreeFilterChangedEventArgs(FilterChangedEvent, text, _model.ID));
        }
        /// <summary>
        /// Escape in the locator asks the host to take focus back, via the shared
        /// FocusMDIHostEvent.
        /// </summary>
        private void Locator_EscapePressed()
        {
            RaiseEvent(new RoutedEventArgs(RoutedEvents.FocusMDIHostEvent));
        }

        private void Model_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Property names are compared ordinally, so a name that differs only in case is
            // ignored.
            if (string.CompareOrdinal(e.PropertyName, "FilterExecuted") == 0)
            {
                // Each request runs an empty search once; resetting FilterExecuted to false lets
                // the next true value trigger it again.
                if (!IsOverlay && _model.FilterExecuted)
                {
                    _locator.Search(null);
                    _model.FilterExecuted = false;
                }
            }
            else if(string.CompareOrdinal(e.PropertyName, "FocusSearch") == 0)
            {
                // Puts keyboard focus in the locator when the model asks for it; overlay trees
                // never take focus this way.
                if (!IsOverlay && _locator != null)
                {
                    Keyboard.Focus(_locator);
                }
            }
        }
        /// <summary>
        /// Turns toolbar button clicks into ToolBarCommand events. Menu items are excluded and keep
        /// bubbling untouched. A button click is marked handled even when its model is disabled, so
        /// a disabled command raises nothing further.
        /// </summary>
        private void CommandExecuted(object sender, RoutedEventArgs e)
        {
            if (!(e.OriginalSource is System.Windows.Controls.MenuItem))
            {
                var button = e.OriginalSource as ButtonBase;
                if (button != null)
                {
                    e.Handled = true;
                    var model = (button.DataContext as StateAwareModel);
                    if (model.IsEnabled)
                    {
                        // The selected node is sent only when it is still selected, otherwise
                        // null. Example: a node that was selected but has since been deselected
                        // gives a null node argument.
                        RaiseEvent(new TreeToolBarEventArgs(ToolBarCommandEvent, model.Command.WParam, (_model.CurrentlySelectedNode != null && _model.CurrentlySelectedNode.IsSelected) ? _model.CurrentlySelectedNode : null, _model.ID));
                    }
                }
            }
        }

        /// <summary>
        /// SelectionChanged is attached only while the drop-down is open, so changes made to the
        /// selection in code while it is closed raise no ViewChanged; only picks from the open list
        /// do.
        /// </summary>
        private void _viewCombo_DropDownClosed(object sender, EventArgs e)
        {
            _viewCombo.SelectionChanged -= View_SelectionChanged;
        }
        private void _viewCombo_DropDownOpened(object sender, EventArgs e)
        {
            _viewCombo.SelectionChanged += View_SelectionChanged;
        }
        private void _layerCombo_DropDownClosed(object sender, EventArgs e)
        {
            _layerCombo.SelectionChanged -= Layer_SelectionChanged;
        }
        private void _layerCombo_DropDownOpened(object sender, EventArgs e)
        {
            _layerCombo.SelectionChanged += Layer_SelectionChanged;
        }

        /// <summary>
        /// The index comes from the model's ViewsList rather than from the event args; IsLoaded
        /// keeps selections made while the control is off-screen from raising events.
        /// </summary>
        private void View_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if(_model != null && _model.ViewsList.IsEnableEvent() && IsLoaded)
                RaiseEvent(new DraftAttrComboEventArgs(ViewChangedEvent, _model.ViewsList.SelectedIndex, _model.ID));
        }
        private void Layer_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_model != null && _model.LayersList.IsEnableEvent() && IsLoaded)
                RaiseEvent(new DraftAttrComboEventArgs(LayerChangedEvent, _model.LayersList.SelectedIndex, _model.ID));
        }
        /// <summary>
        /// Passes on the item index reported by the combo's link, under the same model,
        /// event-enable and IsLoaded guards as the selection handlers.
        /// </summary>
        private void View_LinkClicked(int item)
        {
            if (_model != null && _model.ViewsList.IsEnableEvent() && IsLoaded)
                RaiseEvent(new DraftAttrComboEventArgs(ViewLinkClickedEvent, item, _model.ID));
        }
        private void Layer_LinkClicked(int item)
        {
            if (_model != null && _model.LayersList.IsEnableEvent() && IsLoaded)
                RaiseEvent(new DraftAttrComboEventArgs(LayerLinkClickedEvent, item, _model.ID));
        }
    }
}
