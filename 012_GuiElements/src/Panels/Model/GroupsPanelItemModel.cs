/*
 * Base model for one item in a grouped panel. It holds header and sub-header text, a header menu,
 * visibility, enabled and read-only flags, hyperlink data, a background and an event-sending
 * switch, and raises change notifications through BaseModel so bound views refresh. Most setters
 * notify only when the value actually changes, but IsVisible and HyperLinkCommand notify on every
 * write. Derived models react to their own property changes by overriding ModelPropertyChanged,
 * which the constructor wires to PropertyChanged. Some flags cascade: IsReadOnly sets both header
 * and control read-only, and a switched-off sub-header keeps its text aside until it is shown
 * again.
 */
using System.Collections.ObjectModel;
using GuiElements.Commands;
using GuiElements.Common.Models;
using GuiElements.ApplicationModels;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;

namespace GuiElements.Panels.Model
{
    ///
    /// Базовый класс для модели элемента панели отображения в режиме с группами.
    ///
    public abstract class GroupsPanelItemModel : BaseModel
    {
        private uint _id;
        private string _header;
        private Visibility _headerVisibility;
        private string _subHeader;
        private bool _isSubHeaderDisplayed;
        /// <summary>
        /// Holds the sub-header text while IsSubHeaderDisplayed is false, so it can be restored
        /// when the sub-header is shown again.
        /// </summary>
        private string _hiddenSubHeader;
        /// <summary>
        /// Created once in the constructor and never replaced, so the CollectionChanged
        /// subscription made there stays valid for the item's lifetime.
        /// </summary>
        private readonly ObservableCollection<MenuItem> _headerMenu;
        private bool _isHyperlink;
        private CommandParams _hyperLinkCommand;
        private Visibility _visibility;
        private bool _isVisible;
        private SolidColorBrush _background;
        private bool _isEnabled;
        private bool _isReadOnly;
        /// <summary>
        /// Stored inverted: the default false means events are allowed until DisableEvent is called
        /// or EventsAllowed is set to false.
        /// </summary>
        private bool _disableSendEvent;
        private bool _isControlReadOnly;
        private bool _isHeaderReadOnly;
        private bool _isCopyingProperty;

        ///
        /// Конструктор.
        ///
        protected GroupsPanelItemModel()
        {
            _header = string.Empty;
            _subHeader = null;
            _isSubHeaderDisplayed = true;
            _isHyperlink = false;
            _headerMenu = new ObservableCollection<MenuItem>();
            // Any add, remove or reset in the header menu re-announces HeaderMenuItemsCount, which
            // is computed and has no setter of its own.
            _headerMenu.CollectionChanged += HeaderMenu_CollectionChanged;
            // Each instance starts with its own transparent brush rather than null.
            _background = new SolidColorBrush(Colors.Transparent);
            // _isEnabled starts true while the other bool flags start false; HeaderVisibility and
            // Visibility start at the enum default, Visible.
            _isEnabled = true;
            // Routes every property notification of this instance to the virtual
            // ModelPropertyChanged, which derived models override to react to their own changes;
            // the base handler does nothing.
            PropertyChanged += ModelPropertyChanged;
        }

        #region Properties

        ///
        /// Получить или задать код для вызова справки о данном управляющем элементе.
        ///
        public virtual uint Id
        {
            get => _id;
            set
            {
                if (value != _id)
                {
                    _id = value;
                    NotifyPropertyChanged(nameof(Id));
                }
            }
        }

        ///
        /// Получить или задать заголовок окна.
        ///
        public virtual string Header
        {
            get => _header;
            set
            {
                if (value != _header)
                {
                    _header = value;
                    NotifyPropertyChanged(nameof(Header));
                }
            }
        }

        ///
        /// Получить или задать видимость заголовка.
        ///
        public Visibility HeaderVisibility
        {
            get => _headerVisibility;
            set
            {
                if (value != _headerVisibility)
                {
                    _headerVisibility = value;
                    NotifyPropertyChanged(nameof(HeaderVisibility));
                }
            }
        }
        
