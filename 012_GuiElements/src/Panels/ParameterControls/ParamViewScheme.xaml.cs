/*
 * Shows a set of projection-view toggles whose on/off state lives as bit flags in the model's
 * Views value, and rearranges them for first-angle or third-angle layout. The model is read from
 * DataContext on Loaded, which also applies the layout (SetMode), dims or highlights each view
 * (ResolveViews) and subscribes to the model's PropertyChanged; Unloaded drops that subscription.
 * A click toggles one flag, refreshes the opacities and raises a CommandExecutedEvent carrying the
 * whole flag set as an int. Later changes to Views or IsFirstAngle coming from the model re-run
 * ResolveViews or SetMode.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GuiElements.Commands;
using GuiElements.Panels.Model;

namespace GuiElements.Panels.ParameterControls
{
    /// <summary>
    /// Interaction logic for ParamViewScheme.xaml
    /// </summary>
    public partial class ParamViewScheme : UserControl
    {
        /// <summary>
        /// Set only in Loaded, so a DataContext that changes after loading is not picked up until
        /// the control is loaded again.
        /// </summary>
        private ParamViewSchemeModel _model;
        
        public ParamViewScheme()
        {
            InitializeComponent();
            // Subscribing in Loaded and unsubscribing in Unloaded stops the model holding on to a
            // control that has left the tree, and stops duplicate subscriptions when WPF loads the
            // same control again.
            Loaded += ParamViewScheme_Loaded;
            Unloaded += ParamViewScheme_Unloaded;
        }

        private void ParamViewScheme_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_model != null)
            {
                _model.PropertyChanged -= Model_PropertyChanged;
            }
            RequestBringIntoView -= ParamViewScheme_RequestBringIntoView;
        }
        private void ParamViewScheme_Loaded(object sender, RoutedEventArgs e)
        {
            _model = DataContext as ParamViewSchemeModel;
            if (_model != null)
            {
                SetMode();
                ResolveViews();
                _model.PropertyChanged += Model_PropertyChanged;
            }
            // Marking RequestBringIntoView handled stops the request bubbling to an enclosing
            // ScrollViewer, so focusing or clicking this control does not scroll its container.
            RequestBringIntoView += ParamViewScheme_RequestBringIntoView;
        }

        private void ParamViewScheme_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// True only when every bit of val is set in Views.
        /// </summary>
        private bool IsChecked(ParamViewSchemeModel.ViewsEnum val)
        {
            return (_model.Views & val) == val;
        }

        private void Check(ParamViewSchemeModel.ViewsEnum val)
        {
            _model.Views = _model.Views | val;
        }

        private void Uncheck(ParamViewSchemeModel.ViewsEnum val)
        {
            // Clears val's bits through an int round trip. Example: with Front and Up set,
            // Uncheck(Up) leaves only Front.
            _model.Views = (ParamViewSchemeModel.ViewsEnum)((int)_model.Views & ~(int)val);
        }

        /// <summary>
        /// Flips one view. Example: with Front and Up set, clicking Up finds it checked, clears it,
        /// and ResolveViews then dims _up to 0.4.
        /// </summary>
        private void ProcessClick(ParamViewSchemeModel.ViewsEnum val)
        {
            if (IsChecked(val))
            {
                Uncheck(val);
            }
            else
            {
                Check(val);
            }
            // Called directly, so the opacities update without depending on a PropertyChanged
            // notification from the model.
            ResolveViews();
            // The value sent is the full flag set cast to int, not just the view that was clicked.
            RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new ProcessCommandParams(ProcessMessages.NEW_VALUE, _model.Id, (int)_model.Views)));
        }

        private void _Front_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Clicks are ignored while the model is disabled or read-only. The other six handlers
            // follow the same pattern.
            if (_model.IsEnabled && !_model.IsReadOnly)
            {
                ProcessClick(ParamViewSchemeModel.ViewsEnum.Front);
            }
        }

        private void _Rear_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (_model.IsEnabled && !_model.IsReadOnly)
            {
                ProcessClick(ParamViewSchemeModel.ViewsEnum.Rear);
            }
        }

        private void _Up_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (_model.IsEnabled && !_model.IsReadOnly)
            {
                ProcessClick(ParamViewSchemeModel.ViewsEnum.Up);
            }
        }

        private void _Down_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (_model.IsEnabled && !_model.IsReadOnly)
            {
                ProcessClick(ParamViewSchemeModel.ViewsEnum.Down);
            }
        }

        private void _Left_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (_model.IsEnabled && !_model.IsReadOnly)
            {
                ProcessClick(ParamViewSchemeModel.ViewsEnum.Left);
            }
        }

        private void _Right_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (_model.IsEnabled && !_model.IsReadOnly)
            {
                ProcessClick(ParamViewSchemeModel.ViewsEnum.Right);
            }
        }

        private void _Iso_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (_model.IsEnabled && !_model.IsReadOnly)
            {
                ProcessClick(ParamViewSchemeModel.ViewsEnum.Iso);
            }
        }

        private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Names are compared ordinally. Other names, including a null name, trigger neither
            // refresh.
            if (string.CompareOrdinal(e.PropertyName, "Views") == 0)
            {
                ResolveViews();
            }
            else if (string.CompareOrdinal(e.PropertyName, "IsFirstAngle") == 0)
            {
                SetMode();
            }
        }

        /// <summary>
        /// Checked views get full opacity (1.0) and unchecked views 0.4, so the state can be seen
        /// without any extra visuals.
        /// </summary>
        private void ResolveViews()
        {
            if (IsChecked(ParamViewSchemeModel.ViewsEnum.Front))
            {
                _front.Opacity = 1.0;
            }
            else
            {
                _front.Opacity = 0.4;
            }
            if (IsChecked(ParamViewSchemeModel.ViewsEnum.Rear))
            {
                _rear.Opacity = 1.0;
            }
            else
            {
                _rear.Opacity = 0.4;
            }
            if (IsChecked(ParamViewSchemeModel.ViewsEnum.Up))
            {
                _up.Opacity = 1.0;
            }
            else
            {
                _up.Opacity = 0.4;
            }
            if (IsChecked(ParamViewSchemeModel.ViewsEnum.Down))
            {
                _down.Opacity = 1.0;
            }
            else
            {
                _down.Opacity = 0.4;
            }
            if (IsChecked(ParamViewSchemeModel.ViewsEnum.Left))
            {
                _left.Opacity = 1.0;
            }
            else
            {
                _left.Opacity = 0.4;
            }
            if (IsChecked(ParamViewSchemeModel.ViewsEnum.Right))
            {
                _right.Opacity = 1.0;
            }
            else
            {
                _right.Opacity = 0.4;
            }
            if (IsChecked(ParamViewSchemeModel.ViewsEnum.Iso))
            {
                _iso.Opacity = 1.0;
            }
            else
            {
                _iso.Opacity = 0.4;
            }
        }


        /// <summary>
        /// The two branches swap positions. Up and down trade rows 2 and 0, right and rear trade
        /// columns 0 and 3, and front and left trade columns 1 and 2.
        /// </summary>
        private void SetMode()
        {
            if (_model.IsFirstAngle)
            {
                Grid.SetColumn(_front, 1);

                Grid.SetColumn(_rear, 3);
                // The margin key follows the new position, not the element. Column 3 always gets
                // ViewSchemeLeftMargin, column 0 ViewSchemeRightMargin, row 2 ViewSchemeUpMargin
                // and row 0 ViewSchemeDownMargin. SetResourceReference keeps each margin tracking
                // its resource if that resource changes.
                _rear.SetResourceReference(MarginProperty, "ViewSchemeLeftMargin");

                Grid.SetColumn(_up, 1);
                Grid.SetRow(_up, 2);
                _up.SetResourceReference(MarginProperty, "ViewSchemeUpMargin");

                Grid.SetColumn(_down, 1);
                Grid.SetRow(_down, 0);
                _down.SetResourceReference(MarginProperty, "ViewSchemeDownMargin");

                Grid.SetColumn(_left, 2);

                Grid.SetColumn(_right, 0);
                _right.SetResourceReference(MarginProperty, "ViewSchemeRightMargin");
            }
            else
            {
                Grid.SetColumn(_front, 2);

                Grid.SetColumn(_rear, 0);
                // Only this branch sets _rear's row; the first-angle branch leaves whatever row
                // _rear already has.
                Grid.SetRow(_rear, 1);
                _rear.SetResourceReference(MarginProperty, "ViewSchemeRightMargin");

                Grid.SetColumn(_up, 2);
                Grid.SetRow(_up, 0);
                _up.SetResourceReference(MarginProperty, "ViewSchemeDownMargin");

                Grid.SetColumn(_down, 2);
                Grid.SetRow(_down, 2);
                _down.SetResourceReference(MarginProperty, "ViewSchemeUpMargin");

                Grid.SetColumn(_left, 1);

                Grid.SetColumn(_right, 3);
                _right.SetResourceReference(MarginProperty, "ViewSchemeLeftMargin");
            }
        }



    }
}
