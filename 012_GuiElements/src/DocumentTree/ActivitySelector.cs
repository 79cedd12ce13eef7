/*
 * Implements a tree-row button that shows and changes the activity state of a layer node. The
 * constructor fills a ModeSelectorModel with one entry per state and binds it as DataContext; each
 * entry's command carries the state value as its first parameter. A short click inside a
 * LayersTreeItem either cycles the state and writes it into the row's LayersTreeItemModel, or
 * opens the popup, whose choices arrive through CommandExecuted. Both paths raise the bubbling
 * ActivityChanged event with the row's tree item, so that ancestor elements can react.
 */
using GuiElements.Commands;
using GuiElements.Common.Models;
using GuiElements.Common.Types;
using GuiElements.Localization.Provider;
using GuiUtils;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using MenuItem = GuiElements.Common.Models.MenuItem;

namespace GuiElements.DocumentTree
{
    using Utils = GuiElements.Localization.Provider.Utils;
    internal class ActivitySelector : ModeSelectorButton
    {
        /// <summary>
        /// The static field is readonly, so only this constructor can set it, and it runs before
        /// any instance can raise the event.
        /// </summary>
        static ActivitySelector()
        {
            ActivityChangedEvent = EventManager.RegisterRoutedEvent("ActivityChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ActivitySelector));
        }

        public ActivitySelector():base()
        {
            this.model = new ModeSelectorModel();

            // Placeholder entry with command values 0 and 0 and no header, icon or check style.
            this.model.Add(new MenuItem()
            {
                Command = new WpfCommandParams(0, 0)
            });
            // Collapsed and without a header, so the list does not show this state as a choice,
            // but the value still exists in the model.
            this.model.Add(new MenuItem()
            {
                CheckStyle = MenuItemStyleEnum.IconDecorated,
                IconSymbol = Char.ConvertFromUtf32(0xEB6C),
                Command = new WpfCommandParams((uint)ActivityAttributeEnum.Indeterminate, 0),
                Visibility = Visibility.Collapsed
            });
            this.model.Add(new MenuItem()
            {
                Header = Utils.LocText(Properties.Resources.FeatureTree_AttrActive, TextSource.Braverio),
                CheckStyle = MenuItemStyleEnum.IconDecorated,
                IconSymbol = Char.ConvertFromUtf32(0xE84D),
                Command = new WpfCommandParams((uint)ActivityAttributeEnum.Active, 0)
            });
            this.model.Add(new MenuItem()
            {
                Header = Utils.LocText(Properties.Resources.FeatureTree_AttrBackground, TextSource.Braverio),
                CheckStyle = MenuItemStyleEnum.IconDecorated,
                IconSymbol = Char.ConvertFromUtf32(0xE84E),
                Command = new WpfCommandParams((uint)ActivityAttributeEnum.Background, 0)
            });
            // Template bindings resolve against this model. OnShortClick reads the model back from
            // DataContext, so replacing DataContext also replaces the model that the button acts
            // on.
            this.DataContext = this.model;
        }
        // Create a custom routed event
        public static readonly RoutedEvent ActivityChangedEvent;
        // Provide CLR accessors for the event
        public event RoutedEventHandler ActivityChanged
        {
            add { AddHandler(ActivityChangedEvent, value); }
            remove { RemoveHandler(ActivityChangedEvent, value); }
        }

        /// <summary>
        /// If there is no LayersTreeItem ancestor, or RotateEnumValue returns false, the click
        /// falls through to OpenPopup instead of cycling.
        /// </summary>
        protected override void OnShortClick()
        {
            LayersTreeItem lyrItem = GuiUtils.VisualTreeHelper.GetParent<LayersTreeItem>(this);
            if (lyrItem != null)
            {
                this.model = this.DataContext as ModeSelectorModel;
                // When the value is Background, Background + 1 fails the upper-bound check and the
                // value wraps to Active. Any value whose successor is not defined in the enum also
                // resets to Active.
                if (this.model.RotateEnumValue())
                {
                    //Переключение режима Неопределенный-Активный-Фоновый-Активный ...
                    if (Enum.IsDefined(typeof(ActivityAttributeEnum), this.model.EnumValue + 1) &&
                            this.model.EnumValue + 1 <= (uint)ActivityAttributeEnum.Background)
                    {
                        this.model.EnumValue += 1;
                    }
                    else
                    {
                        this.model.EnumValue = (uint)ActivityAttributeEnum.Active;
                    }
                    (lyrItem.DataContext as LayersTreeItemModel).Activity = this.model.EnumValue;
                    // The row model gets the new Activity before the event is raised, so handlers
                    // read the new value. The tooltip is then refreshed to match it.
                    this.RaiseEvent(new TreeEventArgs(ActivityChangedEvent, (BaseTreeItem)lyrItem.DataContext));
                    AssignToolTip();
                    return;
                }
            }
            OpenPopup();
        }

        /// <summary>
        /// The base class applies the chosen popup item first, and then the change is announced. A
        /// row whose DataContext is WPF's disconnected-item sentinel raises nothing.
        /// </summary>
        protected override void CommandExecuted(object sender, RoutedEventArgs e)
        {
            base.CommandExecuted(sender, e);
            LayersTreeItem lyrItem = GuiUtils.VisualTreeHelper.GetParent<LayersTreeItem>(this);
            if (lyrItem != null && lyrItem.DataContext != BindingOperations.DisconnectedSource)
                this.RaiseEvent(new TreeEventArgs(ActivityChangedEvent, (BaseTreeItem)lyrItem.DataContext));
        }

        /// <summary>
        /// A non-empty tooltip on the active item takes priority. Otherwise the text is chosen by
        /// EnumValue, and Undefined or any unlisted value clears the tooltip.
        /// </summary>
        protected override void AssignToolTip()
        {
            if (!string.IsNullOrEmpty(model.ActiveItem?.ToolTipDefinition.ToolTip))
                this.ToolTip = model.ActiveItem.ToolTipDefinition.ToolTip;
            else
                switch ((ActivityAttributeEnum)model.EnumValue)
                {
                    case ActivityAttributeEnum.Indeterminate:
                        this.ToolTip = Utils.LocText(Properties.Resources.FeatureTree_AttrIndeterminate, TextSource.Braverio);
                        break;
                    case ActivityAttributeEnum.Active:
                        this.ToolTip = Utils.LocText(Properties.Resources.FeatureTree_AttrActive, TextSource.Braverio);
                        break;
                    case ActivityAttributeEnum.Background:
                        this.ToolTip = Utils.LocText(Properties.Resources.FeatureTree_AttrBackground, TextSource.Braverio);
                        break;
                    case ActivityAttributeEnum.Undefined:
                    default:
                        this.ToolTip = null;
                        break;
                }
        }
    }
}
