/*
 * Edits a body's material, density, thickness and angle as dependency properties of a templated
 * control. Its default style supplies the text boxes and buttons, which the code finds by their
 * PART_ names. Changes to Material and Density are raised as events, and the two handbook buttons
 * only forward their clicks as events, so any lookup is left to subscribers. Handlers and range
 * validators are attached in Loaded and detached in Unloaded. While a spin box has focus, its
 * previous text is kept as a backup and put back if the box is left empty. PositiveButtonClick
 * checks only the fields that apply to DialogType and IsBody, and returns false at the first
 * invalid one.
 */
using GuiElements.UIControls;
using GuiElements.Utils;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using GuiElements.Dialogs.BaseDialogControls;

namespace GuiElements.Dialogs.CustomDialogs
{
    public partial class ObjectPropertiesDlg : UserControl, IBaseDialogControl
    {
        /// <summary>
        /// Selects which fields PositiveButtonClick checks. Solid adds thickness and Rotate adds
        /// angle to density; the two WOMaterial kinds check density only; Flat skips every check.
        /// </summary>
        public enum ObjPropDialogType
        {
            Solid,
            Rotate,
            Flat,
            SolidWOMaterial,
            RotateWOMaterial,
        }

        public static readonly DependencyProperty DialogTypeProperty =
            DependencyProperty.Register("DialogType", typeof(ObjPropDialogType), typeof(ObjectPropertiesDlg),
                                        new PropertyMetadata(ObjPropDialogType.Solid));

        /// <summary>
        /// When false, validation of all three spin boxes is switched off and PositiveButtonClick
        /// accepts any values.
        /// </summary>
        public static readonly DependencyProperty IsBodyProperty =
            DependencyProperty.Register("IsBody", typeof(bool), typeof(ObjectPropertiesDlg),
                new PropertyMetadata(true));

        public static readonly DependencyProperty ControlsEnabledProperty =
            DependencyProperty.Register("ControlsEnabled", typeof(bool), typeof(ObjectPropertiesDlg),
                new PropertyMetadata(true));

        public static readonly DependencyProperty MiSHandbookButtonVisibleProperty =
            DependencyProperty.Register("MiSHandbookButtonVisible", typeof(bool), typeof(ObjectPropertiesDlg),
                new PropertyMetadata(true));

        public ObjPropDialogType DialogType
        {
            get { return (ObjPropDialogType)GetValue(DialogTypeProperty); }
            set { SetValue(DialogTypeProperty, value); }
        }

        public bool IsBody
        {
            get { return (bool)GetValue(IsBodyProperty); }
            set { SetValue(IsBodyProperty, value); }
        }

        public bool ControlsEnabled
        {
            get { return (bool)GetValue(ControlsEnabledProperty); }
            set { SetValue(ControlsEnabledProperty, value); }
        }

        public bool MiSHandbookButtonVisible
        {
            get { return (bool)GetValue(MiSHandbookButtonVisibleProperty); }
            set { SetValue(MiSHandbookButtonVisibleProperty, value); }
        }

