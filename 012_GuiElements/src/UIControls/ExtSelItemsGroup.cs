/*
 * Defines a templated WPF control that acts as a named group of ExtSelItem entries and reports
 * itself through IExtSelItem as the ItemsGroup kind. It carries a native-sized integer handle that
 * it only stores; the handle is set at construction and can be replaced through ItemData. It also
 * holds a member list that starts empty and is filled by callers. GroupName and HeaderVisibility
 * are dependency properties, so they can be bound from the template or styles.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace GuiElements.UIControls
{
    public class ExtSelItemsGroup : Control, IExtSelItem
    {
        public static readonly DependencyProperty GroupNameProperty =
            DependencyProperty.Register("GroupName", typeof(string), typeof(ExtSelItemsGroup),
            new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// Defaults to Visible, so the group header shows unless a caller or style hides it.
        /// </summary>
        public static readonly DependencyProperty HeaderVisibilityProperty =
            DependencyProperty.Register("HeaderVisibility", typeof(Visibility), typeof(ExtSelItemsGroup),
            new UIPropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Points DefaultStyleKey at this type so WPF looks up the theme style registered for
        /// ExtSelItemsGroup instead of using Control's.
        /// </summary>
        static ExtSelItemsGroup()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(ExtSelItemsGroup),
                new FrameworkPropertyMetadata(typeof(ExtSelItemsGroup)));
        }

        /// <summary>
        /// Указатель на данные
        /// </summary>
        protected nint _itemData;

        /// <summary>
        /// Элементы
        /// </summary>
        public List<ExtSelItem> Items { get; private set; }

        /// <summary>
        /// Имя группы
        /// </summary>
        public string GroupName
        {
            get { return (string)GetValue(GroupNameProperty); }
            set { SetValue(GroupNameProperty, value); }
        }

        /// <summary>
        /// Конструктор контрола
        /// </summary>
        public ExtSelItemsGroup(nint data)
        {
            _itemData = data;
            // The setter is private, so this list instance stays the same for the control's
            // lifetime; membership changes by adding to or removing from it.
            Items = new List<ExtSelItem>();
        }

        /// <summary>
        /// Видимость заголовка группы
        /// </summary>
        public Visibility HeaderVisibility
        {
            get { return (Visibility)GetValue(HeaderVisibilityProperty); }
            set { SetValue(HeaderVisibilityProperty, value); }
        }

        /// <summary>
        /// Метод переопределения типа элемента
        /// </summary>
        /// <returns></returns>
        public virtual ExtSelItemTypeEnum GetItemType() => ExtSelItemTypeEnum.ItemsGroup;

        /// <summary>
        /// Указатель на данные
        /// </summary>
        public nint ItemData { get { return _itemData; } set { _itemData = value; } }
    }
}
