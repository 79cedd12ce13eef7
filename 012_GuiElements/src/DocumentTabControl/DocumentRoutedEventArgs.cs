using System;
using System.Windows;

namespace GuiElements.DocumentTabControl
{
    /// <summary>Аргументы, передаваемые при срабатывании события вкладки документа.</summary>
    internal class DocumentRoutedEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// Set only in the constructor and exposed read-only, so every handler along the route sees
        /// the same identifier.
        /// </summary>
        private Int32 _docId;
        /// <summary>Конструктор.</summary>
        /// <param name="routedEvent">Событие.</param>
        /// <param name="docId">Идентификатор документа.</param>
        public DocumentRoutedEventArgs(RoutedEvent routedEvent, Int32 docId)
            : base(routedEvent)
        {
            _docId = docId;
        }

        /// <summary>Идентификатор документа.</summary>
        public Int32 DocID { get { return _docId; } }
    }
}