        ///
        /// Получить или задать текст вспомогательной строки.
        ///
        public string SubHeader
        {
            get => _subHeader;
            set
            {
                // While the sub-header is switched off, writes are parked in _hiddenSubHeader
                // without a notification, and the getter keeps returning null.
                if (_isSubHeaderDisplayed)
                {
                    if (value != _subHeader)
                    {
                        _subHeader = value;
                        NotifyPropertyChanged(nameof(SubHeader));
                    }
                }
                else
                {
                    _hiddenSubHeader = value;
                }
            }
        }

        ///
        /// Получить или задать видимость вспомогательной строки.
        ///
        public bool IsSubHeaderDisplayed
        {
            get => _isSubHeaderDisplayed;
            set
            {
                if (value != _isSubHeaderDisplayed)
                {
                    // Order matters in both branches because SubHeader's setter checks the flag.
                    // When showing, the flag is set first so that restoring _hiddenSubHeader goes
                    // through the visible branch and notifies. When hiding, the text is saved and
                    // null is written while the flag is still true, so the view is actually
                    // cleared. Example: with SubHeader 'A', hide it, set SubHeader to 'B', then
                    // show it: the view shows 'B'.
                    if (value)
                    {
                        _isSubHeaderDisplayed = true;
                        SubHeader = _hiddenSubHeader;
                    }
                    else
                    {
                        _hiddenSubHeader = _subHeader;
                        SubHeader = null;
                        _isSubHeaderDisplayed = false;
                    }
                }
            }
        }

        ///
        /// Получить или задать признак того, что этот элемент последний с видимым заголовком в своей группе
        ///
        public bool IsLastWithHeader { get; set; } = false;

        ///
        /// Получить или задать признак отображения значения как гиперссылки
        ///
        public bool IsHyperlink
        {
            get => _isHyperlink;
            set
            {
                if (value != _isHyperlink)
                {
                    _isHyperlink = value;
                    NotifyPropertyChanged("IsHyperlink");
                }
            }
        }

        ///
        /// Получить или задать указатель на команду для вызова гиперссылки
        ///
        public CommandParams HyperLinkCommand
        {
            get => _hyperLinkCommand;
            set
            {
                // Notifies on every assignment, even of the same command.
                _hyperLinkCommand = value;
                NotifyPropertyChanged("HyperLinkCommand");
            }
        }

        ///
        /// Получить или задать коллекцию пунктов меню.
        ///
        public ObservableCollection<MenuItem> HeaderMenu => _headerMenu;

        ///
        /// Получить или задать количество пунктов в меню заголовка.
        ///
        public int HeaderMenuItemsCount => HeaderMenu.Count;
        
        ///
        /// Получить или задать видимость.
        ///
        public virtual Visibility Visibility
        {
            get => _visibility;
            set
            {
                if (value != _visibility)
                {
                    _visibility = value;
                    NotifyPropertyChanged("Visibility");
                }
            }
        }

        ///
        /// Получить или задать признак того, что этот элемент виден.
        /// Имеется в виду что даже если его Visibility в состоянии Visible
        /// то может быть, что его IsVisible = false - это значит что его видимость была обусловлена с помечанием его в модели данных
        /// горячей клавишей или другим способом
        ///
        public virtual bool IsVisible
        {
            get => _isVisible;
            set
            {
                // No equality check here: every write, including the same value, raises IsVisible.
                _isVisible = value;
                NotifyPropertyChanged("IsVisible");
            }
        }