        public static readonly DependencyProperty MaterialProperty =
            DependencyProperty.Register("Material", typeof(string), typeof(ObjectPropertiesDlg),
                new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty DensityProperty =
            DependencyProperty.Register("Density", typeof(double), typeof(ObjectPropertiesDlg),
                new PropertyMetadata(0.0));

        public static readonly DependencyProperty ThicknessProperty =
            DependencyProperty.Register("Thickness", typeof(double), typeof(ObjectPropertiesDlg),
                new PropertyMetadata(0.0));

        public static readonly DependencyProperty AngleProperty =
            DependencyProperty.Register("Angle", typeof(double), typeof(ObjectPropertiesDlg),
                new PropertyMetadata(0.0));

        /// <summary>
        /// Raised only for button clicks; the control never opens a handbook itself.
        /// </summary>
        public event Action DensityHandbookButtonClick;
        public event Action MiSHandbookButtonClick;
        /// <summary>
        /// Raised from OnPropertyChanged on every change of the property, whether made by a
        /// binding, by code or by the clear button.
        /// </summary>
        public event Action<string> MaterialChanged;
        public event Action<double> DensityChanged;

        public string Material
        {
            get { return (string)GetValue(MaterialProperty); }
            set { SetValue(MaterialProperty, value); }
        }

        public double Density
        {
            get { return (double)GetValue(DensityProperty); }
            set { SetValue(DensityProperty, value); }
        }

        public double Thickness
        {
            get { return (double)GetValue(ThicknessProperty); }
            set { SetValue(ThicknessProperty, value); }
        }

        public double Angle
        {
            get { return (double)GetValue(AngleProperty); }
            set { SetValue(AngleProperty, value); }
        }

        private Window _dialogWindow;
        /// <summary>
        /// One backup shared by the three spin boxes, taken when any of them gets focus. Only the
        /// box that has focus at that moment uses it.
        /// </summary>
        private string _lastValue;

        private Button _clearButton;
        private ToolButton _densityHandbookButton;
        private ToolButton _misHandbookButton;

        private SpinControl _densityBox;
        private SpinControl _thicknessBox;
        private SpinControl _angleBox;

        static ObjectPropertiesDlg()
        {
            // Lets the control take its default style by type, which supplies the template and its
            // PART_ elements.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ObjectPropertiesDlg), new FrameworkPropertyMetadata(typeof(ObjectPropertiesDlg)));
        }

        /// <summary>
        /// Range bounds are read in Loaded, when each box gets a new NumericRangeValidator. Changes
        /// made after loading therefore take effect only on the next Loaded.
        /// </summary>
        public double DensityMinValue { get; set; } = 0.001;
        public double DensityMaxValue { get; set; } = 100.0;

        public double ThicknessMinValue { get; set; } = -1e6;
        public double ThicknessMaxValue { get; set; } = 1e6;

        public double AngleMinValue { get; set; } = -360;
        public double AngleMaxValue { get; set; } = 360;

        public ObjectPropertiesDlg()
        {
            InitializeComponent();
            Loaded += ObjectPropertiesDlg_Loaded;
            Unloaded += ObjectPropertiesDlg_Unloaded;
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // Validators exist only after Loaded, so an IsBody change before loading is left to
            // the EnableValidation call at the end of Loaded.
            if (e.Property == IsBodyProperty && IsLoaded)
            {
                EnableValidation((bool)e.NewValue);
            }
            else if (e.Property == MaterialProperty)
            {
                MaterialChanged?.Invoke(Material);
            }
            else if (e.Property == DensityProperty)
            {
                DensityChanged?.Invoke(Density);
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            //Находим спин-контролы и кнопки шаблона
            _clearButton = GetTemplateChild("PART_ClearButton") as Button;

            // Lookups use as, so a part missing from the template leaves its field null. Loaded
            // and Unloaded skip null parts.
            _densityBox = GetTemplateChild("PART_DensityBox") as SpinControl;
            _thicknessBox = GetTemplateChild("PART_ThicknessBox") as SpinControl;
            _angleBox = GetTemplateChild("PART_AngleBox") as SpinControl;

            _densityHandbookButton = GetTemplateChild("PART_DensityHandbookButton") as ToolButton;
            _misHandbookButton = GetTemplateChild("PART_MiSHandbookButton") as ToolButton;
        }

        private void ObjectPropertiesDlg_Loaded(object sender, RoutedEventArgs e)
        {
            // Kept in a field so that Unloaded detaches from the same window.
            _dialogWindow = Window.GetWindow(this);
            if (_dialogWindow != null)
            {
                _dialogWindow.Deactivated += DialogWindow_Deactivated;
            }

            if (_densityBox != null)
            {
                _densityBox.GotFocus += Spin_GotFocus;
                _densityBox.PreviewLostKeyboardFocus += Spin_PreviewLostKeyboardFocus;
                // A new validator is built on every Loaded from the current bounds; by default,
                // for example, density accepts 0.001 to 100.
                _densityBox.Validator = new NumericRangeValidator(DensityMinValue, DensityMaxValue);
            }

            if (_thicknessBox != null)
            {
                _thicknessBox.GotFocus += Spin_GotFocus;
                _thicknessBox.PreviewLostKeyboardFocus += Spin_PreviewLostKeyboardFocus;
                _thicknessBox.Validator = new NumericRangeValidator(ThicknessMinValue, ThicknessMaxValue);
            }

            if (_angleBox != null)
            {
                _angleBox.GotFocus += Spin_GotFocus;
                _angleBox.PreviewLostKeyboardFocus += Spin_PreviewLostKeyboardFocus;
                _angleBox.Validator = new NumericRangeValidator(AngleMinValue, AngleMaxValue);
            }

            if (_clearButton != null)
            {
                _clearButton.Click += ClearButton_Click;
            }

            if (_densityHandbookButton != null)
            {
                _densityHandbookButton.Click += DensityHandbookButton_Click;
            }

            if (_misHandbookButton != null)
            {
                _misHandbookButton.Click += MiSHandbookButton_Click;
            }

            //Включаем/выключаем валидацию в зависимости от того, является ли объект телом
            EnableValidation(IsBody);
        }

        private void ObjectPropertiesDlg_Unloaded(object sender, RoutedEventArgs e)
        {
            // Every handler attached in Loaded is detached here, so a control that is unloaded and
            // loaded again does not get each event twice.
            if (_dialogWindow != null)
            {
                _dialogWindow.Deactivated -= DialogWindow_Deactivated;
            }

            if (_densityBox != null)
            {
                _densityBox.GotFocus -= Spin_GotFocus;
                _densityBox.PreviewLostKeyboardFocus -= Spin_PreviewLostKeyboardFocus;
            }

            if (_thicknessBox != null)
            {
                _thicknessBox.GotFocus -= Spin_GotFocus;
                _thicknessBox.PreviewLostKeyboardFocus -= Spin_PreviewLostKeyboardFocus;
            }

            if (_angleBox != null)
            {
                _angleBox.GotFocus -= Spin_GotFocus;
                _angleBox.PreviewLostKeyboardFocus -= Spin_PreviewLostKeyboardFocus;
            }

            if (_clearButton != null)
            {
                _clearButton.Click -= ClearButton_Click;
            }

            if (_densityHandbookButton != null)
            {
                _densityHandbookButton.Click -= DensityHandbookButton_Click;
            }

            if (_misHandbookButton != null)
            {
                _misHandbookButton.Click -= MiSHandbookButton_Click;
            }
        }

        private void DialogWindow_Deactivated(object sender, EventArgs e)
        {
            // When the window loses activation while a spin box is focused, an emptied box gets
            // its backup text back, just as it would on losing focus.
            TextBox txtBox = Keyboard.FocusedElement as TextBox;
            if (txtBox != null)
            {
                if (txtBox == _densityBox || txtBox == _thicknessBox || txtBox == _angleBox)
                {
                    CheckAndRestoreBackUpValue(txtBox);
                }
            }
        }

        private void Spin_GotFocus(object sender, RoutedEventArgs e)
        {
            // The spin boxes are handled as text boxes. The text at focus time is the value
            // restored if the user empties the box.
            _lastValue = (sender as TextBox).Text;
        }

        private void Spin_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var tb = sender as TextBox;
            var cm = e.NewFocus as ContextMenu;
            // Focus moving to this box's own context menu does not count as leaving it, so the
            // backup is not applied. Moving to any other element, including another control's
            // menu, restores an empty box.
            if (cm == null || cm.PlacementTarget != tb)
            {
                CheckAndRestoreBackUpValue(tb);
            }
        }

        private void CheckAndRestoreBackUpValue(TextBox tb)
        {
            // Only an empty text is replaced; invalid but non-empty text is left for validation to
            // report.
            if (tb != null && string.IsNullOrEmpty(tb.Text))
            {
                //Восстанавливаем значение из резервной копии, когда пользователь очистил содержимое поля уже после перехода к другому полю
                tb.Text = _lastValue;
            }
        }

        private void ClearButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting Material also raises MaterialChanged through OnPropertyChanged.
            Material = string.Empty;
        }

