/*
 * Provides a grid row whose value is chosen from a combo of icon buttons built from command
 * descriptions, placed next to a condition combo. AddCommandsGroup and AddCommand look commands up
 * in ResourcesManager.ResourcesData and pass them to Add, which wraps each one in a
 * FontButtonModel appended to ValueCollection. Clear resets the list to one blank model, and
 * SelectValue sets Value to the entry whose command LParam matches. OnApplyTemplate caches the
 * template parts, the Loaded handler selects the combo entries matching Condition and Value and
 * hooks the condition combo's key handler, and Unloaded unhooks it. Arrow keys move focus between
 * the row, its combos and neighbouring non-group rows.
 */
using System.Collections.Generic;
using System.Linq;
using GuiElements.Commands;

namespace GuiElements.UIControls
{
	using System;
	using System.Windows;
	using System.Windows.Input;
	using GuiUtils;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using Common.Models;
    using GuiElements.GuiSettings;
    using GuiResources;
    using GuiElements.Utils;
    using VisualTreeHelper = GuiUtils.VisualTreeHelper;

	/// <summary>
	/// Combo параметр воздействия
	/// </summary>
    public class ExtSelImageComboItem : ExtSelItem
	{
		public static readonly DependencyProperty ValueProperty;
        public static readonly DependencyProperty ValueCollectionProperty;
        /// <summary>
        /// Registered with a default of true.
        /// </summary>
        public static readonly DependencyProperty IsSelectedHeaderVisibleProperty;

        private ComboBoxControl _conditionCombo;
        /// <summary>
        /// Image combo part, cached by OnApplyTemplate; it becomes the target of Right arrow from
        /// the condition combo.
        /// </summary>
        private ComboBoxImage _imageCombo;

        /// <summary>
        /// No default is registered, so Value is null until it is assigned.
        /// </summary>
        public BaseButtonModel Value
        {
            get { return (BaseButtonModel)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public ObservableCollection<BaseButtonModel> ValueCollection
        {
            get { return (ObservableCollection<BaseButtonModel>)GetValue(ValueCollectionProperty); }
            set { SetValue(ValueCollectionProperty, value); }
        }

        public bool IsSelectedHeaderVisible
        {
            get { return (bool)GetValue(IsSelectedHeaderVisibleProperty); }
            set { SetValue(IsSelectedHeaderVisibleProperty, value); }
        }

		/// <summary>
		/// Инициализирует статические поля и свойства класса <see cref="ExtSelImageComboItem" />
		/// </summary>
		static ExtSelImageComboItem()
		{
            // Ties the default style, and so the template with the PART_ controls, to this type.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ExtSelImageComboItem), new FrameworkPropertyMetadata(typeof(ExtSelImageComboItem)));

            ValueProperty = DependencyProperty.Register("Value",
                typeof(BaseButtonModel),
                typeof(ExtSelImageComboItem));

            // No default, so the constructor creates a separate collection for each instance.
            ValueCollectionProperty = DependencyProperty.Register("ValueCollection",
                typeof(ObservableCollection<BaseButtonModel>),
                typeof(ExtSelImageComboItem));

            IsSelectedHeaderVisibleProperty = DependencyProperty.Register("IsSelectedHeaderVisible",
                typeof(bool),
                typeof(ExtSelImageComboItem),
                new FrameworkPropertyMetadata(true));
        }



        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="ExtSelImageComboItem"/>.
        /// </summary>
        /// <param name="data">Данные об объекте выбора.</param>
        public ExtSelImageComboItem(IntPtr data) : base(data)
		{
            // Starts empty; it is filled through AddCommandsGroup, AddCommand or Clear.
            ValueCollection = new ObservableCollection<BaseButtonModel>();

            this.Loaded += ExtSelImageComboItem_Loaded;
            this.Unloaded += ExtSelImageComboItem_Unloaded;
		}

        /// <summary>
        /// вызывается при применении шаблона
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _conditionCombo = this.GetTemplateChild("PART_ConditionCombo") as ComboBoxControl;
            _imageCombo = this.GetTemplateChild("PART_ComboBoxImage") as ComboBoxImage;
        }

        private void ExtSelImageComboItem_Loaded(object sender, RoutedEventArgs e)
        {
            // Reads the template part directly and skips the selection when it is absent.
            var combo = this.GetTemplateChild("PART_ConditionCombo") as ComboBoxControl;
            if (combo != null)
            {
                var converter = new ConditionToStringConverter();
                // The condition is matched by its converted display string; no match gives -1,
                // which means no selection.
                combo.SelectedIndex = combo.Items.IndexOf(converter.Convert(Condition, Condition.GetType(), null, CultureInfo.CurrentCulture));
            }

            var imageCombo = this.GetTemplateChild("PART_ComboBoxImage") as ComboBoxImage;
            if (imageCombo != null)
            {
                // Looks up the Value model object among the combo's items, so Value has to be one
                // of the entries in the list (or equal to one) to appear selected.
                imageCombo.SelectedIndex = imageCombo.Items.IndexOf(Value);
            }

            if (ProductInfo.IsTestMode)
            {
                // For example, a NextUid result of 5 gives "|ExtSelImageComboItem5|".
                this.Uid = "|ExtSelImageComboItem" + this.GetParent<ExtSelGrid>().NextUid() + "|";
            }

            // Removed again in Unloaded, so reloading the row does not stack handlers.
            _conditionCombo.PreviewKeyDown += ConditionCombo_PreviewKeyDown;
        }

        private void ExtSelImageComboItem_Unloaded(object sender, RoutedEventArgs e)
        {
            _conditionCombo.PreviewKeyDown -= ConditionCombo_PreviewKeyDown;
        }

        /// <summary>
        /// Вызывает событие OnMouseLeftButtonDown.
        /// </summary>
        /// <param name="e">Аргументы события</param>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // Giving the row focus on click lets OnKeyDown's IsFocused check pass.
            Focus();
        }

