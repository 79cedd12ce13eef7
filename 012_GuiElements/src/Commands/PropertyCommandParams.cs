using System;

namespace GuiElements.Commands
{
    /// <summary>
    /// Параметры команды для панели свойств: индекс свойства передается как WParam
    /// </summary>
    public class PropertyCommandParams : CommandParams
    {
        /// <summary>
        /// The message is 0; the property index rides in WParam and the properties target decides
        /// the routing.
        /// </summary>
        public PropertyCommandParams(uint propertyIndex) :
            base(0, propertyIndex, 0, String.Empty, MessageTargetEnum.properties)
        {
        }

        public PropertyCommandParams(uint propertyIndex, long lParam) :
            base(0, propertyIndex, lParam, String.Empty, MessageTargetEnum.properties)
        {
        }
    }
}
