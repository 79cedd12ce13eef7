/*
 * Hosts a list of menu item models inside a popup or another menu surface. On load it takes
 * keyboard focus and gives its items automation UIDs built from a format string. Loaded chooses
 * the focus target, names the items and subscribes Command_Executed, and Unloaded removes that
 * handler. Command_Executed and OnLostKeyboardFocus share the _keepFocus flag. After a checkable
 * item runs its command, the next loss of focus to something that is not an item container is
 * cancelled, and focus goes back to that item.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using GuiElements.Common.Models;
using GuiUtils;
using MenuItem = GuiElements.Common.Models.MenuItem;
using Separator = GuiElements.Common.Models.Separator;

namespace GuiElements.UIControls
{
    /// <summary>
    /// Interaction logic for ListOfMenuItems.xaml
    /// </summary>
 
    internal partial class ListOfMenuItems : MenuBase
    {
        private string _uidFormat;

        /// <summary>
        /// Composite format for generated UIDs, where {0} receives the command, its SParam + LParam
        /// or a running index. Naming happens only on Loaded, so changing this afterwards does not
        /// rename items that already exist.
        /// </summary>
        public string ItemsUidFormat
        {
            get => _uidFormat;
            set
            {
                if (_uidFormat != value)
                {
                    _uidFormat = value;
                }
            }
        }

        /// <summary>
        /// When true, UIDs come from SParam + LParam of each item's command instead of WParam or
        /// the running index.
        /// </summary>
        public bool UidFromLParam { get; set; }

        /// <summary>
        /// Popup whose native window receives focus on Loaded instead of this control; it is null
        /// when the parameterless constructor is used.
        /// </summary>
        private readonly Popup _focusedPopup;
        private RoutedEventHandler _executedHandler;

        public ListOfMenuItems()
        {
            InitializeComponent();
        }

        internal ListOfMenuItems(Popup forcePopupFocus) 
        {
            InitializeComponent();
            _focusedPopup = forcePopupFocus;
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            Loaded += ListOfMenuItems_Loaded;
            Unloaded += ListOfMenuItems_Unloaded;
        }

        /// <summary>
        /// Every item is cast to the MenuItem model, so items of other types throw here. All items
        /// are flagged again on each change, including ones already flagged.
        /// </summary>
        protected override void OnItemsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            foreach (var item in Items)
            {
                ((MenuItem)item).IsNonMainMenuItem = true;
            }
        }

        /// <summary>
        /// Marking the wheel event handled keeps it from bubbling to scrollable ancestors while the
        /// pointer is over the list.
        /// </summary>
        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            e.Handled = true;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            // This applies only when focus is on the list rather than on an item container: Down
            // jumps to the first enabled non-separator item and Up to the last. Otherwise the base
            // menu navigation moves focus.
            if (e.Key == Key.Down)
            {
                if(!(Keyboard.FocusedElement is System.Windows.Controls.MenuItem))
                {
                    var items = Items.Cast<MenuItem>().ToList();
                    var item = items.FirstOrDefault(n => n.IsEnabled && !(n is Separator));
                    if (item != null)
                    {
                        int index = items.IndexOf(item);
                        SetKeyboardFocusOnItemIndex(index);
                        return;
                    }
                }
            }
            else if(e.Key == Key.Up)
            {
                if (!(Keyboard.FocusedElement is System.Windows.Controls.MenuItem))
                {
                    var items = Items.Cast<MenuItem>().ToList();
                    var item = items.LastOrDefault(n => n.IsEnabled && !(n is Separator));
                    if (item != null)
                    {
                        int index = items.IndexOf(item);
                        SetKeyboardFocusOnItemIndex(index);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Set by Command_Executed after a checkable item runs, and cleared by the next focus loss
        /// or by Loaded.
        /// </summary>
        private bool _keepFocus;
        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            var oldFocus = e.OldFocus;
            var oldFocusedItem = oldFocus as System.Windows.Controls.MenuItem;
            // Focus moving between item containers is ordinary navigation, so only focus leaving
            // the items altogether is considered for restoring.
            if(oldFocusedItem != null && !(e.NewFocus is System.Windows.Controls.MenuItem))
            {
                var item = oldFocusedItem.DataContext as MenuItem;
                if (item.CheckStyle == MenuItemStyleEnum.Checkable || item.CheckStyle == MenuItemStyleEnum.IconCheckBox)
                {
                    if (_keepFocus)
                    {
                        _keepFocus = false;
                        // Refocusing is deferred to ContextIdle so it runs after the current focus
                        // change has finished. The flag is cleared first, so focus is restored
                        // only once per command.
                        this.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() =>
                        {
                            Keyboard.Focus(oldFocusedItem);
                        }));

                        e.Handled = true;
                        return;
                    }
                }
            }

            _keepFocus = false;
            base.OnLostKeyboardFocus(e);
        }

        private void ListOfMenuItems_Loaded(object sender, RoutedEventArgs e)
        {
            _keepFocus = false;

            // With a popup, the handle of the window hosting the popup's child is passed to
            // WinAPI.SetFocus. Without one, the list becomes the focused element of its focus
            // scope and takes keyboard focus.
            if (_focusedPopup != null)
            {
                var source = PresentationSource.FromVisual(_focusedPopup.Child) as HwndSource;
                if (source != null)
                {
                    WinAPI.SetFocus(source.Handle);
                }
            }
            else
            {
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), this);
                Keyboard.Focus(this);
            }

            // The index is passed by ref through the whole tree, so items with WParam 0 are
            // numbered consecutively in depth-first order. With format "M{0}", two such items
            // become "M0" and "M1". Top-level items keep an existing ItemUid, but submenu items
            // are always renamed.
            if (!string.IsNullOrEmpty(_uidFormat) && ItemsSource != null)
            {
                int index = 0;

                foreach (MenuItem item in this.ItemsSource)
                {
                    if (string.IsNullOrEmpty(item.ItemUid))
                    {
                        NameMenuItem(item, ref index);
                    }
                    NameSubItems(item, ref index);
                }
            }

            // The delegate is kept in a field so that Unloaded removes the same instance.
            _executedHandler = Command_Executed;
            AddHandler(Property.CommandExecutedEvent, _executedHandler);
        }

        private void ListOfMenuItems_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_executedHandler != null)
            {
                RemoveHandler(Property.CommandExecutedEvent, _executedHandler);
            }
        }

        private void Command_Executed(object sender, RoutedEventArgs e)
        {
            var originalItem = e.OriginalSource as System.Windows.Controls.MenuItem;
            var item = originalItem?.DataContext as MenuItem;
            if (item != null)
            {
                // Only checkable styles keep focus, and the flag stops repeated executions from
                // refocusing while a restore is still pending.
                if (item.CheckStyle == MenuItemStyleEnum.Checkable || item.CheckStyle == MenuItemStyleEnum.IconCheckBox)
                {
                    if (!_keepFocus)
                    {
                        _keepFocus = true;
                        Keyboard.Focus(originalItem);
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing for an index out of range or when that item's container has not been
        /// generated yet.
        /// </summary>
        private void SetKeyboardFocusOnItemIndex(int index)
        {
            if (this.Items.Count > 0 && index >= 0 && index < this.Items.Count)
            {
                if (this.ItemContainerGenerator.ContainerFromIndex(index) is System.Windows.Controls.MenuItem menuItem)
                {
                    Keyboard.Focus(menuItem);
                }
            }
        }

        private void NameMenuItem(MenuItem item, ref int additionalIndex)
        {
            if (item is Separator)
                return;

            // Example: with format "Item_{0}", UidFromLParam false, WParam 0 and additionalIndex
            // 3, the UID is "Item_3" and the index becomes 4. A non-zero WParam formats the
            // command object instead.
            item.ItemUid = UidFromLParam
                ? string.Format(_uidFormat, item.Command.SParam + item.Command.LParam)
                : item.Command.WParam == 0
                    ? string.Format(_uidFormat, additionalIndex++)
                    : string.Format(_uidFormat, item.Command);
        }

        private void NameSubItems(MenuItem rootItem, ref int additionalIndex)
        {
            foreach (MenuItem subItem in rootItem.MenuItems)
            {
                if (subItem is Separator)
                    continue;

                // The control's own Uid is prefixed to the format and any "||" at the join becomes
                // "_". For example, Uid "Menu|" with format "|Sub{0}" gives "Menu_Sub{0}" before
                // formatting. The recursion then names deeper levels with the same shared index.
                subItem.ItemUid = UidFromLParam
                    ? string.Format((Uid + _uidFormat).Replace("||", "_"), subItem.Command.SParam + subItem.Command.LParam)
                    : subItem.Command.WParam == 0
                        ? string.Format((Uid + _uidFormat).Replace("||", "_"), additionalIndex++)
                        : string.Format((Uid + _uidFormat).Replace("||", "_"), subItem.Command);

                NameSubItems(subItem, ref additionalIndex);
            }
        }
    }
}
