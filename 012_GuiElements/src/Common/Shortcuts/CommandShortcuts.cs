/*
 * Holds one command's shortcut record: its default and current key combinations, a system flag and
 * a group name. The string constructor parses both combinations into KeyShortcut objects and
 * passes them to the main constructor. Once a record is system, later assignments to its current
 * combination are ignored.
 */
namespace GuiElements.Common.Shortcuts
{
    internal class CommandShortcuts
    {
        public CommandShortcuts(string id, string defaultShortcut, string currentShortcut, bool isSystem, string group)
            : this(id, new KeyShortcut(defaultShortcut), new KeyShortcut(currentShortcut), isSystem, group)
        {
        }

        public CommandShortcuts(string id, KeyShortcut defaultShortcut, KeyShortcut currentShortcut, bool isSystem, string group)
        {
            Id = id;
            Default = defaultShortcut;
            // Current is assigned while IsSystem is still false, so even a system record keeps
            // this value; setting IsSystem first would make the setter drop it and leave Current
            // null.
            Current = currentShortcut;
            IsSystem = isSystem;
            Group = group;
        }

        public string Id { get; private set; }
        public KeyShortcut Default { get; private set; }

        private KeyShortcut _current;
        public KeyShortcut Current { 
            get => _current;
            set {
                if (!IsSystem) 
                    _current = value; 
            }
        }
 
        public bool IsSystem { get; private set; }
        public string Group { get; private set; }
    }
}
