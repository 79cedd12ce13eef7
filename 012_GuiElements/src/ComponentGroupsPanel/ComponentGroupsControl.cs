/*
 * A templated WPF control that hosts the component groups panel and declares two bubbling routed
 * events, GrpSelectionChanged and GrpHeaderChanged, which GroupsComboBoxControl raises from inside
 * it. On load it finds the enclosing DockingTabControl and sizes itself to fill the tab's height
 * below its own top edge. It keeps that height in step with the container's SizeChanged, and on
 * unload it detaches those handlers. It also catches CommandExecuted routed events from menu items
 * in its template, toggling checkable items or marking others clicked. The DataContext is cached
 * as a ComponentGroupsModel, which decides whether a docking tab gets expanded.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using GuiElements.ApplicationModels;
using GuiElements.Commands;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.Docking;
using GuiElements.Docking.Model;
using GuiElements.GuiSettings;
using GuiElements.UIControls;
using MenuItem = System.Windows.Controls.MenuItem;
using VisualTreeHelper = GuiUtils.VisualTreeHelper;
using GuiUtils.Test;

namespace GuiElements.ComponentGroupsPanel
{
    public class ComponentGroupsControl : ContentControl, IUndockable
    {
        /// <summary>
        /// Registered with Bubble routing so handlers on ancestor elements receive it.
        /// GroupsComboBoxControl raises it with a ComponentGroupsEventArgs that carries the
        /// selected group id, or UInt32.MaxValue when none is selected.
        /// </summary>
        public static readonly RoutedEvent GrpSelectionChangedEvent = EventManager.RegisterRoutedEvent(
            "GrpSelectionChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ComponentGroupsControl));

        public event RoutedEventHandler GrpSelectionChanged
        {
            add { AddHandler(GrpSelectionChangedEvent, value); }
            remove { RemoveHandler(GrpSelectionChangedEvent, value); }
        }

        /// <summary>
        /// Raised after an edited group header has been written back to the model, with a
        /// ComponentGroupsEventArgs that carries the id of the renamed group.
        /// </summary>
        public static readonly RoutedEvent GrpHeaderChangedEvent = EventManager.RegisterRoutedEvent(
            "GrpHeaderChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ComponentGroupsControl));

        public event RoutedEventHandler GrpHeaderChanged
        {
            add { AddHandler(GrpHeaderChangedEvent, value); }
            remove { RemoveHandler(GrpHeaderChangedEvent, value); }
        }

        private ToolButton _popupButton;
        private FrameworkElement _container;
        private ComponentGroupsModel _model;
        /// <summary>
        /// Kept so that Unloaded can remove the same delegate instance that Loaded added.
        /// </summary>
        private RoutedEventHandler _commandExecutedHandler;
        private ListOfMenuItems _menu;
        private PopupEmbedded _popup;

        static ComponentGroupsControl()
        {
            // Points the default style key at this type, so the theme template that supplies
            // PART_popupButton, _menu and _popup is applied.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ComponentGroupsControl),
                new FrameworkPropertyMetadata(typeof(ComponentGroupsControl)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _popupButton = GetTemplateChild("PART_popupButton") as ToolButton;
            _menu = GetTemplateChild("_menu") as ListOfMenuItems;
            _popup = GetTemplateChild("_popup") as PopupEmbedded;
            // Removing before adding keeps a single subscription when the template is applied more
            // than once.
            _popup.Opened -= Popup_Opened;
            _popup.Opened += Popup_Opened;
        }

        private void Popup_Opened(object sender, EventArgs e)
        {
            // Only in test mode, the opened popup is located and given a fixed Uid so test tooling
            // can address it.
            if (ProductInfo.IsTestMode)
            {
                var popup = TestUtil.FindPopup(true);
                popup.Uid = "ComponentGroupsPopup|";
            }
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // Loaded and Unloaded can fire more than once as the control enters and leaves the
            // visual tree, so subscriptions that depend on the tree are made in those handlers.
            Loaded += ComponentGroupsControl_Loaded;
            Unloaded += ComponentGroupsControl_Unloaded;
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == DataContextProperty)
            {
                // A DataContext that is not a ComponentGroupsModel leaves _model null, and
                // SelectDockingTab then does nothing.
                _model = DataContext as ComponentGroupsModel;
            }
        }

        public void Undock()
        {
            LateralDecoupler.Decouple(this, null);
        }

        private void ComponentGroupsControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Detaches what Loaded attached, so a control that is loaded again does not receive
            // each event twice.
            if (_commandExecutedHandler != null)
            {
                this.RemoveHandler(Property.CommandExecutedEvent, _commandExecutedHandler);
            }
            if (_container != null)
            {
                _container.SizeChanged -= Container_SizeChanged;
            }
        }

        private void ComponentGroupsControl_Loaded(object sender, RoutedEventArgs e)
        {
            // This is the nearest DockingTabControl ancestor, or null when there is none; null
            // skips the sizing step.
            _container = VisualTreeHelper.GetParent<DockingTabControl>(this);
            if (_container != null)
            {
                // This is the offset of this control's top-left corner inside the container, and
                // subtracting its Y fills the remaining height. For example, a container 600 high
                // with the control 40 down gives a Height of 560.
                var point = TransformToAncestor(_container).Transform(new Point(0, 0));
                Height = _container.ActualHeight - point.Y;
                _container.SizeChanged += Container_SizeChanged;
            }

            _commandExecutedHandler = CommandExecuted;
            AddHandler(Property.CommandExecutedEvent, _commandExecutedHandler);

            _menu.ItemsUidFormat = "|MenuItem{0}";
            SelectDockingTab();
        }

        private void SelectDockingTab()
        {
            // Background tabs are not expanded. Otherwise the tab to expand is the AdapterModel
            // among the docking control's items whose AdoptedModel is this control's model.
            if (_model != null && !_model.IsBackgroundTab)
            {
                var dockingTabControl = VisualTreeHelper.GetParent<DockingTabControl>(this);
                if (dockingTabControl != null)
                {
                    var adapterModel = dockingTabControl.Items.OfType<AdapterModel>().
                        FirstOrDefault(n => n.AdoptedModel == _model);
                    if (adapterModel != null)
                    {
                        dockingTabControl.ExpandTab(adapterModel);

                    }
                }
            }
        }

        private void Container_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Only height changes matter, and only while the control is still inside the
            // container, because TransformToAncestor needs a real ancestor.
            if (e.HeightChanged && this.IsDescendantOf(_container))
            {
                var t = TransformToAncestor(_container);
                if (t != null)
                {
                    var point = t.Transform(new Point(0, 0));
                    var height = _container.ActualHeight - point.Y;
                    // Clamped at zero, so a control pushed below the container's bottom edge never
                    // gets a negative height. For example, a container 600 high with an offset of
                    // 650 gives 0.
                    Height = height > 0 ? height : 0;
                }
            }
        }

        private void CommandExecuted(object sender, RoutedEventArgs e)
        {
            // Only commands whose original source is a WPF MenuItem are handled here; all others
            // keep bubbling untouched.
            var menuItem = e.OriginalSource as MenuItem;
            if (menuItem != null)
            {
                // Commands whose target type is wpf are marked handled so they stop bubbling past
                // this control. In both cases the menu item's model is still updated below.
                if ((menuItem.GetValue(Property.CommandProperty) as CommandParams).MessageTargetType == MessageTargetEnum.wpf)
                {
                    e.Handled = true;
                }
                GuiElements.Common.Models.MenuItem item = menuItem.DataContext as 
                    GuiElements.Common.Models.MenuItem;
                // Checkable items flip their check state. Any other item is flagged as clicked and
                // the popup button is unchecked.
                if (item.CheckStyle == MenuItemStyleEnum.Checkable)
                {
                    item.IsChecked = !item.IsChecked;
                }
                else
                {
                    item.IsClicked = true;
                    _popupButton.IsChecked = false;
                }
            }
        }
    }
}
