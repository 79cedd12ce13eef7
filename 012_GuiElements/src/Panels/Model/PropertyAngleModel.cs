/*
 * Edit-field model for angle values. It marks the value type as double, keeps the current angle
 * units, and exposes preset values as menu items whose headers are formatted in those units. A
 * unit change re-announces the menu items so bound menus rebuild their text. Units arrive through
 * the SetAngleUnits override, which just assigns AngleUnits.
 */
using GuiElements.Panels.Model;
using System.Collections.Generic;
using System.Linq;
using GuiElements.Common.Models;
using GuiElements.Commands;
using GuiElements.Localization.Provider;
using GuiElements.Properties;
using GuiUtils;
using System;
using System.Globalization;

namespace GuiElements.Panels.Model
{
    using Utils = GuiElements.Localization.Provider.Utils;
    ///
    /// Элемент модели расширенного поля ввода угловых значений.
    ///
    public class PropertyAngleModel : PropertyEditFieldModel
    {
        private AngleUnitsEnum _angleUnits;

        public PropertyAngleModel()
        {
            PropValueType = ControlValueType.Double;
            IsSimpleTemplate = false;
        }

        ///
        /// Единицы измерения 
        ///
        public AngleUnitsEnum AngleUnits
        {
            get => _angleUnits;
            set
            {
                if (value != _angleUnits)
                {
                    _angleUnits = value;
                    NotifyPropertyChanged("AngleUnits");
                }
            }
        }

        ///
        /// Получить или задать список значений в виде коллекции объектов MenuItemSelectableModel
        ///
        public override IEnumerable<object> ValuesListMenuItems
        {
            get
            {
                // Returns null, not an empty list, when there are no preset values; otherwise a
                // fresh list is built on every read.
                List<MenuItemSelectableModel> menuItemsList = null;
                if (ValuesListSize > 0)
                {
                    menuItemsList = new List<MenuItemSelectableModel>();
                    for (int i = 0; i < ValuesListSize; i++)
                    {
                        // Each entry's command id is its 1-based position, so the third preset
                        // value sends command 3. Values are unboxed as double, so the list must
                        // hold boxed doubles.
                        MenuItemSelectableModel menuItem = new MenuItemSelectableModel
                        {
                            Header = ConvertAngleToString((double)(ValuesList.ElementAt(i))),
                            Command = (new WmCommandParams((uint)(i + 1))),
                        };
                        menuItemsList.Add(menuItem);
                    }
                }
                return menuItemsList;
            }
        }

        protected override void SetAngleUnits(AngleUnitsEnum angleUnits)
        {
            AngleUnits = angleUnits;
        }

        protected override void ModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.ModelPropertyChanged(sender, e);
            if (string.CompareOrdinal(e.PropertyName, "AngleUnits") == 0)
            {
                // ValuesListMenuItems is computed from AngleUnits, so it is re-announced for
                // bindings to rebuild the headers.
                NotifyPropertyChanged("ValuesListMenuItems");
            }
        }

        private string ConvertAngleToString(double value)
        {
            // Units other than those tested below yield an empty header.
            string result = string.Empty;
            if (AngleUnits == AngleUnitsEnum.GradMinSec)
            {
                result = FormatValue.FormatDouble(value, false);
            }
            else if (AngleUnits == AngleUnitsEnum.GradMinSec)
            {
                int valGrad = (int)Math.Truncate(value);
                double valMinA = (value - valGrad) * 60.0;
                int valMin = (int)Math.Truncate(valMinA);
                double valSecA = (valMinA - valMin) * 60.0;
                double delta = 0.001;
                if (Math.Abs(valSecA) <= delta)
                {
                    valSecA = 0;
                }
                else
                {
                    if (Math.Abs(60 - Math.Abs(valSecA)) <= delta)
                    {
                        if (valSecA > 0.0)
                        {
                            valMin += 1;
                        }
                        else
                        {
                            valMin -= 1;
                        }
                        valSecA = 0;
                    }
                }

                if (valGrad == 0 && value < 0)
                {
                    result = $"-{valGrad} ° ";
                } 
                else
                {
                    result = $"{valGrad} ° ";
                }
                
                result += $"{Math.Abs(valMin)} ' ";
                result += $"{Math.Abs(valSecA).ToString("0.###", CultureInfo.InvariantCulture)} \" ";
            }
            else if (AngleUnits == AngleUnitsEnum.Radian)
            {
                // Degrees to radians: 90 becomes 90·π/180 ≈ 1.5708, which is formatted by
                // FormatValue and followed by the localized radian suffix.
                double valRad = value * Math.PI / 180;
                result = $"{FormatValue.FormatDouble(valRad, false)} {Utils.LocText(Resources.String_RAD, "Braverio")}";
            }

            return result;
        }
    }
}
