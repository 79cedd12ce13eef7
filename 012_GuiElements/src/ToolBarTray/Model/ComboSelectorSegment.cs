/*
 * Defines the model for combo segments of the toolbar tray and the control that shows them as a
 * selector of toolbar sets. Clicking a sub-tab button or a split-button menu item unchecks the
 * segment's other items. It then asks the hosting window's layout manager to switch to the toolbar
 * set named by the command's SParam. The context menu is rebuilt each time it opens, its commands
 * are forwarded to the tray, and ComboTemplateSelector picks each item's template by its model
 * type.
 */
using GuiElements.Common.Models;
using GuiElements.UIControls;
using GuiElements.UICustomization;
using GuiUtils;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace GuiElements.ToolBarTray.Model
{
    /// <summary>
    /// Базовая модель половины графического сегмента
    /// </summary>
    public class ToolBarComboModel : ToolBarSegmentModel
    {

        /// <summary>
        /// Puts the segment at tray index 0 and makes its custom layout parameters the default
        /// ones.
        /// </summary>
        public ToolBarComboModel()
        {
            defaultLayoutParameters.TrayIndex = 0;
            customLayoutParameters = defaultLayoutParameters;
        }

        #region IXmlPersister Members

        /// <summary>
        /// The ID is always empty and assignments to it are ignored; the layout operations in
        /// UICustomization skip combo models when they collect segments.
        /// </summary>
        public override string LayoutObjectID
        {
            get { return String.Empty; }
            set { }
        }

        #endregion

        /// <summary>
        /// Генерирует конкретный UI-контрол для перемещения
        /// </summary>
        /// <returns></returns>
        public override FrameworkElement ProvideRoamingControl()
        {
            return new RoamingSegment();
        }
    }
}

namespace GuiElements.ToolBarTray
{
    public class ComboSelectorSegment : BaseSegment
    {
        static ComboSelectorSegment()
        {
            // Makes the control take the theme style keyed by its own type rather than the style
            // of BaseSegment.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ComboSelectorSegment), new FrameworkPropertyMetadata(typeof(ComboSelectorSegment)));
        }

        private ContextMenuControl _contextMenuControl;

        public ComboSelectorSegment()
        {
            // The width comes from the application resource ShrinkableToolBarElementWidth, which
            // must exist and hold a boxed double, or the constructor throws.
            this.Width = (double)Application.Current.Resources["ShrinkableToolBarElementWidth"];

            this.Loaded += new RoutedEventHandler(ComboSegment_Loaded);
            this.Unloaded += new RoutedEventHandler(ComboSegment_Unloaded);
        }

        protected override void OnContextMenuOpening(ContextMenuEventArgs e)
        {
            base.OnContextMenuOpening(e);

            var menu = new List<GuiElements.Common.Models.MenuItem>();
            var mline = _tray.FillMenu_MultiLineCommands(menu);   // поместить в меню пункты сегментов, соответствующие строкам ленты
            // additiveStart marks where the customization items begin. For example, with two row
            // items and three customization items the separator goes in at index 2, and the menu
            // ends with six entries.
            int additiveStart = menu.Count;
            var crowd = UICustomizeMenu.InflateRibbonContextMenu(menu);  // поместить в меню пункты добавления, скрытия, удаления блоков
            if (mline && crowd)     // добавить разделитель, если пункты относятся к разным группам
                menu.Insert(additiveStart, new GuiElements.Common.Models.Separator());

            // In test mode every entry, separators included, gets an ItemUid of the form MenuItem_
            // followed by its command.
            if (GuiSettings.ProductInfo.IsTestMode)
            {
                foreach (var item in menu)
                    item.ItemUid = $"MenuItem_{item.Command}";
            }

            _contextMenuControl.ItemsSource = menu;
        }

        void ComboSegment_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_contextMenuControl != null)
                _contextMenuControl.CommandExecuted -= ContextMenu_CommandExecuted;
        }

        /// <summary>
        /// Each load creates and subscribes a new menu control, and the Unloaded handler removes
        /// that subscription.
        /// </summary>
        void ComboSegment_Loaded(object sender, RoutedEventArgs e)
        {
            _contextMenuControl = new ContextMenuControl();
            _contextMenuControl.CommandExecuted += ContextMenu_CommandExecuted;
            this.ContextMenu = _contextMenuControl;
        }

        protected override void Command_Executed(object sender, RoutedEventArgs e)
        {
            // The event is marked handled so that it goes no further up the tree. If the source is
            // neither a ToggleButtonBase nor a MenuItem, commandId stays null and no set is
            // switched.
            e.Handled = true;

            string commandId = null;
            var toggled = e.OriginalSource as ToggleButtonBase;

            if (toggled == null)    // пункты разделённой кнопки
            {
                var item = e.OriginalSource as System.Windows.Controls.MenuItem;
                if (item != null)
                {
                    var model = item.DataContext as GuiElements.Common.Models.MenuItem;
                    commandId = model.Command.SParam;

                    var selector = GuiUtils.VisualTreeHelper.GetChild<ToolSplitSelector>(this);
                    if (selector != null)
                    {
                        var seleModel = selector.DataContext as GuiElements.ToolBarTray.Model.ToolBarSplitCommandModel;
                        seleModel.SetLatestCommand(model.Command);
                        // The cast to object makes this a reference comparison, so only the split
                        // selector's own model keeps its checked state.
                        foreach (StateAwareModel smodel in this.Items)
                        {
                            if ((object)smodel != seleModel)
                                smodel.IsChecked = false;
                        }
                    }
                }
            }
            else    // пункты кнопки подтаба
            {
                var model = toggled.DataContext as GuiElements.ToolBarTray.Model.ToolBarItemModel;
                foreach (StateAwareModel smodel in this.Items)
                {
                    if ((object)smodel != model)
                        smodel.IsChecked = false;
                }
                commandId = model.Command.SParam;
            }

            if (!string.IsNullOrEmpty(commandId))
            {
                // The switch happens only when the window implements IWindow, and it runs even
                // when no ToolSplitSelector child was found.
                var wnd = Window.GetWindow(this) as GuiElements.Common.IWindow;
                wnd?.WindowLayoutManager.SwitchToolBarSet(commandId, false, true);
            }
        }

        private void ContextMenu_CommandExecuted(GuiElements.Commands.CommandParams cmd)
        {
            _tray.ContextMenu_CommandExecuted(cmd);
        }
    }

    /// <summary>
    /// Выбор шаблона элемента комбинированного сегмента
    /// </summary>
    internal class ComboTemplateSelector : DataTemplateSelector
    {
        private DataTemplate _singleTemplate;

        private DataTemplate _groupTemplate;

        public ComboTemplateSelector()
        {
            var dictionary = new ResourceDictionary();
            dictionary.Source = new Uri("/GuiElements;component/ToolBarTray/ComboSelectorSegmentStyle.xaml", UriKind.RelativeOrAbsolute);
            _singleTemplate = dictionary["ExclusiveSelectorTemplate"] as DataTemplate;
            _groupTemplate = dictionary["SplitCommandTemplate"] as DataTemplate;
        }

        /// <summary>
        /// Exclusive selector models get the single template and split combo models get the group
        /// template; any other item falls to the base selector, which returns null.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is GuiElements.ToolBarTray.Model.ToolBarExclusiveSelectorModel)
                return _singleTemplate;
            if (item is GuiElements.ToolBarTray.Model.ToolBarSplitComboModel)
                return _groupTemplate;
            return base.SelectTemplate(item, container);
        }
    }
}
