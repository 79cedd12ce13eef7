/*
 * A status row with a header text, a value text and one icon per state. Setting CurrentState shows
 * the matching icon, decides whether both texts are visible, and starts or stops a rotation
 * animation on the progress icon. Three flags set by the owner control whether icons change at all
 * and whether the texts appear in the progress and done states. All icons start hidden, so nothing
 * shows until the first state is set.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;


namespace KDPackageBuilder_MainApp
{
    /// <summary>
    /// Логика взаимодействия для InfoBlock.xaml
    /// </summary>
    public partial class InfoBlock : UserControl
    {
        #region Внутренние типы
            /// <summary>
            /// FailIcon and ReportFailIcon use the same icon and differ only in text: FailIcon
            /// hides the texts, ReportFailIcon shows them.
            /// </summary>
            public enum State
            {
                Stop,
                Done,
                FailIcon,
                ReportFailIcon,
                Waiting,
                Progress,
                Warning
            }
        #endregion

        #region Внутренние поля
            /// <summary>
            /// Maps each state to its icon element; every enum value needs an entry, or the
            /// CurrentState lookup throws.
            /// </summary>
            Dictionary<State, FrameworkElement> icons = new Dictionary<State, FrameworkElement>();

            /// <summary>
            /// The icon shown now, so the next state change hides only that one; it is null until a
            /// state is first set while icons are allowed.
            /// </summary>
            FrameworkElement m_currentIcon;
            State m_currentState;

            /// <summary>
            /// True while the spin runs on the progress icon, so leaving Progress stops it once.
            /// </summary>
            bool m_animationEnabled;
        #endregion

        #region Конструктор
        public InfoBlock()
        {
            InitializeComponent();

            icons.Add(State.Stop, stopIcon);
            icons.Add(State.Done, okIcon);
            icons.Add(State.FailIcon, failIcon);
            icons.Add(State.ReportFailIcon, failIcon);
            icons.Add(State.Waiting, waitingIcon);
            icons.Add(State.Progress, progressIcon);
            icons.Add(State.Warning, warningIcon);

            foreach (var icon in icons)
                icon.Value.Visibility = Visibility.Hidden;

            ContentVisibility = Visibility.Visible;
            // All three flags default to true, so a new block shows its icon and texts in every
            // state until the owner turns them off.
            CanShowIcon = CanShowContentInProcessState = CanShowContentInOkState = true;
        }
        #endregion

        #region Внешние свойства
            public bool CanShowIcon { get; set; }
            public bool CanShowContentInProcessState { get; set; }
            public bool CanShowContentInOkState { get; set; }

            public State CurrentState
            {
                get => m_currentState;
                set
                {
                    m_currentState = value;

                    // With CanShowIcon false, icons are left as they are; if it is turned off
                    // after a state was set, the last icon stays visible.
                    if (CanShowIcon)
                    {
                        if (m_currentIcon != null)
                            m_currentIcon.Visibility = Visibility.Hidden;

                        m_currentIcon = icons[m_currentState];
                        m_currentIcon.Visibility = Visibility.Visible;
                    }

                    switch (m_currentState)
                    {
                        case State.Waiting:
                        case State.Stop:
                        case State.FailIcon:
                            ContentVisibility = Visibility.Hidden;
                            break;

                        case State.Done:
                            ContentVisibility = CanShowContentInOkState ? Visibility.Visible : Visibility.Hidden;
                            break;

                        // Each entry into Progress starts a 0 to 360 degree rotation lasting 0.7 s
                        // and repeating forever, which replaces any animation already on the
                        // angle.
                        case State.Progress:
                            progressIcon.RenderTransform.BeginAnimation(System.Windows.Media.RotateTransform.AngleProperty,
                                                                        new DoubleAnimation
                                                                        {
                                                                            From = 0,
                                                                            To = 360,
                                                                            Duration = System.TimeSpan.FromSeconds(.7d),
                                                                            RepeatBehavior = RepeatBehavior.Forever
                                                                        });

                            m_animationEnabled = true;

                            ContentVisibility = CanShowContentInProcessState ? Visibility.Visible : Visibility.Hidden;
                            break;

                        case State.Warning:
                        case State.ReportFailIcon:
                            ContentVisibility = Visibility.Visible;
                            break;
                    }

                    // Runs after the switch, so any state other than Progress removes the
                    // animation from the angle property.
                    if (State.Progress != m_currentState && m_animationEnabled)
                    {
			            progressIcon.RenderTransform.BeginAnimation(System.Windows.Media.RotateTransform.AngleProperty,
                                                                    null);
                        m_animationEnabled = false;
                    }
                }
            }

            /// <summary>
            /// Header and value texts share one visibility; the getter reads only the value text.
            /// </summary>
            private Visibility ContentVisibility
            {
                get => valueText.Visibility;
                set
                {
                    headerText.Visibility = valueText.Visibility = value;
                }
            }

            public string HeaderText
            {
                get => headerText.Text;
                set
                {
                    headerText.Text = value;
                }
            }

            public string ValueText 
            {
                get => valueText.Text;
                set 
                { 
                    valueText.Text = value; 
                }
            }
        #endregion
    }
}
