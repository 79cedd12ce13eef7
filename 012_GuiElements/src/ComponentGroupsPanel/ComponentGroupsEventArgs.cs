/*
 * Routed event arguments carrying a group id, which GroupsComboBoxControl raises for selection and
 * header changes.
 */
using System.Windows;

namespace GuiElements.ComponentGroupsPanel
{
    public class ComponentGroupsEventArgs : RoutedEventArgs
    {
        private uint _itemIndex;

        public ComponentGroupsEventArgs(RoutedEvent routedEvent, uint itemIndex)
            : base(routedEvent)
        {
            _itemIndex = itemIndex;
        }

        public uint ItemIndex
        {
            get { return _itemIndex; }
        }
    }
}
