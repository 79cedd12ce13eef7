/*
 * Base model for every context panel item. It holds the description the item was built from, a
 * drag-and-drop highlight flag and a visibility rule that subclasses can override.
 */
using System.Windows;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiResources;

namespace GuiElements.ContextPanel
{
    public abstract class ContextPanelItemModel : StateAwareModel
    {
        /// <summary>
        /// Backing field for IsDragDropHighlight. Only setting the property raises the change
        /// notification.
        /// </summary>
        public bool _isDragDropHighlight = false;

        public ContextPanelItemDescription ItemDescription
        {
            get;
            set;
        }

        public bool IsDragDropHighlight
        {
            get
            {
                return _isDragDropHighlight;
            }
            set
            {
                if (_isDragDropHighlight != value)
                {
                    _isDragDropHighlight = value;
                    NotifyPropertyChanged("IsDragDropHighlight");
                }
            }
        }

        public virtual bool IsVisible
        {
            get { return IsEnabled && Visibility == Visibility.Visible; }
        }
    }
}
