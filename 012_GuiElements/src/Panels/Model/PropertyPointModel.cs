namespace GuiElements.Panels.Model
{
   using System.Globalization;
   using System.Windows;
   using GuiUtils;
   using GuiElements.Utils;

   /// <summary>
   /// Модель контрола свойства "Точка"
   /// </summary>
   public class PropertyPointModel : PropertyControlModel
   {
      /// <summary>
      /// _xValue and _yValue hold what is being edited; _xPropValue and _yPropValue hold the last
      /// value committed to or received from the document.
      /// </summary>
      private double _xValue;
      private double _yValue;
      private double _xPropValue;
      private double _yPropValue;
      private Validator _xValidator;
      private Validator _yValidator;
      private bool? _copyingXCoordinateState;
      private bool? _copyingYCoordinateState;


      /// <summary>
      /// Значение X
      /// </summary>
      public double XValue
      {
         get
         {
            return _xValue;
         }
         set
         {
            // Raises no notification and skips validation when FormatValue finds the new value
            // equal to the current one.
            if (FormatValue.IsDifferent(value, _xValue))
            {
               _xValue = value;
               NotifyPropertyChanged("XValue");
               // Validates only after the field is stored, so a failing value stays visible in the
               // editor instead of being rejected.
               ValidateSimpleTemplateControl(XValidator, _xValue);
            }
         }
      }


      /// <summary>
      /// Значение Y
      /// </summary>
      public double YValue
      {
         get
         {
            return _yValue;
         }
         set
         {
            if (FormatValue.IsDifferent(value, _yValue))
            {
               _yValue = value;
               NotifyPropertyChanged("YValue");
               ValidateSimpleTemplateControl(YValidator, _yValue);
            }
         }
      }


      /// <summary>
      /// Фиксированное значение X, последнее корректно установленное значение
      /// </summary>
      public double XPropValue
      {
         get
         {
            return _xPropValue;
         }
         set
         {
            // No change notification: the committed values are internal state that no binding
            // watches.
            if (FormatValue.IsDifferent(value, _xPropValue))
            {
               _xPropValue = value;
            }
         }
      }


      /// <summary>
      /// Фиксированное значение Y, последнее корректно установленное значение
      /// </summary>
      public double YPropValue
      {
         get
         {
            return _yPropValue;
         }
         set
         {
            if (FormatValue.IsDifferent(value, _yPropValue))
            {
               _yPropValue = value;
            }
         }
      }


      /// <summary>
      /// Класс проверки введенного значения X
      /// </summary>
      public Validator XValidator
      {
         get
         {
            return _xValidator;
         }
         set
         {
            if (value != _xValidator)
            {
               _xValidator = value;
               NotifyPropertyChanged("XValidator");
            }
         }
      }


      /// <summary>
      /// Класс проверки введенного значения Y
      /// </summary>
      public Validator YValidator
      {
         get
         {
            return _yValidator;
         }
         set
         {
            if (value != _yValidator)
            {
               _yValidator = value;
               NotifyPropertyChanged("YValidator");
            }
         }
      }


      /// <summary>
      /// Состояние копирования значения свойства
      /// </summary>
      public override bool? CopyingPropertyState
      {
         get
         {
            return base.CopyingPropertyState;
         }
         set
         {
            // Setting true or false spreads to both coordinates; null (mixed) leaves them as they
            // are.
            if (value != base.CopyingPropertyState)
            {
               // Установим состояние копирования в X и Y координаты
               if (value == true)
               {
                  CopyingXCoordinateState = true;
                  CopyingYCoordinateState = true;
               }
               else if (value == false)
               {
                  CopyingXCoordinateState = false;
                  CopyingYCoordinateState = false;
               }

               // The coordinate setters above call UpdateXYCopyState, which may already set this
               // property; the base value is written last so the requested state wins.
               base.CopyingPropertyState = value;
            }
         }
      }


      /// <summary>
      /// Состояние копирования X координаты
      /// </summary>
      public bool? CopyingXCoordinateState
      {
         get
         {
            return _copyingXCoordinateState;
         }
         set
         {
            if (value != _copyingXCoordinateState)
            {
               _copyingXCoordinateState = value;
               NotifyPropertyChanged("CopyingXCoordinateState");

               // Обновим состояние копирования для всего свойства
               UpdateXYCopyState();
            }
         }
      }


      /// <summary>
      /// Состояние копирования Y координаты
      /// </summary>
      public bool? CopyingYCoordinateState
      {
         get
         {
            return _copyingYCoordinateState;
         }
         set
         {
            if (value != _copyingYCoordinateState)
            {
               _copyingYCoordinateState = value;
               NotifyPropertyChanged("CopyingYCoordinateState");

               // Обновим состояние копирования для всего свойства
               UpdateXYCopyState();
            }
         }
      }


      /// <summary>
      /// Проверить, находится ли введенное значение в корректном состоянии?
      /// </summary>
      public bool IsValidValue
      {
         get
         {
            // Throws if SetValidator has not been called, since both validators start as null.
            return _xValidator.IsValid && _yValidator.IsValid;
         }
      }


      /// <summary>
      /// Проверить, отличается ли введенное значение от фиксированного, которое установлено в менеджере свойств модели документа?
      /// </summary>
      public bool IsValueChanged
      {
         get
         {
            return FormatValue.IsDifferent(_xValue, _xPropValue) || FormatValue.IsDifferent(_yValue, _yPropValue);
         }
      }

      /// <summary>
      /// Проверить, следует ли нам оставаться в текущем состоянии без отправки значений в менеджер свойств модели документа? 
      /// </summary>
      public bool IsAllowedSendNewValue
      {
         get
         {
            // Для одинаковых/нетипичных значений следует остаться здесь
            if (double.IsNaN(_xPropValue) && double.IsNaN(_xValue)  &&
               double.IsNaN(_yPropValue) && double.IsNaN(_yValue))
            {
               return false;
            }
            // Если фиксированное значение определено, а текущее - нет, тогда необходимо сбросить _all_ фиксированное значения
            if ((!double.IsNaN(_xPropValue) && double.IsNaN(_xValue)) ||
               (!double.IsNaN(_yPropValue) && double.IsNaN(_yValue)))
            {
               return false;
            }

            return IsValidValue && IsValueChanged;
         }
      }

      /// <summary>
      /// Если необходимо восстановить базовое значение X?
      /// </summary>
      public bool IsNeedRestoreValueX
      {
         // True when the X text failed validation or was cleared while a committed value exists.
         get { return !_xValidator.IsValid || (!double.IsNaN(_xPropValue) && double.IsNaN(_xValue)); }
      }

      /// <summary>
      /// Если необходимо восстановить базовое значение Y?
      /// </summary>
      public bool IsNeedRestoreValueY
      {
         get { return !_yValidator.IsValid || (!double.IsNaN(_yPropValue) && double.IsNaN(_yValue)); }
      }


      /// <summary>
      /// Конструктор
      /// </summary>
      public PropertyPointModel()
      {
      }


      /// <summary>
      /// Установить класс проверки
      /// </summary>
      /// <param name="validator">Класс проверки введенного значения</param>
      public void SetValidator(Validator validator)
      {
         XValidator = validator;
         // Y gets its own clone so that the error state of one coordinate does not affect the
         // other.
         YValidator = (Validator)validator.Clone();
      }


      /// <summary>
      /// Метод установки значений свойств 
      /// </summary>
      /// <param name="value">Устанавливаемое значение</param>
      public override void SetValue(object value)
      {
         // A null value leaves both coordinates as they were; a non-Point value throws on the
         // cast.
         if (value != null)
         {
            Point point = (Point)value;
            // The committed value is set before the edited one, so IsValueChanged is already false
            // when XValue notifies and validates.
            XPropValue = point.X;
            XValue = point.X;
            YPropValue = point.Y;
            YValue = point.Y;
         }
      }


      /// <summary>
      /// Метод получения значений свойств 
      /// </summary>
      /// <returns>"Полученное значение"</returns>
      public override object GetValue()
      {
         // Reading the value counts as committing it, so IsValueChanged turns false afterwards.
         XPropValue = XValue;
         YPropValue = YValue;
         return new Point(_xValue, _yValue);
      }

      /// <summary>
      /// Сброс одной из координат точки на базовое значение 
      /// </summary>
      /// <param name="fieldNum">Номер координаты(0-X, 1-Y)</param>
      public void ClearValue(uint fieldNum)
      {
         // Any index other than 0 clears Y, not only 1.
         if (fieldNum == 0)
         {
            // NaN marks the coordinate as cleared; IsAllowedSendNewValue and the
            // IsNeedRestoreValue checks test for it.
            XValue = double.NaN;
            XPropValue = double.NaN;
         }
         else
         {
            YValue = double.NaN;
            YPropValue = double.NaN;
         }
      }
      
      /// <summary>
      /// Обновить состояние настройки копирования
      /// </summary>
      /// <param name="state">Состояние копирования: единообразное - ON/OFF; разнородное - null;</param>
      public override void UpdateItemsCopyPropertyState(bool? state)
      {
         base.UpdateItemsCopyPropertyState(state);
         CopyingXCoordinateState = state;
         CopyingYCoordinateState = state;
      }

      /// <summary>
      /// Обновить состояние копирования свойства, в зависимости от состояния рабочих настроек
      /// </summary>
      private void UpdateXYCopyState()
      {
         // Both on gives true, both off gives false, and any other combination, including null
         // (mixed), gives null.
         if (_copyingXCoordinateState == true && _copyingYCoordinateState == true)
         {
            CopyingPropertyState = true;
         }
         else if (_copyingXCoordinateState != false || _copyingYCoordinateState != false)
         {
            CopyingPropertyState = null;
         }
         else
         {
            CopyingPropertyState = false;
         }
      }

      /// <summary>
      /// Выполнить модифицированную проверку для простого шаблона
      /// </summary>
      /// <param name="validator">Валидатор</param>
      /// <param name="value">Проверяемое значение</param>
      private void ValidateSimpleTemplateControl(Validator validator, double value)
      {
         if (IsSimpleTemplate && validator != null)
         {
            // Invariant culture keeps the decimal point independent of the UI language.
            validator.Validate(value.ToString(CultureInfo.InvariantCulture), false);

            if (validator.ErrorType != ValidationErrorTypeEnum.No)
            {
               // After one validation error the simple template is switched off for good; nothing
               // here turns it back on.
               IsSimpleTemplate = false;
            }
         }
      }
   }
}