        /// <summary>
        /// Нажатие на кнопку "Справочник"
        /// </summary>
        private void DensityHandbookButton_Click(object sender, RoutedEventArgs e)
        {
            DensityHandbookButtonClick?.Invoke();
        }

        /// <summary>
        /// Нажатие на кнопку открытия МИС-справочника
        /// </summary>
        private void MiSHandbookButton_Click(object sender, RoutedEventArgs e)
        {
            MiSHandbookButtonClick?.Invoke();
        }

        private void EnableValidation(bool enable)
        {
            // Requires that all three template parts exist and that Loaded has given each box a
            // validator.
            _densityBox.Validator.EnableValidation = enable;
            _thicknessBox.Validator.EnableValidation = enable;
            _angleBox.Validator.EnableValidation = enable;
        }

        private bool CheckSpinControlValidation(SpinControl control)
        {
            // A null control, such as a part missing from the template, counts as invalid.
            if (control != null)
            {
                // Only the focused box can hold text not yet committed. Empty text is restored
                // from the backup, and any other text becomes the new backup.
                if (control.IsKeyboardFocusWithin)
                {
                    if (string.IsNullOrEmpty(control.Text))
                    {
                        control.Text = _lastValue; //Восстанавливаем из резервной копии, если пользователь очистил содержимое поля уже после перехода к другому полю
                    }
                    else
                    {
                        _lastValue = control.Text;
                    }

                    // Pushes the box's Value to its binding source right away, instead of waiting
                    // for focus to leave the box.
                    BindingExpression be = BindingOperations.GetBindingExpression(control, SpinControl.ValueProperty);
                    if (be != null)
                    {
                        be.UpdateSource();
                    }
                }
                // On an invalid value the message is shown, and the box is focused with its text
                // selected so the user can retype it; the caller then gets false.
                if (!control.IsValidValue)
                {
                    control.Validator.ShowMessage();
                    control.Focus();
                    control.SelectAll();
                    return false;
                }
                return true;
            }
            return false;
        }

