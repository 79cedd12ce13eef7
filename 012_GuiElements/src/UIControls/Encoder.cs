using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using GuiElements.Utils;

namespace GuiElements.UIControls
{
    /// <summary>
    /// Элемент управления для ввода данных в виде: "раскручивание лимбы энкодера"
    /// </summary>
    public class Encoder : Control
    {
        /// <summary>
        /// Событие изменения смещения
        /// </summary>
        public event System.Action<double> OffsetChanged;
        /// <summary>
        /// Событие изменения введённого значения
        /// </summary>
        public event System.Action<double> VisualValueChanged;

        /// <summary>
        /// Свойство - смещение отображаемого значения относительно введённого
        /// </summary>
        public static readonly DependencyProperty OffsetProperty =
            DependencyProperty.Register("Offset", typeof(double), typeof(Encoder), new UIPropertyMetadata(0d));

        /// <summary>
        /// Свойство - смещение отображаемого значения относительно введённого
        /// </summary>
        public double Offset
        {
            get { return (double)GetValue(OffsetProperty); }
            set { SetValue(OffsetProperty, value); }
        }

        /// <summary>
        /// Свойство - введённое значение
        /// </summary>
        public static readonly DependencyProperty VisualValueProperty =
            DependencyProperty.Register("VisualValue", typeof(double), typeof(Encoder), new UIPropertyMetadata(0d));

        /// <summary>
        /// Свойство - введённое значение
        /// </summary>
        public double VisualValue
        {
            get { return (double)GetValue(VisualValueProperty); }
            set { SetValue(VisualValueProperty, value); }
        }

        /// <summary>
        /// Свойство - шаг перемещения ползунка
        /// </summary>
        public static readonly DependencyProperty SpinProperty =
            DependencyProperty.Register("Spin", typeof(double), typeof(Encoder), new UIPropertyMetadata(1d));

        /// <summary>
        /// Свойство - шаг перемещения ползунка
        /// </summary>
        public double Spin
        {
            get { return (double)GetValue(SpinProperty); }
            set { SetValue(SpinProperty, value); }
        }

        /// <summary>
        /// Свойство - Видимость введённого значения вблизи вертикальной оси контрола
        /// </summary>
        public static readonly DependencyProperty IsValueVisibleProperty =
            DependencyProperty.Register("IsValueVisible", typeof(bool), typeof(Encoder),
            new UIPropertyMetadata(true));

        /// <summary>
        /// Свойство - Видимость введённого значения вблизи вертикальной оси контрола
        /// </summary>
        public bool IsValueVisible
        {
            get { return (bool)GetValue(IsValueVisibleProperty); }
            set { SetValue(IsValueVisibleProperty, value); }
        }

        /// <summary>
        /// Свойство - Шаг делений шакалы в контроле
        /// </summary>
        public double ScaleLinePeriod { 
            get { return _scaleLinePeriod; }
            set {
                /// устанавливает размер шага на риске шкалы
                if (_scaleLinePeriod != value) {
                    _scaleLinePeriod = value;
                    /// если кнтрол уже отрисован, то перерисовываем шкалу с учётом нового шага
                    if (IsLoaded)
                        RedrawScale();
                }
            }
        }
        private double _scaleLinePeriod = 8d;

        /// <summary>
        /// Свойство - Валидатор для данных
        /// </summary>
        public static readonly DependencyProperty ValidatorProperty =
            DependencyProperty.Register("Validator", typeof(Validator), typeof(Encoder));

        /// <summary>
        /// Свойство - Валидатор для данных
        /// </summary>
        public Validator Validator
        {
            get { return (Validator)GetValue(ValidatorProperty); }
            set { SetValue(ValidatorProperty, value); }
        }

