/*
 * Models a link-to-object field: a text value, a placeholder, state flags and a drop-down of
 * previously offered values without duplicates. ValueText and ValuesListSelectedIndex keep each
 * other consistent: choosing an index sets the text, and setting the text finds its index in the
 * list or -1. Changes to the list re-raise the derived menu and size properties. SuspendModel and
 * ResumeModel bracket bulk updates and announce the list once at the end.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.Commands;
using GuiElements.Localization.Provider;
using GuiElements.Properties;

namespace GuiElements.Panels.Model
{
    public class ParameterLinkSelectorModel :
        ParameterControlModel
    {
        private string _valueText;
        private string _placeholderText;
        private bool _isMissing;
        private bool _isLinkContent;
        private bool _isCleanable = true;
        private int _valuesListSelectedIndex;
        private readonly ObservableItemsCollection<string> _valuesListMenuItems;
        private ReadinessState _state;

        public ParameterLinkSelectorModel()
        {
            _placeholderText = Localization.Provider.Utils.LocText(Resources.String_Object, "Braverio");
            _valuesListMenuItems = new ObservableItemsCollection<string>();
            _valuesListMenuItems.CollectionChanged += ValuesList_CollectionChanged;
            _state = ReadinessState.NotRequired;
        }

        /// <summary>
        /// Null is stored as an empty string. The index is written to the field directly rather
        /// than through ValuesListSelectedIndex, whose setter would set ValueText again.
        /// </summary>
        public string ValueText
        {
            get => _valueText;
            set
            {
                value = value ?? string.Empty;

                if (value != _valueText)
                {
                    _valueText = value;

                    int index = -1;
                    if (_valuesListMenuItems.Contains(_valueText))
                    {
                        index = _valuesListMenuItems.IndexOf(_valueText);
                    }

                    if (_valuesListSelectedIndex != index)
                    {
                        _valuesListSelectedIndex = index;
                        NotifyPropertyChanged(nameof(ValuesListSelectedIndex));
                    }

                    NotifyPropertyChanged(nameof(ValueText));
                }
            }
        }

        public string PlaceholderText
        {
            get => _placeholderText;
            set
            {
                if (_placeholderText != value)
                {
                    _placeholderText = value;
                    NotifyPropertyChanged(nameof(PlaceholderText));
                }
            }
        }

        public bool IsMissing
        {
            get => _isMissing;
            set
            {
                if (_isMissing != value)
                {
                    _isMissing = value;
                    NotifyPropertyChanged(nameof(IsMissing));
                }
            }
        }

        public bool IsLinkContent
        {
            get => _isLinkContent;
            set
            {
                    if (_isLinkContent != value)
                    {
                        _isLinkContent = value;
                        NotifyPropertyChanged(nameof(IsLinkContent));
                    }
            }
        }

        public bool IsCleanable
        {
            get => _isCleanable;
            set
            {
                if(_isCleanable != value)
                {
                    _isCleanable = value;
                    NotifyPropertyChanged(nameof(IsCleanable));
                }
            }
        }

        /// <summary>
        /// Example: with ["a","b","c"], setting 2 sets ValueText to "c", and its setter finds index
        /// 2, so nothing extra fires. Setting 5 clears ValueText; if the text was not already
        /// empty, that setter finds no match and pulls the index back to -1.
        /// </summary>
        public int ValuesListSelectedIndex
        {
            get => _valuesListSelectedIndex;
            set
            {
                if (value != _valuesListSelectedIndex)
                {
                    _valuesListSelectedIndex = value;

                    if (value >= 0 && _valuesListMenuItems.Count > 0 && value < _valuesListMenuItems.Count)
                    {
                        ValueText = _valuesListMenuItems.ElementAt(value);
                    }
                    else
                    {
                        ValueText = string.Empty;
                    }

                    NotifyPropertyChanged(nameof(ValuesListSelectedIndex));
                }
            }
        }

        /// <summary>
        /// A fresh array is built on each read, with commands numbered from 1 in list order.
        /// </summary>
        public IEnumerable<object> ValuesListMenuItems =>
            _valuesListMenuItems.Select((n, i) => new MenuItemSelectableModel
                {
                    Header = n.ToString(),
                    Command = new WmCommandParams((uint)(i + 1))
                })
                .ToArray();

        public int ValuesListSize => _valuesListMenuItems.Count;

        public override void ClearValue()
        {
            ValueText = null;
        }

        /// <summary>
        /// The value is cast to string, so callers must pass a string; an entry already in the list
        /// is ignored.
        /// </summary>
        public void AddToValuesList(object value)
        {
            if (!_valuesListMenuItems.Contains((string)value))
            {
                _valuesListMenuItems.Add((string)value);
            }
        }

        /// <summary>
        /// Resetting the index also clears ValueText, unless the index was already -1.
        /// </summary>
        public void ClearValuesList()
        {
            _valuesListMenuItems.Clear();
            ValuesListSelectedIndex = -1;
        }

        public override void SuspendModel()
        {
            base.SuspendModel();
            _valuesListMenuItems.SuspendNotifications();
        }

        /// <summary>
        /// After notifications resume, the list is asked to announce a change, so bindings see
        /// whatever was added while suspended.
        /// </summary>
        public override void ResumeModel()
        {
            base.ResumeModel();
            _valuesListMenuItems.ResumeNotifications();
            _valuesListMenuItems.NotifyCollectionChanged();
        }

        public ReadinessState ObjectState
        {
            get => _state;
            set
            {
                if (_state != value)
                {
                    _state = value;
                    NotifyPropertyChanged(nameof(ObjectState));
                }
            }
        }

        private void ValuesList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            NotifyPropertyChanged(nameof(ValuesListMenuItems));
            NotifyPropertyChanged(nameof(ValuesListSize));
        }
    }
}
