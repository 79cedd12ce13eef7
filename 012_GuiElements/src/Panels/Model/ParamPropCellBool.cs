/*
 * Models a check-box parameter cell whose state can be true, false or null (indeterminate). It
 * reports the Boolean cell type and clones by copying that state into a new cell.
 */
using System;

namespace GuiElements.Panels.Model
{
    /// <summary>
    /// Структура контрола, представляющего данные типа Checkbox
    /// </summary>
    public sealed class ParamPropCellBool : ParamPropCellBase
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="isChecked">Состояние переключателя</param>
        public ParamPropCellBool(bool? isChecked)
        {
            _isChecked = isChecked;
        }

        public override ParamPropCellTypeEnum ParamPropCellType
        {
            get { return ParamPropCellTypeEnum.Boolean; }
        }

        public override object Clone()
        {
            // Both branches copy the nullable state, so an unset cell clones as unset. The clone
            // gets a fresh base, so Row, Column, IsReadOnly and RegExMask are not carried over.
            return _isChecked.HasValue 
                ? new ParamPropCellBool(new bool?(_isChecked.Value)) 
                : new ParamPropCellBool(new bool?());
        }

        #region Field
        private bool? _isChecked;
        #endregion


        #region Public Properties

        /// <summary>
        /// Состояние переключателя
        /// </summary>
        public bool? IsChecked
        {
            get { return _isChecked; }
            set {
                // Notifies on every assignment, even when the state is unchanged.
                _isChecked = value;
                NotifyPropertyChanged("IsChecked");
            }
        }
        #endregion

    }
}