        /// <summary>
        /// Статический конструктор - связывает свойства среды разработки с новым контролом
        /// </summary>
        static Encoder()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(Encoder),
                new FrameworkPropertyMetadata(typeof(Encoder)));
        }

        /// <summary>
        /// Конструктор контрола
        /// </summary>
        public Encoder()
        {
            // Loaded and Unloaded can fire more than once for the same instance, so handlers are
            // attached on load and detached on unload instead of in the constructor.
            Loaded  += Encoder_Loaded;          // при загрузке - подписываем его на события (методы будут ниже)
            Unloaded += Encoder_Unloaded;       // при выгрузке - отписываем от подписанных на стадии инициализации собатий
            // A single transform instance is created once and assigned to the scale on every load,
            // so the scale's position survives an unload and reload.
            _scaleTransform = new TranslateTransform(0d, 0d);
        }

        /// <summary>
        /// Перезаписанный метод - обработка изменения свойств контрола
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            /// если изменилось смещение контрола
            if (e.Property == OffsetProperty)
            {
                /// при внешней установке смещаем шкалу, затем - оповещаем подписчиков
                if (_externalSet)
                {
                    MoveScale(Offset);
                }
                OffsetChanged?.Invoke(Offset);
            }
            else
            /// если изменилось введённое значение
            if (e.Property == VisualValueProperty)
            {
                /// если это валидное значение - сразу же сохраняем его в переменную последнего валидного значения
                if (Validator?.Validate(VisualValue.ToString(), false) ?? false)
                {
                    _lastValidVisualValue = VisualValue;
                }
                /// оповещаем подписчиков
                VisualValueChanged?.Invoke(VisualValue);
            }
            else
            /// если контрол получил фокус - посветить границей
            if (e.Property == IsKeyboardFocusedProperty)
            {
                if (IsKeyboardFocused)
                {
                    // _scaleBorder comes from the template. This branch assumes the template has
                    // been applied before the control can take keyboard focus.
                    GuiElements.Property.AddColoredBorderAdorner(_scaleBorder, Application.Current.Resources["InputBorderFocusedBrush"] as SolidColorBrush);
                }
                else
                {
                    GuiElements.Property.RemoveAdorner(_scaleBorder, AdornerKind.ColoredBorder);
                }
            }
        }

        /// <summary>
        /// Перезаписанный метод - убираем мышку
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreviewLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnPreviewLostKeyboardFocus(e);
            // Losing focus while dragging must release capture and restore the cursor, otherwise
            // the pointer would stay hidden and captured.
            Encoder_FreeMouse();
        }

        /// <summary>
        /// Перезаписанный метод - обрезать ввод при потере фокуса, если ввод - не валиден
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);

            // IsKeyboardFocusWithin stays true while focus moves into the inner text box, so the
            // value is reverted only when focus leaves the whole control.
            if (!IsKeyboardFocusWithin && Validator != null && !Validator.IsValid)
            {
                VisualValue = _lastValidVisualValue;
                // The target is pushed back explicitly because the text box still shows the
                // rejected text after VisualValue is reset.
                _valueTB.GetBindingExpression(SpinControl.ValueProperty).UpdateTarget();
            }
        }

        /// <summary>
        /// Перезаписанный метод - накрутка по кнопкам со стрелкой
        /// </summary>
        /// <param name="e"></param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            /// если нажатая клавиша - стрелка вверх или вниз
            if (e.Key == Key.Up || e.Key == Key.Down)
            {
                /// определяем смещение вверх или вниз
                var delta = (e.Key == Key.Up) ? Spin : -Spin;

                /// множитель шага по модификаторам
                switch (Keyboard.Modifiers)
                {
                    case ModifierKeys.Control:
                        delta *= 10;
                        break;
                    case ModifierKeys.Shift:
                        delta *= 100;
                        break;
                }
                // The scale is moved first and then SetOffset is called, so the Offset change
                // handler does not move it a second time.
                MoveScale(delta);       // смещаем лимбу энкодера
                SetOffset(Offset + delta);      // смещаем данные на величину шага
            }
        }

        /// <summary>
        /// Перезаписанный метод - запретить Таб при захваченной мышке
        /// и освободить мышку по Escape
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);

            /// если нажата клавиша TАb при зажатой мышки на контроле - отключить
            if (e.Key == Key.Tab && _isMouseCaptured)
            {
                // Tab is blocked during a drag so focus cannot leave while the mouse is captured
                // and the cursor is hidden.
                e.Handled = true;
            }

            /// EMW-1160 : по Escape освобождать мышку
            if (e.Key == Key.Escape && _isMouseCaptured)
            {
                Encoder_FreeMouse();
            }
        }

        /// <summary>
        /// Перезаписанный метод - при фокусе колёсико мыши не передаётся дальше
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);

            // The wheel is swallowed only while focused, so an unfocused encoder still lets an
            // enclosing scroll viewer scroll.
            if (IsKeyboardFocusWithin)
            {
                /// отменить все остальные обработчики
                e.Handled = true;
            }
        }

        /// <summary>
        /// Перезаписанный метод - управление смещением контрола - движение мышью
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // _restoreMousePosition skips the MouseMove raised by SetCursorPos itself. Without it,
            // snapping the cursor back would read as a reverse drag.
            if (_isMouseCaptured && !_restoreMousePosition)
            {
                /// определяем перемещение курсора от точки нажатия в этом дисплее
                _newPoint = GetCursorPosition();
                /// смещение
                double delta = _newPoint.X - _oldPoint.X;

                ///Анимация
                MoveScale(delta);

                SetOffset(Offset + delta);      /// смещаем данные на величину перемещения

                /// возвращаем мышь на место
                _restoreMousePosition = true;
                // The cursor returns to the press point so dragging is endless and cannot be
                // limited by the screen edge.
                GuiUtils.WinAPI.SetCursorPos((int)_clickPoint.X, (int)_clickPoint.Y);
                _restoreMousePosition = false;
            }
        }

        /// <summary>
        /// Перезаписанный метод - отпускание кнопки мыши над контролом освобождает мышку
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseUp(e);
            Encoder_FreeMouse();
        }

        /// <summary>
        /// Перезаписанный метод - получить из ресурсов необходимые шаблоны
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            /// шкала, рамка для шкалы, прямоугольник посреди шкалы и ввод значения
            _scale = GetTemplateChild("PART_Scale") as Canvas;
            _scaleBorder = GetTemplateChild("PART_ScaleBorder") as Border;
            _midRect = GetTemplateChild("PART_MidRect") as Border;
            _valueTB = GetTemplateChild("PART_ValueTextBox") as SpinControl;
        }

        /// <summary>
        /// Метод обработки события выгрузки контрола - отписываем методы от подписанных событий
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Encoder_Unloaded(object sender, RoutedEventArgs e)
        {
            /// удаляем все подписки
            if (_scale != null)
                _scale.SizeChanged -= Scale_SizeChanged;
            if (_scaleBorder != null)
            {
                _scaleBorder.PreviewMouseLeftButtonDown -= ScaleBorder_PreviewMouseLeftButtonDown;
                _scaleBorder.PreviewMouseWheel -= ScaleBorder_PreviewMouseWheel;
            }
            if (_valueTB != null)
            {
                _valueTB.MouseLeftButtonDown -= ValueTB_MouseLeftButtonDown;
                _valueTB.TextChanged -= ValueTB_TextChanged;
                _valueTB.PreviewKeyDown -= ValueTB_PreviewKeyDown;
                _valueTB.MouseWheel -= ValueTB_MouseWheel;
            }
            // _mbHandler is null until the first load, so removal is skipped if the control was
            // never loaded.
            if (_mbHandler != null)
                Mouse.RemovePreviewMouseUpOutsideCapturedElementHandler(this, _mbHandler);
        }

        /// <summary>
        /// Метод - обработка события загрузки контрола - инициализируем элемент управления
        /// </summary>
        /// <param name="e"></param>
        void Encoder_Loaded(object sender, RoutedEventArgs e)
        {
            /// добавляем подписки
            if (_valueTB != null)
            {
                _valueTB.TextChanged += ValueTB_TextChanged;
                _valueTB.MouseLeftButtonDown += ValueTB_MouseLeftButtonDown;
                _valueTB.PreviewKeyDown += ValueTB_PreviewKeyDown;
                _valueTB.MouseWheel += ValueTB_MouseWheel;
            }

            _mbHandler = Mouse_PreviewMouseUp;
            // This handler catches a button release outside the captured element, which still has
            // to end the drag.
            Mouse.AddPreviewMouseUpOutsideCapturedElementHandler(this, _mbHandler);

            if (_scale != null && _scaleBorder != null)
            {
                _scale.SizeChanged += Scale_SizeChanged;
                _scaleBorder.PreviewMouseLeftButtonDown += ScaleBorder_PreviewMouseLeftButtonDown;
                _scaleBorder.PreviewMouseWheel += ScaleBorder_PreviewMouseWheel;
                _scale.RenderTransform = _scaleTransform;
                // The initial shift by minus the border width puts the scale inside the range that
                // MoveScale keeps, from -2×width to 0.
                RedrawScale(-_scaleBorder.ActualWidth);
            }

            // On load the current value becomes the fallback without being validated.
            _lastValidVisualValue = VisualValue;
        }

        /// <summary>
        /// Вызывается при изменения ширины шкалы - перерисовывает шкалу
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Scale_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            /// рисуем новую шкалу
            RedrawScale((e.NewSize.Width - e.PreviousSize.Width) * 0.5); /// если шкала прокручивается же - обеспечить смещение шкалы вправо ровно настолько же, насколько она увеличилась
        }

        /// <summary>
        /// Метод - обработка нажатия кнопки на границе шкалу - захватываем мышку
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ScaleBorder_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Encoder_CaptureMouse();     /// фиксируем позицию курсора
            Focus();
        }

        /// <summary>
        /// Метод - обработка прокрутки колёсиком по границе шкалы
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ScaleBorder_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (IsKeyboardFocusWithin)
            {
                /// смещения по колёсику мыши - менять данные менять на то же смещение, что и при "обычной" накрутке
                double delta = (e.Delta > 0) ? Spin : -Spin;

                switch (Keyboard.Modifiers)
                {
                    case ModifierKeys.Control:
                        delta *= 10;
                        break;
                    case ModifierKeys.Shift:
                        delta *= 100;
                        break;
                }
                MoveScale(delta);       /// смещаем значения на экране в неком направлении

                /// изменяем данные на определённые величины
                SetOffset(Offset + delta);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Метод-обработка вызова события изменения текста в боксе ввода данных
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ValueTB_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (Validator != null)
            {
                _newValidationResult = Validator.IsValid;
                // _lastValidationResult is null until the first text change, so the first change
                // always repaints. After that, the brushes change only when the validity flips.
                if (_lastValidationResult == null || ((bool)_lastValidationResult != _newValidationResult))
                {
                    _lastValidationResult = _newValidationResult;

                    if (_newValidationResult)
                    {
                        _scaleBorder.Background = Brushes.Transparent;
                        _midRect.BorderBrush = Application.Current.Resources["InputBorderBrush"] as SolidColorBrush;
                        GuiElements.Property.RemoveAdorner(_scaleBorder, AdornerKind.ColoredBorder);

                        /// ЕСЛИ ЦЕНТРАЛЬНЫЙ КОНТРОЛ В ФОКУСЕ ТО НАДО СОХРАНИТЬ СВЕТЯЮЩУЮСЯ ГРАНИЦУ
                        if (IsKeyboardFocused)
                        {
                            GuiElements.Property.AddColoredBorderAdorner(_scaleBorder, Application.Current.Resources["InputBorderFocusedBrush"] as SolidColorBrush);
                        }
                    }
                    else
                    {
                        _scaleBorder.Background = Application.Current.Resources["PopupErrorBckgndBrush"] as SolidColorBrush;
                        _midRect.BorderBrush = Application.Current.Resources["TextBoxErrorBorderBrush"] as SolidColorBrush;

                        // The old adorner is removed before the error adorner is added so that two
                        // coloured borders do not stack.
                        GuiElements.Property.RemoveAdorner(_scaleBorder, AdornerKind.ColoredBorder);
                        GuiElements.Property.AddColoredBorderAdorner(_scaleBorder, Application.Current.Resources["TextBoxErrorBorderBrush"] as SolidColorBrush);
                    }
                }
            }
        }

        /// <summary>
        /// Метод - обработка нажатия кнопки мыши на поле ввода
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ValueTB_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Focus();
        }

        /// <summary>
        /// Метод - обработка нажатия клавиатуры на поле ввода
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ValueTB_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Up || e.Key == Key.Down)
            {
                /// обновить источники данных
                _valueTB.GetBindingExpression(SpinControl.ValueProperty).UpdateSource();
            }
        }

        /// <summary>
        /// Метод - обработка скрола по полю ввода
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ValueTB_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            _valueTB.GetBindingExpression(SpinControl.ValueProperty).UpdateSource();
        }

        /// <summary>
        /// Метод - обработка отпускания кнопки мыши вне захваченного элемента
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Mouse_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            /// освободить мышь
            Encoder_FreeMouse();
        }

        /// <summary>
        /// Метод - устанавливает смещение
        /// </summary>
        /// <param name="val"></param>
        private void SetOffset(double val)
        {
            // The flag tells OnPropertyChanged that this change is internal, so it must not call
            // MoveScale again. The reset afterwards assumes the Offset setter returns normally.
            _externalSet = false;
            Offset = val;
            _externalSet = true;
        }

        /// <summary>
        /// Метод - захватывает мышку
        /// </summary>
        private void Encoder_CaptureMouse()
        {
            _clickPoint = GetCursorPosition();      /// зафиксировать точку в которой был курсор во время нажатия клавиши
            _oldPoint = _clickPoint;                /// сохранить её как старую точку начала прокрутки

            /// захватываем мышку
            Mouse.Capture(this);
            // The current override cursor is saved so that a cursor set by someone else is
            // restored instead of cleared.
            _cursorBackup = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.None;
            _isMouseCaptured = true;                /// отмечаем, что мышь захвачена
        }

        /// <summary>
        /// Метод - освобождает мышку
        /// </summary>
        private void Encoder_FreeMouse()
        {
            /// если мышка была захвачена
            if (_isMouseCaptured)
            {
                /// снимаем отметку о захвате
                _isMouseCaptured = false;

                /// возвратить курсор в точку начала движения
                GuiUtils.WinAPI.SetCursorPos((int)_clickPoint.X, (int)_clickPoint.Y);

                /// вернуть мышь
                Mouse.OverrideCursor = _cursorBackup;
                Mouse.Capture(null);
            }
        }

        /// <summary>
        /// Метод - позиция курсора в данный момент в системе координат монитора
        /// </summary>
        /// <returns></returns>
        private Point GetCursorPosition()
        {
            Point pos = Mouse.GetPosition(this);        /// получение позиции курсора в системе координат контрола

            /// возвращение позиции курсора в системе координат монитора
            return PointToScreen(pos);
        }

        /// <summary>
        /// Метод - смещает шкалу прокрутки
        /// </summary>
        /// <param name="delta"></param>
        private void MoveScale(double delta)
        {
            double newScalePos = _scaleTransform.X + delta;

            /// шаблон ещё не применён или шкала не имеет ширины
            if (_scaleBorder == null || _scaleBorder.ActualWidth <= 0)
            {
                _scaleTransform.X = newScalePos;
                return;
            }

            /// сдвигаем её на ширину прокручиваемой области вправо до вхождения в диапазон
            while (newScalePos > 0)
                newScalePos -= _scaleBorder.ActualWidth;

            /// сдвигаем её на ширину прокручиваемой области влево до вхождения в диапазон
            for (; newScalePos < -2 * _scaleBorder.ActualWidth; newScalePos += _scaleBorder.ActualWidth)
                ;

            /// устанавливаем новую позицию
            _scaleTransform.X = newScalePos;
        }

        /// <summary>
        /// Метод - перерисовка шкалы
        /// </summary>
        /// <param name="offset">смещение в предыдущем положениии</param>
        private void RedrawScale(double offset = 0)
        {
            _scale.Children.Clear();        /// удаляем элементы шкалы
            // A non-zero offset moves the scale before the redraw. A zero offset leaves the
            // transform as it is.
            if (offset != 0)
                /// нужно будет сдвинуть шкалу, иначе она будет в видимой зоне
                MoveScale(offset);

            /// рисуем новую, если есть, куда
            double spanX = 3 * _scaleBorder.ActualWidth / _scaleLinePeriod;
            // The comparison with a fractional spanX rounds the tick count up, so the last partial
            // period still gets a tick.
            for (int i = 0; i < spanX; i++)
                AddLineToScale(_scale.ActualHeight, i);
        }

        /// <summary>
        /// Метод -  рисование линии на шкале
        /// </summary>
        /// <param name="height">высота контрола</param>
        /// <param name="index">номер риски начиная с нулевой в левой части</param>
        void AddLineToScale(double height, int index)
        {
            Line myline = new Line()
            {
                X1 = 0,
                X2 = 0,
                Y1 = 0,
                Y2 = height - 8,

                StrokeThickness = 1,
                Stroke = _scaleBorder.BorderBrush,
            };

            Canvas.SetTop(myline, 4);
            // Ticks sit at the middle of each period. For example, with period 8 they fall at 4,
            // 12, 20 and so on.
            Canvas.SetLeft(myline, index * _scaleLinePeriod + _scaleLinePeriod * 0.5);
            _scale.Children.Add(myline);
        }

        /// <summary>
        /// Данные
        /// </summary>
        private Canvas _scale;
        private Border _scaleBorder;
        private Border _midRect;
        private SpinControl _valueTB;
        /// <summary>
        /// признак захвата мыши
        /// </summary>
        private bool _isMouseCaptured;
        private bool _restoreMousePosition;
        private bool _newValidationResult;
        private bool? _lastValidationResult = null;
        private double _lastValidVisualValue;
        /// <summary>
        /// координаи начала движения, конца, 
        /// </summary>
        private Point _newPoint, _oldPoint, _clickPoint;
        private Cursor _cursorBackup;   /// сохранённый курсор
        private TranslateTransform _scaleTransform;
        private System.Windows.Input.MouseButtonEventHandler _mbHandler;
        /// <summary>
        /// Переменная для того чтобы не подписываться на то что мы же сами и передаём при установке нового смещения
        /// </summary>
        private bool _externalSet = true;
    }
}
