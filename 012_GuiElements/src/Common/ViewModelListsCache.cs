using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using GuiElements.Panels;
using GuiUtils;

namespace GuiElements.Common
{
    // Глобальный кэш. Используется для хранения списков выбора в модели Диланга (ControlListViewModel) для передачи их во View (ControlListView). 
    public static class ViewModelListsCache
    {
        /* При создании списка запоминаем тип значений списка. Отображение списка в соответствии с выбранным типом будет в ControlView (Компас), 
           ControlListView (гуи). Чтобы избежать накладывания формата, в ControlView опрделен новый тип выбора "As is".       */
        static Dictionary<uint, Tuple<ControlValueType, ObservableItemsCollection<object>>> _cache;

        static ViewModelListsCache()
        {
            _cache = new Dictionary<uint, Tuple<ControlValueType, ObservableItemsCollection<object>>>();
        }
        
        // Создает новый список выбора. listId - идентификатор, присвоенный списку.
        public static ObservableItemsCollection<object> CreateValuesList(uint listId, ControlValueType valueType)
        {
            // При создании нового списка существующий список с таким id удаляется.
            RemoveList(listId);            

            if (valueType != ControlValueType.Undefined)
            {            
                _cache.Add(listId, new Tuple<ControlValueType, ObservableItemsCollection<object>>(valueType, new ObservableItemsCollection<object>()));
            }

            return GetList(listId);
        }

        // Добавляет значение в список. Возвращает индекс добавленного значения.
        public static int AddValue(uint listId, object value, bool sort = true)
        {
            int valueIndex = -1;

            if (_cache.ContainsKey(listId))
            {
                ObservableCollection<object> valuesList = _cache[listId].Item2;
                ControlValueType valueType = GetListValueType(listId);

                if (GetIndexByValue(listId, value) == -1)
                {
                    // String lists and unsorted calls keep insertion order and append at the end.
                    if (sort && valueType != ControlValueType.String)
                    {
                        for (int i = 0; i < valuesList.Count; i++)
                        {
                            switch (valueType)
                            {
                                case ControlValueType.Double:
                                    {
                                        if ((double)value <= (double)valuesList[i])
                                        {
                                            valueIndex = i;
                                        }
                                    }
                                    break;
                                case ControlValueType.Int:
                                    {
                                        if ((int)value <= (int)valuesList[i])
                                        {
                                            valueIndex = i;
                                        }
                                    }
                                    break;
                                case ControlValueType.UInt32:
                                    {
                                        if ((uint)value <= (uint)valuesList[i])
                                        {
                                            valueIndex = i;
                                        }
                                    }
                                    break;
                                default:
                                    // For other types no position is found, so the value goes to
                                    // the end.
                                    break;
                            }

                            if (valueIndex != -1) // если индекс определился, выходим из цикла.
                            {
                                break;
                            }
                        }

                        if (valueIndex == -1) // если индекс не определился, значит значение добавляется в конец списка.
                        {
                            valueIndex = valuesList.Count;
                        }
                    }

                    if (valueIndex != -1)
                    {
                        valuesList.Insert(valueIndex, value);
                    }
                    else
                    {
                        valuesList.Add(value);
                        valueIndex = valuesList.Count - 1;
                    }
                }
                else
                {
                    valueIndex = GetIndexByValue(listId, value);
                }
            }

            return valueIndex;
        }

        // Удаляет все значения из списка.
        public static void ClearList(uint listId)
        {
            if (_cache.ContainsKey(listId))
            {
                _cache[listId].Item2.Clear();
            }
        }

        // Удаляет список.
        public static void RemoveList(uint listId)
        {
            if (_cache.ContainsKey(listId))
            {
                _cache.Remove(listId);
            }
        }

        // Возвращает значение из списка по его индексу.
        public static object GetValueByIndex(uint listId, uint valueIndex)
        {
            object value = null;

            if (_cache.ContainsKey(listId))
            {
                ObservableCollection<object> valuesList = _cache[listId].Item2;

                if (valuesList.Count > 0 && valueIndex < valuesList.Count)
                {
                    value = valuesList.ElementAt((int)valueIndex);
                }                
            }

            return value;
        }

        // Возвращает индекс значения в списке.
        public static int GetIndexByValue(uint listId, object value)
        {
            int valueIndex = -1; 

            if (_cache.ContainsKey(listId))
            {
                // Сравнение double с неточностью.
                if (GetListValueType(listId) == ControlValueType.Double)
                {
                    // Doubles match within the tolerance of FormatValue.IsDifferent, so 0.1+0.2
                    // finds a stored 0.3; IndexOf then returns the first element exactly equal to
                    // the one matched.
                    foreach (double _value in _cache[listId].Item2)
                    {
                        if (FormatValue.IsDifferent(_value, (double)value) == false)
                        {
                            valueIndex = _cache[listId].Item2.IndexOf(_value);
                            break;
                        }
                    }
                }
                else
                {
                    // Other types use exact Equals, so a boxed int does not match a stored uint of
                    // the same number.
                    valueIndex = _cache[listId].Item2.IndexOf(value);
                }
            }

            return valueIndex;
        }

        // Возвращает признак существования списка.
        public static bool IsExistList(uint id)
        {
            if (_cache.ContainsKey(id))
            {
                return true;
            }

            return false;
        }

        // Возвращает список по его id. Если такого списка нет, возвращает null.
        public static ObservableItemsCollection<object> GetList(uint id)
        {
            if (_cache.ContainsKey(id))
            {
                return _cache[id].Item2;
            }

            return null;
        }

        // Возвращает тип значения списка по его id.
        public static ControlValueType GetListValueType(uint id)
        {
            if (_cache.ContainsKey(id))
            {
                return _cache[id].Item1;
            }

            return ControlValueType.Undefined;
        }

        // Возвращает число значений списка по его id.
        public static int GetItemsCount(uint id)
        {
            if (_cache.ContainsKey(id))
            {
                return _cache[id].Item2.Count;
            }

            return 0;
        }
    }
}
