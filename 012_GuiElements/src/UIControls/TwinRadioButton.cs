/*
 * Toggle button drawn as a two-option switch whose runner slides along PART_RunnerGrid: when
 * checked, the PART_MoveRunner transform moves to the right end, and when unchecked it goes back
 * to zero. Template parts are read in OnApplyTemplate, and the Checked/Unchecked handlers are
 * attached only on Loaded. OnClick sets a non-zero animation duration just around the base click,
 * so only clicks animate, while other IsChecked changes jump at once. The Return key is swallowed
 * so Enter does not toggle it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;

using GuiElements.GuiSettings;

namespace GuiElements.UIControls 
{
    public class TwinRadioButton : System.Windows.Controls.Primitives.ToggleButton
    {
        static TwinRadioButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TwinRadioButton), new FrameworkPropertyMetadata(typeof(TwinRadioButton)));
        }

        public TwinRadioButton()
        {
            Loaded += TwinRadioButton_Loaded;
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Return is ignored in both the preview and the bubbling key handlers, so it never
            // reaches the ToggleButton logic.
            if(e.Key != Key.Return)
                base.OnPreviewKeyDown(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key != Key.Return)
                base.OnKeyDown(e);
        }

        #region IsChecked event handling

        private void TwinRadioButton_Loaded(object sender, RoutedEventArgs e)
        {
            // Attached here rather than in the constructor, so an IsChecked value set before
            // loading does not start an animation.
            Checked += TwinRadioButton_CheckedUnchecked;
            Unchecked += TwinRadioButton_CheckedUnchecked;

            bool? isChecked = IsChecked;
            if (isChecked.GetValueOrDefault() && _runnerGrid != null && _runner != null)
            {
                // An already checked button is placed at its end directly: a grid 60 wide and 20
                // high puts the runner at X = 40.
                _moveRunner.X = _runnerGrid.ActualWidth - _runnerGrid.ActualHeight;
            }
            if (ProductInfo.IsTestMode && !string.IsNullOrEmpty(Uid))
            {
                _runnerGrid.Uid = string.Empty;
            }
        }

        private void TwinRadioButton_CheckedUnchecked(object sender, RoutedEventArgs e)
        {
            // Determine the direction depending
            // if the second option is checked or not.
            bool? isChecked = IsChecked;
            if (isChecked.HasValue && isChecked.Value)
            {
                if (_runnerGrid != null && _runner != null)
                {
                    double to = _runnerGrid.ActualWidth - _runnerGrid.ActualHeight;
                    SlideAnimation(0, to, _animationDuration);
                }
            }
            else if (_moveRunner != null)
            {
                // Starts from the current X, which is the held end value of any earlier animation,
                // so a half-finished slide reverses from where it is.
                SlideAnimation(_moveRunner.X, 0, _animationDuration);
            }
        }
        #endregion

        #region Members

        /// <summary>
        /// Both texts default to empty, and TextVisibility defaults to true.
        /// </summary>
        public static readonly DependencyProperty Text1Property = DependencyProperty.Register("Text1", typeof(string), typeof(TwinRadioButton), new UIPropertyMetadata(string.Empty));
        public static readonly DependencyProperty Text2Property = DependencyProperty.Register("Text2", typeof(string), typeof(TwinRadioButton), new UIPropertyMetadata(string.Empty));
        public static readonly DependencyProperty TextVisibilityProperty = DependencyProperty.Register("TextVisibility", typeof(bool), typeof(TwinRadioButton), new UIPropertyMetadata(true));
        public static readonly DependencyProperty ValueProperty;

        private Grid _runnerGrid;
        private Rectangle _runner;
        private TranslateTransform _moveRunner;
        private Duration _animationDuration;

        public string Text1
        {
            get 
            {
                return (string)GetValue(Text1Property);
            }
            set 
            {
                SetValue(Text1Property, value);
            }
        }

        public string Text2
        {
            get 
            {
                return (string)GetValue(Text2Property);
            }
            set 
            {
                SetValue(Text2Property, value);
            }
        }

        public bool TextVisibility
        {
            get
            {
                return (bool)GetValue(TextVisibilityProperty);
            }
            set 
            {
                SetValue(TextVisibilityProperty, value);
            }
        }
        
        #endregion

        #region Button logic

        public void Click()
        {
            OnClick();
        }

        protected override void OnClick()
        {
            // SlideAnimation receives the duration as an argument during base.OnClick, so
            // resetting it afterwards does not shorten the queued animation.
            _animationDuration = (Duration)Application.Current.Resources["ToolBarSegmentResizeDuration"];

            base.OnClick();

            _animationDuration = TimeSpan.FromSeconds(0);
        }

        #endregion

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Parts are cast with as, so a template lacking one leaves the field null; the
            // handlers check for that before moving the runner.
            _runnerGrid = GetTemplateChild("PART_RunnerGrid") as Grid;
            _runner = GetTemplateChild("PART_Runner") as Rectangle;
            _moveRunner = GetTemplateChild("PART_MoveRunner") as TranslateTransform;

            _animationDuration = TimeSpan.FromSeconds(0);
        }

        #region Animation

        private void SlideAnimation(double from, double to, Duration duration)
        {
            // Queued at Background priority, below layout and render, so the animation starts
            // after pending layout and rendering work.
            Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => 
                { 
                    var translateXAnimation = new DoubleAnimation(from, to, duration); 
                    // BeginAnimation replaces any running animation on X and by default holds the
                    // end value afterwards.
                    _moveRunner.BeginAnimation(TranslateTransform.XProperty, translateXAnimation);
                }));
        }

        #endregion
    }
}
