/*
 * Keeps the state of a file-import dialog as properties that raise INotifyPropertyChanged events,
 * so a view bound to an instance follows each change. Callers fill in the file name, the list of
 * configuration strings, the selected configuration, the captions, the help id and the parent
 * window handle. They then call Show and later Close, which only flip InProcess. Every setter
 * stores and notifies only when the new value differs from the stored one, and all notifications
 * go through NotifyPropertyChanged.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace GuiElements.Dialogs.Models
{
    public class ModelImportModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Only Show and Close change this, because the InProcess setter is private.
        /// </summary>
        private bool _inProcess;
        private string _fileName;
        /// <summary>
        /// Starts at -1. Neither this field nor its setter is ever checked against the number of
        /// items in ConfigurationsCollection.
        /// </summary>
        private int _selectedConfiguration;
        /// <summary>
        /// Created once in the constructor and never replaced, so a binding to
        /// ConfigurationsCollection keeps the same instance. Changes to its items are reported by
        /// the collection itself, not by this model's PropertyChanged.
        /// </summary>
        private ObservableCollection<string> _configurationsCollection;
        private string _title;
        private string _positiveButton;
        private string _cancelButton;
        private int _helpId;
        private IntPtr _parent;

        public event PropertyChangedEventHandler PropertyChanged;

        public ModelImportModel()
        {
            // Strings start as string.Empty rather than null, so a bound view reads "" before the
            // caller assigns them.
            _inProcess = false;
            _fileName = string.Empty;
            _selectedConfiguration = -1;
            _configurationsCollection = new ObservableCollection<string>();
            _title = string.Empty;
            _positiveButton = string.Empty;
            _cancelButton = string.Empty;
            _helpId = -1;
            _parent = IntPtr.Zero;
        }

        public void Show()
        {
            // Calling Show on a model that is already shown raises no event, because the InProcess
            // setter ignores an unchanged value.
            InProcess = true;
        }

        public void Close()
        {
            InProcess = false;
        }

        /// <summary>
        /// [CallerMemberName] fills in the name of the calling property, so a call from the
        /// FileName setter raises "FileName". The null-conditional call does nothing when there are
        /// no subscribers.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public bool InProcess
        {
            get
            {
                return _inProcess;
            }
            private set
            {
                if (value != _inProcess)
                {
                    _inProcess = value;
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary> 
        /// имя файла для загрузки
        /// </summary>
        public string FileName
        {
            get
            {
                return _fileName;
            }
            set
            {
                // The string != operator compares contents, so assigning an equal string raises
                // nothing. Assigning null over the initial empty string counts as a change and is
                // stored.
                if (value != _fileName)
                {
                    _fileName = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public int SelectedConfiguration
        {
            get
            {
                return _selectedConfiguration;
            }
            set
            {
                if (value != _selectedConfiguration)
                {
                    _selectedConfiguration = value;
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// There is no setter, so callers edit the items rather than swap the collection.
        /// </summary>
        public ObservableCollection<string> ConfigurationsCollection
        {
            get
            {
                return _configurationsCollection;
            }
        }

        /// <summary>
        /// заголовок окна
        /// </summary>
        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                if (value != _title)
                {
                    _title = value;
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// надпись позитивной кнопки
        /// </summary>
        public string PositiveButton
        {
            get
            {
                return _positiveButton;
            }
            set
            {
                if (value != _positiveButton)
                {
                    _positiveButton = value;
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// надпись негативной кнопки
        /// </summary>
        public string CancelButton
        {
            get
            {
                return _cancelButton;
            }
            set
            {
                if (value != _cancelButton)
                {
                    _cancelButton = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public int HelpId
        {
            get
            {
                return _helpId;
            }
            set
            {
                if (value != _helpId)
                {
                    _helpId = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public IntPtr Parent
        {
            get
            {
                return _parent;
            }
            // IntPtr compares by handle value, so assigning IntPtr.Zero again after construction
            // raises no event.
            set
            {
                if (value != _parent)
                {
                    _parent = value;
                    NotifyPropertyChanged();
                }
            }
        }
    }
}
