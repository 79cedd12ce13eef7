/*
 * Base control for filter rows. It carries the shared PropertyName, GroupName, Condition and
 * ConditionCollection plus an IntPtr handle, and it turns changes of Condition and of a subclass's
 * Value property into bubbling routed events. Changes are announced only once the control is
 * loaded, so an ancestor can listen for ValueChanged and ConditionChanged without hearing the
 * initial setup.
 */
using System.Windows;
using System.Collections.ObjectModel;

namespace GuiElements.UIControls
{
    /// <summary>
    /// Base row of the search filter. Subclasses supply Value, the item type and the string value.
    /// This base reports Empty, and Up/Down navigation in the rows skips any row whose GetItemType
    /// is Group.
    /// </summary>
    public class ExtSelItem : System.Windows.Controls.Control, IExtSelItem
    {
        /// <summary>
        /// Both events bubble, so one handler on an ancestor receives them from every row.
        /// </summary>
        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ExtSelItem));
        public static readonly RoutedEvent ConditionChangedEvent = EventManager.RegisterRoutedEvent("ConditionChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ExtSelItem));

        public event RoutedEventHandler ValueChanged
        {
            add { this.AddHandler(ValueChangedEvent, value); }
            remove { this.RemoveHandler(ValueChangedEvent, value); }
        }

        public event RoutedEventHandler ConditionChanged
        {
            add { this.AddHandler(ConditionChangedEvent, value); }
            remove { this.RemoveHandler(ConditionChangedEvent, value); }
        }

        public static readonly DependencyProperty PropertyNameProperty =
            DependencyProperty.Register("PropertyName", typeof(string), typeof(ExtSelItem), new UIPropertyMetadata(string.Empty));

        public string PropertyName
        {
            get { return (string)GetValue(PropertyNameProperty); }
            set { SetValue(PropertyNameProperty, value); }
        }

        /// <summary>
        /// A row that is not assigned to a group reports the text NoGroup.
        /// </summary>
        public static readonly DependencyProperty GroupNameProperty =
            DependencyProperty.Register("GroupName", typeof(string), typeof(ExtSelItem), new UIPropertyMetadata("NoGroup"));

        public string GroupName
        {
            get { return (string)GetValue(GroupNameProperty); }
            set { SetValue(GroupNameProperty, value); }
        }

        public static readonly DependencyProperty ConditionProperty =
            DependencyProperty.Register("Condition", typeof(ConditionEnum), typeof(ExtSelItem), new UIPropertyMetadata(ConditionEnum.NoCondition));

        public ConditionEnum Condition
        {
            get { return (ConditionEnum)GetValue(ConditionProperty); }
            set { SetValue(ConditionProperty, value); }
        }

        /// <summary>
        /// No default is registered; the constructor gives each row its own collection, which
        /// starts empty.
        /// </summary>
        public static readonly DependencyProperty ConditionCollectionProperty =
            DependencyProperty.Register("ConditionCollection", typeof(ObservableCollection<ConditionEnum>), typeof(ExtSelItem));

        public ObservableCollection<ConditionEnum> ConditionCollection
        {
            get { return (ObservableCollection<ConditionEnum>)GetValue(ConditionCollectionProperty); }
            set { SetValue(ConditionCollectionProperty, value); }
        }

        static ExtSelItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(ExtSelItem),
                new FrameworkPropertyMetadata(
                    typeof(ExtSelItem)));
        }

        /// <summary>
        /// Handle passed in at construction; this class only stores it and returns it.
        /// </summary>
        protected System.IntPtr _itemData;

        public ExtSelItem(System.IntPtr data)
        {
            ConditionCollection = new ObservableCollection<ConditionEnum>();
            ItemData = data;
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // Skips events for assignments made before the row is loaded, such as initial values
            // set from outside.
            if (IsLoaded)
            {
                switch (e.Property.Name)
                {
                    // Matched by name, so the Value properties that the subclasses register under
                    // the name Value raise ValueChanged without the base knowing their types.
                    case "Value":
                        RaiseEvent(new RoutedEventArgs(ValueChangedEvent, this));
                        break;
                    case "Condition":
                        RaiseEvent(new RoutedEventArgs(ConditionChangedEvent, this));
                        break;
                }
            }
        }

        /// <summary>
        /// Empty marks a row that has no item type of its own.
        /// </summary>
        public virtual ExtSelItemTypeEnum GetItemType()
        {
            return ExtSelItemTypeEnum.Empty;
        }

        public System.IntPtr ItemData
        {
            get { return _itemData; }
            set { _itemData = value; }
        }

        /// <summary>
        /// The subclasses shown return their Value text; the base returns null.
        /// </summary>
        public virtual string GetStringValue()
        {
            return null;
        }
    }
}
