using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace GuiElements.Common
{
    /// <summary>
    /// Обёртка для ObservableCollection, поддерживающая возможность временно прекращать обновление
    /// коллекции (аналогия: BeginUpdate и EndUpdate). Позволяет использовать коллекцию в качестве
    /// ItemsSource для какого-либо ItemsControl.
    /// </summary>
    public class ObservableItemsCollection<T> : ObservableCollection<T>
    {
        #region Механизм приостановки сигналов

        /// <summary>
        /// A counter rather than a flag, so nested suspends need the same number of resumes before
        /// notifications come back.
        /// </summary>
        private uint _isSuspended;

        /// <summary>
        /// Предотвращает возбуждение событий об обновлении коллекции.
        /// </summary>
        public void SuspendNotifications()
        {
            _isSuspended++;
        }
    
        private bool IsSuspended
        {
            get => _isSuspended > 0;
        }

        /// <summary>
        /// Включает обратно сигнализацию.
        /// </summary>
        public void ResumeNotifications()
        {
            // Extra resumes stop at zero instead of wrapping the unsigned counter.
            if (_isSuspended > 0)
            {
                _isSuspended--;
            }
        }

        /// <summary>
        /// Однократно выдает сигнал об изменении коллекции.
        /// </summary>
        public void NotifyCollectionChanged()
        {
            // Calling the base method goes around the suspension check, so a single Reset is
            // raised even while suspended; this is how bindings catch up after a batch of changes.
            base.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Обработка сигнала об изменении свойства.
        /// </summary>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // Count and indexer property changes are suppressed together with collection changes,
            // so bound views see no partial state while suspended.
            if (!IsSuspended)
            {
                base.OnPropertyChanged(e);
            }
        }

        /// <summary>
        /// Обработка сигнала об изменении коллекции.
        /// </summary>
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (!IsSuspended)
            {
                base.OnCollectionChanged(e);
            }
        }

        #endregion
    }
}