        ///
        /// Получить или задать признак доступности.
        ///
        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                if (value != _isEnabled)
                {
                    _isEnabled = value;
                    NotifyPropertyChanged("IsEnabled");
                    // IsAdornerAllowed is computed from IsEnabled, so it has to be re-announced
                    // here for bindings to see the new value.
                    NotifyPropertyChanged("IsAdornerAllowed");
                }
            }
        }

        ///
        /// Получить или задать признак только для чтения.
        ///
        public bool IsReadOnly
        {
            get => _isReadOnly;
            set
            {
                if (value != _isReadOnly)
                {
                    _isReadOnly = value;
                    // Read-only cascades to both IsHeaderReadOnly and IsControlReadOnly, and their
                    // notifications fire before IsReadOnly's own. Either flag can still be set
                    // separately afterwards, and only a real change of IsReadOnly cascades.
                    IsHeaderReadOnly = _isReadOnly;
                    IsControlReadOnly = _isReadOnly;
                    NotifyPropertyChanged("IsReadOnly");
                }

            }
        }

        /// <summary>
        /// Read-only state of the header part alone; IsReadOnly sets it together with
        /// IsControlReadOnly.
        /// </summary>
        public bool IsHeaderReadOnly
        {
            get => _isHeaderReadOnly;
            set
            {
                if (value != _isHeaderReadOnly)
                {
                    _isHeaderReadOnly = value;
                    NotifyPropertyChanged("IsHeaderReadOnly");
                }
            }
        }
        /// <summary>
        /// Also re-announces IsAdornerAllowed, so bindings re-read it after this flag changes; the
        /// base getter reads only IsEnabled, but the property is virtual.
        /// </summary>
        public bool IsControlReadOnly
        {
            get => _isControlReadOnly;
            set
            {
                if (value != _isControlReadOnly)
                {
                    _isControlReadOnly = value;
                    NotifyPropertyChanged("IsControlReadOnly");
                    NotifyPropertyChanged("IsAdornerAllowed");
                }
            }
        }

        /// <summary>
        /// Computed only; change notifications for it come from the IsEnabled and IsControlReadOnly
        /// setters.
        /// </summary>
        public virtual bool IsAdornerAllowed
        {
            get => IsEnabled;
        }

        ///
        /// Цвет фона.
        ///
        public SolidColorBrush Background
        {
            get => _background;
            set
            {
                // Compared by reference: assigning a different brush object with the same color
                // still notifies, while changing the current brush in place does not.
                if (!ReferenceEquals(value, _background))
                {
                    _background = value;
                    NotifyPropertyChanged("Background");
                }
            }
        }

        ///
        /// Получить или задать режим копирования.
        ///
        public bool IsCopyingProperty
        {
            get => _isCopyingProperty;
            set
            {
                if (value != _isCopyingProperty)
                {
                    _isCopyingProperty = value;
                    NotifyPropertyChanged("IsCopyingProperty");
                }
            }
        }

        ///
        /// Получить или задать признак разрешения событий.
        ///
        public bool EventsAllowed
        {
            // Reads the inverted _disableSendEvent; DisableEvent, EnableEvent and IsEnableEvent
            // are shorthands over the same field.
            get => !_disableSendEvent;
            set
            {
                if (_disableSendEvent != !value)
                {
                    _disableSendEvent = !value;
                    NotifyPropertyChanged("EventsAllowed");
                }
            }
        }

        ///
        /// Получить или задать признак, требуется ли перехват события ввода/вывода указателя мыши над окном.
        ///
        public bool NeedMouseEnterLeaveMessage { get; set; }

        #endregion

        #region Methods
        ///
        /// Спрятать/открыть
        ///
        public virtual void SetVisibility(bool visibility)
        {
            // true maps to Visible and false to Collapsed, so a hidden item gives up its layout
            // space; this method never produces Hidden.
            if (visibility)
            {
                Visibility = Visibility.Visible;
            }
            else
            {
                Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Does nothing in the base class; being virtual, it lets a derived model apply
        /// UISysOptions.
        /// </summary>
        public virtual void ApplySysOptions(UISysOptions options)
        {
        }
        
        /// <summary>
        /// Called for every PropertyChanged of this instance through the constructor subscription;
        /// empty here.
        /// </summary>
        protected virtual void ModelPropertyChanged(object sender, PropertyChangedEventArgs e) {  }

        private void HeaderMenu_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Fires for every collection change, so a binding to the computed count re-reads
            // HeaderMenu.Count.
            NotifyPropertyChanged("HeaderMenuItemsCount");
        }

        ///
        /// Запретить события.
        ///
        public void DisableEvent()
        {
            EventsAllowed = false;
        }

        ///
        /// Разрешить события.
        ///
        public void EnableEvent()
        {
            EventsAllowed = true;
        }

        ///
        /// Проверить, разрешены события.
        ///
        public bool IsEnableEvent()
        {
            // Gives the same result as the EventsAllowed getter.
            return !_disableSendEvent;
        }
        #endregion
    }
}
