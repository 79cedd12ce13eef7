/*
 * Holds a tree's type-filter buttons together with its visibility, enabled flag, search text and a
 * switch for sending filter events. AddFilterType creates one checkable button per tree object
 * type and maps the button back to that type. GetUsedFilterTypes returns the types whose buttons
 * are checked. Clear stores each type's check state before dropping the buttons, so re-adding the
 * same types restores their checks until ClearState forgets them.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.UIControls;

namespace GuiElements.ApplicationModels
{
    public class TreeFilterModel : BaseModel, ISuspendableEvent
    {
        /// <summary>
        /// Buttons exposed through TypeButtons, in the order they were added.
        /// </summary>
        private readonly ObservableCollection<BaseButtonModel> _items;
        /// <summary>
        /// Maps each button created by AddFilterType to its type. Clear empties this map together
        /// with the buttons.
        /// </summary>
        private readonly Dictionary<BaseButtonModel, TreeObjAvatar> _types;
        /// <summary>
        /// The last saved check state per type. It survives Clear and is emptied only by
        /// ClearState.
        /// </summary>
        private readonly Dictionary<TreeObjAvatar, bool> _states;
        private bool _isVisible;
        private bool _isEnabled;
        private string _filterString;
        private bool _isFilterButtonVisible;
        /// <summary>
        /// Stored inverted. EventsAllowed and IsEnableEvent both return its negation.
        /// </summary>
        private bool _disableSendEvent;

        /// Нужно, чтобы пока не докручен механизм подключения кнопок в других плагинах в разработке
        /// также чтобы фильтр был системный, то будем принудительно на все панели для кнопок выставлять - черно-белый
        /// стрелка синяя не требуется, только точка
        public bool ForceMonochrome { get; } = true;

        public TreeFilterModel()
        {
            _isVisible = true;
            _isEnabled = false;
            _disableSendEvent = false;
            _filterString = string.Empty;
            _isFilterButtonVisible = true;
            _items = new ObservableCollection<BaseButtonModel>();
            _types = new Dictionary<BaseButtonModel, TreeObjAvatar>();
            _states = new Dictionary<TreeObjAvatar, bool>();
        }

        public ObservableCollection<BaseButtonModel> TypeButtons => _items;

        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                if (value == _isVisible)
                    return;

                _isVisible = value;
                NotifyPropertyChanged(nameof(IsVisible));
            }
        }

        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                if (value == _isEnabled)
                    return;

                _isEnabled = value;
                NotifyPropertyChanged(nameof(IsEnabled));
            }
        }

        public string FilterString
        {
            get => _filterString;
            set
            {
                if (value == _filterString)
                    return;

                _filterString = value;
                NotifyPropertyChanged(nameof(FilterString));
            }
        }

        public bool IsFilterButtonVisible
        {
            get => _isFilterButtonVisible;
            set
            {
                if (value == _isFilterButtonVisible)
                    return;

                _isFilterButtonVisible = value;
                NotifyPropertyChanged(nameof(IsFilterButtonVisible));
            }
        }

        /// <summary>
        /// Признак разрешения отсылки событий об изменении фильтра
        /// </summary>
        public bool EventsAllowed
        {
            get => !_disableSendEvent;
            set
            {
                // Returns early when the requested state already holds. Example: EventsAllowed =
                // true with _disableSendEvent already false raises no notification.
                if (_disableSendEvent == !value)
                    return;

                _disableSendEvent = !value;
                NotifyPropertyChanged(nameof(EventsAllowed));
            }
        }

        /// <summary>
        /// Приостановить отсылку событий об измнении фильтра
        /// </summary>
        public void DisableEvent()
        {
            EventsAllowed = false;
        }

        /// <summary>
        /// Разрешить отсылку событий об изменении фильтра
        /// </summary>
        public void EnableEvent()
        {
            EventsAllowed = true;
        }

        /// <summary>
        /// Проверяет можно ли отсылать события
        /// </summary>
        /// <returns></returns>
        public bool IsEnableEvent()
        {
            return !_disableSendEvent;
        }

        /// <summary>
        /// The Uid takes the map's count before the new button is added. The first button gets
        /// FilterButton0 and the next FilterButton1, and numbering starts again at 0 after Clear.
        /// The same type may be added twice, giving two buttons for it.
        /// </summary>
        public BaseButtonModel AddFilterType(TreeObjAvatar type, string typeName, string icon)
        {
            var model = new FontButtonModel
            {
                Header = typeName,
                ButtonType = ButtonTypeEnum.Check,
                IconSymbol = icon,
                IsChecked = false,
                Command = null,
                Uid = $"FilterButton{_types.Count}",
            };
            TypeButtons.Add(model);
            _types.Add(model, type);

            // Restores the check state that Clear saved for this type, if there is one. Otherwise
            // the button stays unchecked.
            if (_states.ContainsKey(type))
            {
                model.IsChecked = _states[type];
            }

            return model;
        }

        /// <summary>
        /// TypeButtons is public, so buttons can be added to it without a type mapping. The
        /// ContainsKey check skips such buttons even if they are checked.
        /// </summary>
        public IEnumerable<Tuple<TreeObjAvatar, string>> GetUsedFilterTypes()
        {
            var types = new List<Tuple<TreeObjAvatar, string>>();
            foreach (var buttonModel in TypeButtons)
            {
                if (buttonModel.IsChecked && _types.ContainsKey(buttonModel))
                {
                    types.Add(new Tuple<TreeObjAvatar, string>(_types[buttonModel], buttonModel.Header));
                }
            }

            return types;
        }

        public void Clear()
        {
            // Must run before _types is cleared, because the button-to-type map is the only source
            // for the states being saved.
            SaveState();

            TypeButtons.Clear();
            _types.Clear();
        }

        public void ClearState()
        {
            _states.Clear();
        }

        private void SaveState()
        {
            foreach (var kv in _types)
            {
                // Overwrites any earlier saved state for the type, so each type keeps only its
                // latest value.
                _states[kv.Value] = kv.Key.IsChecked;
            }
        }
    }
}
