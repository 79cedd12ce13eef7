/*
 * Tracks the state of a print progress display as bindable properties: the document, output device
 * and port, the current page and page count, an indeterminate flag, a title, help id and parent
 * handle. Show and Close toggle InProcess, and SetProgress moves the current page through the
 * PageNumber setter. Each setter raises PropertyChanged through NotifyPropertyChanged only when
 * the value actually changes. The two page counters also refuse negative values.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace GuiElements.Dialogs.Models
{
    public class PrintProgressModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Only Show and Close change this, because the InProcess setter is private.
        /// </summary>
        private bool _inProcess;
        private bool _isIndeterminate;
        private string _document;
        private string _outputDevice;
        private string _outputPort;
        /// <summary>
        /// The page number and page count both start at 0 and stay non-negative, because their
        /// setters drop negative input.
        /// </summary>
        private int _pageNumber;
        private int _pagesCount;
        private string _title;
        /// <summary>
        /// Starts at -1 and stays there until a caller assigns it.
        /// </summary>
        private int _helpId;
        private IntPtr _parent;

        public event PropertyChangedEventHandler PropertyChanged;

        public PrintProgressModel()
        {
            _inProcess = false;
            _isIndeterminate = false;
            _document = String.Empty;
            _outputDevice = String.Empty;
            _outputPort = String.Empty;
            _pageNumber = 0;
            _pagesCount = 0;
            _title = String.Empty;
            _helpId = -1;
            _parent = IntPtr.Zero;
        }

        public void Show()
        {
            InProcess = true;
        }

        public void Close()
        {
            // Close on a model that was never shown raises nothing, because InProcess is already
            // false.
            InProcess = false;
        }

        /// <summary>
        /// Sets the current page number to the progress bar
        /// </summary>
        /// <param name="page">Page number</param>
        public void SetProgress(int page)
        {
            PageNumber = page;
        }

        /// <summary>
        /// [CallerMemberName] supplies the calling property's name, for example "PageNumber" when
        /// called from that setter. With no subscribers, the null-conditional call does nothing.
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

        public bool IsIndeterminate
        {
            get
            {
                return _isIndeterminate;
            }
            set
            {
                // Changing the indeterminate flag leaves PageNumber and PagesCount as they are.
                if (value != _isIndeterminate)
                {
                    _isIndeterminate = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public string Document
        {
            get
            {
                return _document;
            }
            set
            {
                if (value != _document)
                {
                    _document = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public string OutputDevice
        {
            get
            {
                return _outputDevice;
            }
            set
            {
                if (value != _outputDevice)
                {
                    _outputDevice = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public string OutputPort
        {
            get
            {
                return _outputPort;
            }
            set
            {
                if (value != _outputPort)
                {
                    _outputPort = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public int PageNumber
        {
            get
            {
                return _pageNumber;
            }
            set
            {
                // Negative input is dropped silently instead of throwing. With PageNumber at 3,
                // assigning -2 keeps 3 and fires no event.
                if (value != _pageNumber && value >= 0)
                {
                    _pageNumber = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public int PagesCount
        {
            get
            {
                return _pagesCount;
            }
            set
            {
                // Follows the same rule as PageNumber. Nothing keeps PagesCount at or above
                // PageNumber, so the two can be set in either order.
                if (value != _pagesCount && value >= 0)
                {
                    _pagesCount = value;
                    NotifyPropertyChanged();
                }
            }
        }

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
            set
            {
                // Handles compare by value, so reassigning the same window handle raises nothing.
                if (value != _parent)
                {
                    _parent = value;
                    NotifyPropertyChanged();
                }
            }
        }
    }
}
