/*
 * Base of editable field models. It ties a field to a shared list of suggested values, which
 * ViewModelListsCache keeps under the field's Id, and to an optional Validator. Changing Id moves
 * the CollectionChanged subscription from the old list to the new one. Each change to the list
 * re-raises the menu-item, size, grey-out and adorner properties derived from it. AddToValuesList
 * creates the list when it is missing or has the wrong value type, then lets subclasses trim it in
 * CorrectValuesListByValidator.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using GuiElements.Commands;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.Panels;
using GuiElements.Utils;

namespace GuiElements.Panels.Model
{
    public abstract class ParamEditFieldModel : ParameterControlModel
    {
        private Validator _validator;
        private ControlValueType _valueType;
        private int _valuesListSelectedIndex;
        private SpinMessageType _spinMessageType = SpinMessageType.NewValue;

        protected ParamEditFieldModel()
        {
            // -1 stands for no list entry selected.
            _valuesListSelectedIndex = -1;
        }

        public override uint Id
        {
            get => base.Id;

            set
            {
                // The old list is looked up while Id still holds the previous value. Unsubscribing
                // first stops this model from reacting to a list it no longer uses.
                ObservableItemsCollection<object> originList = ViewModelListsCache.GetList(Id);
                if (originList != null) originList.CollectionChanged -= ValuesList_CollectionChanged;
                base.Id = value;
                ObservableItemsCollection<object> destinationList = ViewModelListsCache.GetList(Id);
                if (destinationList != null) destinationList.CollectionChanged += ValuesList_CollectionChanged;
            }
        }

        public uint FieldNumber { get; set; }

        public ControlValueType ValueType
        {
            get => _valueType;
            set => _valueType = value;
        }

        public virtual Validator Validator
        {
            get => _validator;
            set
            {
                if (value == _validator) return;

                // Unhooking the old validator stops its changes from still calling
                // ValidatorPropertyChanged here.
                if (_validator != null) _validator.PropertyChanged -= ValidatorPropertyChanged;

                _validator = value;

                if (_validator != null)
                    _validator.PropertyChanged += ValidatorPropertyChanged;

                NotifyPropertyChanged("Validator");
            }
        }

        /// <summary>
        /// Reports valid when there is no validator or when the field is collapsed, disabled or
        /// read-only, whatever the validator itself holds.
        /// </summary>
        public virtual bool IsValidValue =>
            _validator == null || Visibility == Visibility.Collapsed ||
            !IsEnabled || IsReadOnly || _validator.IsValid;

        public SpinMessageType SpinMessageType
        {
            get => _spinMessageType;
            set => _spinMessageType = value;
        }

        public virtual IEnumerable<object> ValuesListMenuItems
        {
            get
            {
                var list = ViewModelListsCache.GetList(Id);
                if (list != null)
                {
                    // Commands are numbered from 1, so the entry at index 2 carries
                    // WmCommandParams(3). A fresh array is built on each read, and without a list
                    // the result is null.
                    return list.Select((n, i) => new MenuItemSelectableModel()
                    {
                        Header = n.ToString(),
                        Command = new WmCommandParams((uint)(i + 1)),
                    }).ToArray();
                }
                return null;
            }
        }

        public virtual int ValuesListSize
        {
            get => ViewModelListsCache.GetItemsCount(Id);
        }

        public virtual int ValuesListSelectedIndex
        {
            get => _valuesListSelectedIndex;
            set
            {
                if (_valuesListSelectedIndex != value)
                {
                    _valuesListSelectedIndex = value;
                    NotifyPropertyChanged("ValuesListSelectedIndex");
                }
            }
        }

        public bool GrayIfReadOnly
        {
            // True only when the list is missing or empty, that is, when no suggestions exist.
            get => ValuesListSize < 1;
        }

        /// <summary>
        /// An enabled field allows the adorner unless it is read-only with no suggestions; a
        /// read-only field with three suggestions still allows it.
        /// </summary>
        public override bool IsAdornerAllowed => IsEnabled && (!IsControlReadOnly || !GrayIfReadOnly);

        #region Public Methodes

        public void ShowValidatorMessage()
        {
            // Because IsValidValue is checked, collapsed, disabled or read-only fields show no
            // message.
            if (_validator != null && !IsValidValue)
                _validator.ShowMessage();
        }

        public virtual void AddToValuesList(object value, bool sort = true, bool addExisting = false)
        {
            // The list is recreated when it is missing or its value type differs from ValueType.
            // The handler is removed before it is added, so this model holds at most one
            // subscription on the list.
            if (!ViewModelListsCache.IsExistList(Id) || ViewModelListsCache.GetListValueType(Id) != _valueType)
            {
                ViewModelListsCache.CreateValuesList(Id, ValueType);
                ViewModelListsCache.GetList(Id).CollectionChanged -= ValuesList_CollectionChanged;
                ViewModelListsCache.GetList(Id).CollectionChanged += ValuesList_CollectionChanged;
            }
            ViewModelListsCache.AddValue(Id, value, sort);
            // Runs after every addition, so subclasses can drop values their validator rejects.
            CorrectValuesListByValidator();
        }

        public virtual void ClearValuesList()
        {
            ViewModelListsCache.ClearList(Id);
        }

        public virtual void RemoveValuesList()
        {
            ViewModelListsCache.RemoveList(Id);
        }

        public virtual void SuspendValuesList()
        {
            ViewModelListsCache.GetList(Id)?.SuspendNotifications();
        }

        public virtual void ResumeValuesList()
        {
            var list = ViewModelListsCache.GetList(Id);
            if (list != null)
            {
                list.ResumeNotifications();
                // One collection-changed notification is raised after resuming, so changes made
                // while suspended reach bindings at once.
                list.NotifyCollectionChanged();
            }
        }

        #endregion Public Methodes

        #region Private Methodes

        protected override void ModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.ModelPropertyChanged(sender, e);

            switch (e.PropertyName)
            {
                case "IsEnabled":
                    if (Validator != null)
                    {
                        // Validation follows the enabled state, so disabling the field switches
                        // its validation off.
                        Validator.EnableValidation = IsEnabled;
                    }
                    break;
            }
        }

        protected virtual void CorrectValuesListByValidator() { }

        protected virtual void ValidatorPropertyChanged(object sender, PropertyChangedEventArgs e) { }

        private void ValuesList_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            NotifyPropertyChanged("ValuesListMenuItems");
            NotifyPropertyChanged("ValuesListSize");
            NotifyPropertyChanged("GrayIfReadOnly");
            NotifyPropertyChanged("IsAdornerAllowed");
        }

        #endregion Private Methodes
    }
}