        #region IDialogControl members
        public virtual bool PositiveButtonClick()
        {
            // Example: with IsBody true and DialogType Rotate, density is checked, then angle,
            // stopping at the first failure. Solid checks density and thickness, the WOMaterial
            // kinds check density only, and Flat or IsBody false returns true at once.
            if (IsBody &&
                DialogType != ObjPropDialogType.Flat)
            {
                //Материал не валидируется - допускается создание объекта с пустым материалом! 
                //Значения плотности, толщины и угла проверяются на корректность
                if (!CheckSpinControlValidation(_densityBox))
                {
                    return false;
                }

                switch (DialogType)
                {
                    case ObjPropDialogType.Solid:
                        if (!CheckSpinControlValidation(_thicknessBox))
                        {
                            return false;
                        }
                        break;
                    case ObjPropDialogType.Rotate:
                        if (!CheckSpinControlValidation(_angleBox))
                        {
                            return false;
                        }
                        break;
                }
            }
            return true;
        }

        public virtual bool NegativeButtonClick()
        {
            // This handler and the others below return true without checks. GetData returns null,
            // so values are read through the dependency properties.
            return true;
        }

        public virtual bool CancelButtonClick()
        {
            return true;
        }

        public virtual bool AdditionalButtonClick()
        {
            return true;
        }

        public virtual void HelpButtonClick() { }

        public virtual object GetData() { return null; }

        public virtual UIElement GetElementToFocus() { return null; }

        public void OnParentNotify(IntPtr wParam, IntPtr lParam) { }
        #endregion
    }
}
