/*
 * Stores an ordered list of untyped triples, each holding an item type, the item itself and its
 * id, with null-type entries refused. Add appends to the end. Replace overwrites in place, and
 * nothing happens when the index is outside the list.
 */
namespace GuiResources
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;

    /// <summary>
    /// Class that contains thecollection of commands groups, commands, toolbars, and menues.
    /// </summary>
    [Serializable]
    public class DescriptionsCollection
    {
        private readonly List<Tuple<object, object, object>> _items;

        /// <summary>
        /// This returns the live list, so callers can add or change entries directly without the
        /// null and range checks in Add and Replace.
        /// </summary>
        public List<Tuple<object, object, object>> Items => _items;
        
        /// <summary>
        /// Default construtor 
        /// </summary>
        public DescriptionsCollection()
        {
            _items = new List<Tuple<object, object, object>>();
        }

        public void Add(object itemType, object item, string id)
        {
            if (itemType != null)
                _items.Add(new Tuple<object, object, object>(itemType, item, id));
        }

        public void Replace(int index, object itemType, object item, string id)
        {
            // An index equal to Count is refused, so Replace never appends. For example, with 3
            // items only indexes 0 to 2 are accepted.
            if (itemType != null && index >= 0 && index < _items.Count)
                _items[index] = new Tuple<object, object, object>(itemType, item, id);
        }
    }
}
