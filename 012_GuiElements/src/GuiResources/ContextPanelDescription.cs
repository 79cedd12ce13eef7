/*
 * Describes a context panel as two ordered item lists, top and bottom, which callers can read but
 * change only through these methods. Add puts an item into one list chosen by the enum, Remove
 * takes it out of both, and Clone builds a deep copy through each item's own Clone.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Xml.Serialization;
using GuiUtils.Debug;

namespace GuiResources
{
    /// <summary>
    /// Описание контекстной панели
    /// </summary>
    [Serializable()]
    public class ContextPanelDescription
    {
        public ContextPanelDescription(string id, string appId)
        {
            Id = id;
            AppId = appId;
        }

        public string Id { get; private set; }

        public string AppId { get; private set; }

        private List<ContextPanelItemDescription> _topItems = new List<ContextPanelItemDescription>();
        public IReadOnlyList<ContextPanelItemDescription> TopItems { get { return _topItems; } }

        private List<ContextPanelItemDescription> _bottomItems = new List<ContextPanelItemDescription>();
        public IReadOnlyList<ContextPanelItemDescription> BottomItems { get { return _bottomItems; } }

        #region методы

        /// <summary>
        /// Null items are ignored, and an enum value other than Top or Bottom adds nothing; there
        /// is no duplicate check.
        /// </summary>
        public void Add(ContextPanelItemDescription item, ContextPanelCollectionEnum targetСollection)
        {
            if (item == null)
                return;

            if (targetСollection == ContextPanelCollectionEnum.Top)
            {
                _topItems.Add(item);
                return;
            }

            if (targetСollection == ContextPanelCollectionEnum.Bottom)
            {
                _bottomItems.Add(item);
                return;
            }
        }

        public void Remove(ContextPanelItemDescription item)
        {
            if (item == null)
                return;

            // Trying both lists lets callers remove an item without knowing where it was placed;
            // the shown item classes don't override Equals, so this matches by reference.
            _topItems.Remove(item);
            _bottomItems.Remove(item);
        }

        public void Clear()
        {
            _topItems.Clear();
            _bottomItems.Clear();
        }

        public ContextPanelDescription Clone()
        {
            // Items are copied with the virtual Clone, so subclasses keep their type, and both
            // lists keep their order.
            ContextPanelDescription copy = new ContextPanelDescription(Id, AppId);

            foreach (ContextPanelItemDescription item in TopItems)
            {
                copy.Add(item.Clone(), ContextPanelCollectionEnum.Top);
            }

            foreach (ContextPanelItemDescription item in BottomItems)
            {
                copy.Add(item.Clone(), ContextPanelCollectionEnum.Bottom);
            }
            return copy;
        }
        #endregion
    }
}
