using System;
using System.Windows.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Media.Animation;

namespace GuiElements.UIControls
{
    /// <summary>
    /// Progress bar with a FilePath property, a fill width computed in code, and an indeterminate
    /// animation added at load time.
    /// </summary>
    public class FileProgressBar : ProgressBar
    {
        public static readonly DependencyProperty FilePathProperty;

        public string FilePath
        {
            get { return (string)GetValue(FilePathProperty); }
            set { SetValue(FilePathProperty, value); }
        }

        static FileProgressBar()
        {
            // Makes the control look up a default style keyed by this type instead of ProgressBar.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FileProgressBar), new FrameworkPropertyMetadata(typeof(FileProgressBar)));
            // FilePath defaults to an empty string, not null.
            FilePathProperty = DependencyProperty.Register("FilePath", typeof(string), typeof(FileProgressBar), new FrameworkPropertyMetadata(string.Empty));
        }

        public FileProgressBar()
        {
            Loaded += FileProgressBar_Loaded;
        }

        /// <summary>
        /// Нужно при загрузке задать размер Indicator'а, т.к. из-за анимации он выставляется неверно
        /// </summary>
        void FileProgressBar_Loaded(object sender, RoutedEventArgs e)
        {
            if (_indicatorFill != null)
            {
                // The fill width is the fraction Value/(Maximum - Minimum) of the current width.
                // For example, Value 25 with range 0..100 on a 200 px bar gives 50 px.
                _indicatorFill.Width = ActualWidth * (Value / (Maximum - Minimum));
            }

            if (_mainGrid != null)
            {
                // Adds an "Indeterminate" state only when the grid returns a state-group
                // collection.
                var vsgs = VisualStateManager.GetVisualStateGroups(_mainGrid);
                if (vsgs != null)
                {
                    var group = new VisualStateGroup()
                                    {
                                        Name = "CommonSates",
                                    };
                    var state = new VisualState()
                                    {
                                        Name = "Indeterminate",
                                    };
                    state.Storyboard = new Storyboard()
                                           {
                                               RepeatBehavior = RepeatBehavior.Forever
                                           };
                    // Moves the runner from one width left of the bar to one width right every 2
                    // seconds, repeating forever. The width is read once here, so later resizing
                    // does not change the distance.
                    var da = new DoubleAnimation()
                                 {
                                     From = -1 * ActualWidth,
                                     To = ActualWidth,
                                     Duration = new Duration(new TimeSpan(0, 0, 2)),
                                     RepeatBehavior = RepeatBehavior.Forever
                                 };
                    Storyboard.SetTargetName(da, "PART_Runner");
                    // "X" is a TranslateTransform property, so PART_Runner must be a
                    // TranslateTransform in the template.
                    Storyboard.SetTargetProperty(da, new PropertyPath("X"));

                    state.Storyboard.Children.Add(da);

                    group.States.Add(state);

                    vsgs.Add(group);
                }
            }
        }

        TranslateTransform _runner;
        Rectangle _indicatorFill;
        Grid _mainGrid;

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call ApplyTemplate. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Template parts are optional. A missing or wrong-typed part becomes null, and the
            // code that uses it is skipped.
            _mainGrid = GetTemplateChild("PART_Grid") as Grid;
            _runner = GetTemplateChild("PART_Runner") as TranslateTransform;
            _indicatorFill = GetTemplateChild("PART_IndicatorFill") as Rectangle;
        }

        /// <summary>
        /// Called when a property on this object has been changed and forwards the event to OnPropertyChanged.
        /// </summary>
        /// <param name="e">Event data that describes the property that changed, as well as old and new values.</param>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // Only a change of Value resizes the fill. Changes to Minimum, Maximum or size keep
            // the old width until the next Value change.
            if (e.Property == ValueProperty)
            {
                if (_indicatorFill != null)
                {
                    _indicatorFill.Width = ActualWidth*(Value/(Maximum - Minimum));
                }
            }
        }

    }
}