        /// <summary>
        /// Вызывает событие OnKeyDown.
        /// </summary>
        /// <param name="e">Аргументы события</param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            // Ignores keys that arrive while a child combo, rather than the row itself, holds
            // focus.
            if (this.IsFocused)
            {
                switch (e.Key)
                {
                    case Key.Right:
                        _conditionCombo.Focus();
                        e.Handled = true;
                        break;
                    case Key.Up:
                        ExtSelGrid grid = this.GetParent<ExtSelGrid>();

                        if (grid != null)
                        {
                            // Steps back past group rows and entries that are not ExtSelItem. With
                            // Items [A, Group, this] it focuses A. When no earlier row qualifies,
                            // nothing is focused but the key is still marked handled.
                            int index = grid.Items.IndexOf(this);

                            while (index > 0)
                            {
                                index--;
                                ExtSelItem item = grid.Items[index] as ExtSelItem;
                                if (item != null && item.GetItemType() != ExtSelItemTypeEnum.Group)
                                {
                                    item.Focus();
                                    break;
                                }
                            }
                            e.Handled = true;
                        }
                        break;
                    case Key.Down:
                        grid = this.GetParent<ExtSelGrid>();

                        if (grid != null)
                        {
                            // Same scan forwards, bounded by the last index.
                            int index = grid.Items.IndexOf(this);

                            while (index < grid.Items.Count - 1)
                            {
                                index++;
                                ExtSelItem item = grid.Items[index] as ExtSelItem;
                                if (item != null && item.GetItemType() != ExtSelItemTypeEnum.Group)
                                {
                                    item.Focus();
                                    break;
                                }
                            }
                            e.Handled = true;
                        }
                        break;
                }
            }
        }

        private void ConditionCombo_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Handled during the preview phase so the condition combo does not also handle Left
            // and Right.
            switch (e.Key)
            {
                case Key.Left:
                    this.Focus();
                    e.Handled = true;
                    break;
                case Key.Right:
                    _imageCombo.Focus();
                    e.Handled = true;
                    break;
            }
        }

        /// <summary>
        /// Appends each command of the named group in group order, skipping ids with no command
        /// description. A null filter adds them all; otherwise only commands whose RealCommandId,
        /// cast to int, is listed are added. For example, with the filter [3, 7] and commands 3, 5
        /// and 7, commands 3 and 7 are added. An unknown group adds nothing, and existing entries
        /// are kept, so repeated calls can add duplicates.
        /// </summary>
        public void AddCommandsGroup(string commandsGroupId, List<int> filter)
        {
            CommandsGroup grp = ResourcesManager.ResourcesData.GetCommandsGroup(commandsGroupId);
            if (grp != null)
            {
                foreach (var item in grp.Items)
                {
                    var cmd = ResourcesManager.ResourcesData.GetCommand(item);
                    if (cmd != null)
                    {
                        if (filter == null || filter.Contains((int) cmd.RealCommandId))
                        {
                            Add(cmd);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds a single command by id; an unknown id is ignored without error.
        /// </summary>
        public void AddCommand(string commandId)
        {
            var cmd = ResourcesManager.ResourcesData.GetCommand(commandId);
            if (cmd != null)
            {
                Add(cmd);
            }
        }

        /// <summary>
        /// Builds the button from the description. RealCommandId is passed both as is and as an int
        /// to the command parameters, the header goes through localization, and the icon font and
        /// symbol come from the description. A null item is ignored.
        /// </summary>
        private void Add(CommandDescription item)
        {
            if (item != null)
            {
                FontButtonModel btn = new FontButtonModel
                {
                    Command = new PropertyCommandParams(item.RealCommandId, (int) item.RealCommandId),
                    Header = GuiElements.Localization.Provider.Utils.LocText(item.Header, "Braverio"),
                    IconFont = AppFontsFamilyUtil.CreateMonochrome(item),
                    IconSymbol = item.IconSymbol
                };
                ValueCollection.Add(btn);
            }
        }

        /// <summary>
        /// After this call the list holds exactly one blank FontButtonModel, never zero entries.
        /// </summary>
        public void Clear()
        {
            ValueCollection.Clear();
            ValueCollection.Add(new FontButtonModel());
        }

        /// <summary>
        /// Picks the first entry whose command LParam equals commandId and assigns it to Value.
        /// When none matches, Value keeps its previous entry. The image combo's selection is set
        /// from Value in the Loaded handler.
        /// </summary>
        public void SelectValue(int commandId)
        {
            var filter = ValueCollection.Where(n => n.Command.LParam == commandId).FirstOrDefault();
            if (filter != null)
            {
                Value = filter;
            }
        }

        /// <summary>
        /// Возвращает тип
        /// </summary>
        public override ExtSelItemTypeEnum GetItemType()
        {
            // Tells the grid's navigation and other callers that this row is the image-combo kind.
            return ExtSelItemTypeEnum.ComboImage;
        }
    }
}
