/*
 * A self-dismissing notification control that lives inside a MessageFeedControl. When it loads, it
 * finds its container, fades in and starts a display timer. Either the timer tick or a mouse click
 * calls _HideSelf, which fades the message out, unless Unclosed is set. When the fade-out
 * completes, or immediately in test mode, it reports itself to the container's OnMessageHidden.
 * One DoubleAnimation instance is reused for both fades, and its To value (1 or 0) tells the
 * shared completion handler which fade has ended.
 */
namespace GuiElements.MessageFeed
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;
    using System.Windows.Threading;
    using GuiElements;
    using GuiUtils;

    /// <summary>
    /// Базовый класс уведомлений
    /// </summary>
    abstract class BaseMessage : Control
    {
        #region Fields

        #region [Public]: Dependency Properties

        /// <summary>
        /// Сообщение
        /// </summary>
        public static readonly DependencyProperty MessageProperty =
            DependencyProperty.Register("Message", typeof(string), typeof(BaseMessage), new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// Флаг оставить сообщение открытым
        /// </summary>
        public static readonly DependencyProperty UnclosedProperty =
            DependencyProperty.Register("Unclosed", typeof(bool), typeof(BaseMessage), new UIPropertyMetadata(false));

        #endregion Dependency Properties

        #region [Private]: Fields

        /// <summary>
        /// Контейнер посланий
        /// </summary>
        private MessageFeedControl _messageFeedContainer;

        /// <summary>
        /// Таймер, показывающий, сколько времени сообщение видно на экран до самоисчезания
        /// </summary>
        private DispatcherTimer _displayTimeout;

        /// <summary>
        /// Анимация исчезновения сообщения
        /// </summary>
        private DoubleAnimation _disappearanceAnimation;

        #endregion Fields

        #endregion Fields

        #region Properties

        #region [Public] {Get: +; Set: +}

        /// <summary>
        /// Сообщение
        /// </summary>
        public string Message
        {
            get { return (string)GetValue(MessageProperty); }
            set { this.SetValue(MessageProperty, value); }
        }

        /// <summary>
        /// Флаг оставить сообщение открытым
        /// </summary>
        public bool Unclosed
        {
            get { return (bool)GetValue(UnclosedProperty); }
            set { this.SetValue(UnclosedProperty, value); }
        }

        #endregion

        #endregion Properties

        /// <summary>
        /// Конструктор
        /// </summary>
        public BaseMessage()
        {
            // The container, timer and animation are all created in _Loaded, so _HideSelf and
            // _Unloaded depend on Loaded having fired first.
            Loaded += _Loaded;
            Unloaded += _Unloaded;
        }

        #region Tools

        /// <summary>
        /// Скрытие сообщения, если оно не помечено как незакрываемое.
        /// </summary>
        private void _HideSelf()
        {
            // An Unclosed message ignores both the timer and clicks, so it stays until something
            // else removes it.
            if (!Unclosed)
            {
                // The handler is detached and the timer stopped so that no further tick can start
                // a second fade-out.
                _displayTimeout.Tick -= _DisplayTimeout_Tick;
                _displayTimeout.Stop();
                if (!GuiSettings.ProductInfo.IsTestMode)
                {
                    // Setting To to 0 on the reused animation switches it to a fade-out, which
                    // starts from the current opacity because no From value is set.
                    _disappearanceAnimation.To = 0;
                    _disappearanceAnimation.Completed += _Disappearance_Completed;
                    BeginAnimation(OpacityProperty, _disappearanceAnimation);                    
                }
                else
                {
                    // In test mode no animation object exists, so the container is notified at
                    // once.
                    _messageFeedContainer.OnMessageHidden(this);                    
                }
            }
        }

        private void _Disappearance_Completed(object sender, EventArgs e)
        {
            // The handler is detached here and re-attached in _HideSelf, so each fade raises
            // exactly one completion call.
            _disappearanceAnimation.Completed -= _Disappearance_Completed;
            
            // Removing the animation makes the property's local value effective again.
            BeginAnimation(OpacityProperty, null);

            // A To value of 0 marks the end of a fade-out, and a value of 1 marks the end of the
            // fade-in started in _Loaded.
            if (_disappearanceAnimation.To == 0)
            {
                Visibility = System.Windows.Visibility.Collapsed;
                _messageFeedContainer.OnMessageHidden(this);

            }
            else
            {
                // This clears the local Opacity of 0 set in _Loaded, so the fully shown message
                // keeps its default or styled opacity and does not drop back to invisible.
                ClearValue(OpacityProperty);
            }
        }

        #endregion Tools

        #region Event: Handlers

        private void _Loaded(object sender, RoutedEventArgs e)
        {
            // получаем ссылку на контейнер
            _messageFeedContainer = VisualTreeHelper.GetParent<MessageFeedControl>(this, null);

            if (!GuiSettings.ProductInfo.IsTestMode)
            {
                // The message starts transparent so that the animation to 1 below shows it as a
                // fade-in.
                Opacity = 0;
                _disappearanceAnimation = new DoubleAnimation(1, (Duration)Application.Current.Resources["MessageDisappearanceDuration"]);
                _disappearanceAnimation.Completed += _Disappearance_Completed;
                BeginAnimation(OpacityProperty, _disappearanceAnimation);
            }

            this.MouseDown += _BaseMessage_MouseDown;

            // коллапсим по таймеру
            _displayTimeout = new DispatcherTimer() { Interval = (TimeSpan)Application.Current.Resources["MessageDisplayedTimeout"] };
            _displayTimeout.Tick += _DisplayTimeout_Tick;
            _displayTimeout.Start();
        }

        private void _Unloaded(object sender, RoutedEventArgs e)
        {
            // Stopping the timer on unload prevents a tick from running _HideSelf on a detached
            // message.
            _displayTimeout.Tick -= _DisplayTimeout_Tick;
            _displayTimeout.Stop();

            this.MouseDown -= _BaseMessage_MouseDown;
        }

        private void _BaseMessage_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            _HideSelf();
        }

        private void _DisplayTimeout_Tick(object sender, EventArgs e)
        {
            _HideSelf();
        }

        #endregion Event: Handlers
    }
}
