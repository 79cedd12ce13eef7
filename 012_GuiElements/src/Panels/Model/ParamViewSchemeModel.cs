using System;
using GuiElements.Common.Models;

namespace GuiElements.Panels.Model
{
    ///
    /// Управляющий элемент "Видны виды" - модель представления
    ///
    public class ParamViewSchemeModel : ParameterControlModel
    {
        private ViewsEnum _views;
        private bool _isFirstAngle;

        ///
        /// Конструктор
        ///
        public ParamViewSchemeModel()
        {
            // The default is no views selected and first-angle projection on.
            _views = ViewsEnum.Undefined;
            _isFirstAngle = true;
        }

        /// <summary>
        /// Only the view set is reset. IsFirstAngle keeps whatever value it had.
        /// </summary>
        public override void ClearValue()
        {
            Views = ViewsEnum.Undefined;
        }
        ///
        /// Получить или задать признак "Первый угол проекции"
        ///
        public bool IsFirstAngle
        {
            get => _isFirstAngle;
            set
            {
                if (_isFirstAngle != value)
                {
                    _isFirstAngle = value;
                    NotifyPropertyChanged("IsFirstAngle");
                }
            }
        }

        ///
        /// Получить или задать видимость видов
        ///
        public ViewsEnum Views
        {
            get => _views;
            set
            {
                if (_views != value)
                {
                    // Views is a bit set, so setting a new combination raises a single
                    // notification for the whole set.
                    _views = value;
                    NotifyPropertyChanged("Views");
                }
            }
        }

        ///
        /// Перечисление набора видов
        ///
        [Flags]
        public enum ViewsEnum
        {
            ///
            /// Не задано
            ///
            Undefined = 0,
            ///
            /// Вид спереди
            ///
            Front = 0x01,
            ///
            /// Вид сзади
            ///
            Rear = 0x02,
            ///
            /// Вид сверху
            ///
            Up = 0x04,
            ///
            /// Вид снизу
            ///
            Down = 0x08,
            ///
            /// Вид слева
            ///
            Left = 0x10,
            ///
            /// Вид справа
            ///
            Right = 0x20,
            ///
            /// Вид с изометрии
            ///
            Iso = 0x40,
        }
    }
}
