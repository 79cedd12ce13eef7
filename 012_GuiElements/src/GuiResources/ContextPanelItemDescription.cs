/*
 * Describes one context panel item. Id, application id, type and default flag are fixed at
 * construction, while visibility and header can change. The combo-state button subclass adds an
 * ordered list of string ids. Clone is virtual so that copying through a base reference keeps the
 * subclass and its data.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace GuiResources
{
    /// <summary>
    /// Описание элемента контекстной панели
    /// </summary>
    [Serializable()]
    public class ContextPanelItemDescription
    {
        public ContextPanelItemDescription(string id, string appId, bool isDefault, ContextPanelItemTypeEnum type = ContextPanelItemTypeEnum.Button)
        {
            Id = id;
            AppId = appId;
            Type = type;
            IsDefault = isDefault;
        }

        /// <summary>
        /// Возвращает ID описания
        /// </summary>
        public string Id { get; private set; }

        public string AppId { get; private set; }

        /// <summary>
        /// New items start visible with an empty header.
        /// </summary>
        public bool IsVisible { get; set; } = true;

        public string Header { get; set; } = string.Empty;

        public ContextPanelItemTypeEnum Type { get; private set; }

        public bool IsDefault { get; private set; }

        public virtual ContextPanelItemDescription Clone()
        {
            // Only the constructor values and the two settable properties are copied, so a
            // subclass with more state must override Clone.
            ContextPanelItemDescription copy = new ContextPanelItemDescription(Id, AppId, IsDefault, Type);
            copy.IsVisible = IsVisible;
            copy.Header = Header;
            
            return copy;
        }              
    }

    [Serializable()]
    public class ContextPanelComboStateButtonDescription : ContextPanelItemDescription
    {
        /// <summary>
        /// Unlike the base constructor, the type must be given here.
        /// </summary>
        public ContextPanelComboStateButtonDescription(string id, string appId, bool isDefault, ContextPanelItemTypeEnum type) :
            base (id, appId, isDefault, type)
        { }

        #region методы
        private List<string> _items = new List<string>();
        /// <summary>
        /// Items returns the live list, so callers can change it directly; Add accepts duplicates.
        /// </summary>
        public List<string> Items { get { return _items; } }

        public void Add(string id)
        {
            _items.Add(id);
        }
        #endregion

        public override ContextPanelItemDescription Clone()
        {
            var copy = new ContextPanelComboStateButtonDescription(Id, AppId, IsDefault, Type);
            copy.IsVisible = IsVisible;
            copy.Header = Header;

            // The ids go into the copy's own new list, so changing one list doesn't change the
            // other.
            foreach (string item in _items)
                copy.Add(item);

            return copy;
        }
    }
}
