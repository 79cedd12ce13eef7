/*
 * Builds and runs a reset or load confirmation dialog for UI customization, where the user picks
 * which of four areas the action applies to. The constructor fixes the dialog type and configures
 * a DialogBuilder with caption, positive button text, message, icon glyph, cancel and help
 * buttons. ShowDialog then runs it and returns the button recorded by the click handlers. While it
 * is open, each option check change re-evaluates whether the positive button is shown. After a
 * positive click, GetData returns the list of checked areas.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using GuiElements.Dialogs.BaseDialogControls;
using GuiElements.Localization.Provider;
using Property = GuiElements.Property;
using GuiElements.Properties;
using GuiElements.GuiSettings;

namespace GuiElements.Dialogs.CustomDialogs
{
    using Utils = GuiElements.Localization.Provider.Utils;
    public partial class UICustomizingMessageDlg : UserControl, IBaseDialogControl
    {
        /// <summary>
        /// Selects the caption, positive button text, message, icon glyph and window accent: Reset
        /// uses the warning brush, Load the info brush.
        /// </summary>
        public enum DlgType
        {
            Reset,
            Load
        }

        /// <summary>
        /// One value per checkbox, in order: _option1 is Ribbon, _option2 ContextPanel, _option3
        /// Shortcuts, _option4 Templates.
        /// </summary>
        public enum ResultOptions
        {
            Ribbon,
            ContextPanel,
            Shortcuts,
            Templates
        }

        public DlgType Type { get; private set; }
        public Buttons Result { get; private set; }

        private DialogBuilder _builder;
        private static readonly int IDD_UI_CUSTOMIZING_DLG;

        private List<ResultOptions> _resultData = new List<ResultOptions>();

        public UICustomizingMessageDlg(DlgType dlgType)
        {
            // Must run before Init, which writes into the _message and _icon elements created
            // here.
            InitializeComponent();
            Type = dlgType;
            Init(dlgType);
        }

        public void DisableOption(ResultOptions option)
        {
            // Only blocks input on the matching checkbox and leaves its checked state alone, so a
            // checked disabled option still counts in PositiveButtonState and PositiveButtonClick.
            if (option == ResultOptions.Ribbon && _option1 != null)
                _option1.IsEnabled = false;

            else if (option == ResultOptions.ContextPanel && _option2 != null)
                _option2.IsEnabled = false;

            else if (option == ResultOptions.Shortcuts && _option3 != null)
                _option3.IsEnabled = false;

            else if (option == ResultOptions.Templates && _option4 != null)
                _option4.IsEnabled = false;
        }

        public Buttons ShowDialog(IntPtr owner)
        {
            try
            {
                // Blocks until the dialog closes. The click handlers set Result while it is open,
                // so Result is read only afterwards. Any exception from showing is reported as
                // Cancel.
                _builder.ShowDialog(owner);
                return Result;
            }
            catch (Exception)
            {
                return Buttons.Cancel;
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (Type == DlgType.Reset)
            {
                var warningColor = Application.Current.Resources["MessageCentreWarningIconBrush"] as System.Windows.Media.Brush;
                Property.SetAccentBrush(GuiUtils.VisualTreeHelper.GetParent<Window>(this), warningColor);
            }
            else if (Type == DlgType.Load)
            {
                var infoColor = Application.Current.Resources["MessageCentreInfoIconBrush"] as System.Windows.Media.Brush;
                Property.SetAccentBrush(GuiUtils.VisualTreeHelper.GetParent<Window>(this), infoColor);
            }

            // Options two and four are only collapsed here, so their checked state still feeds the
            // button logic and the result list.
            if (ProductInfo.IsViewerVersion)
            {
                _option2.Visibility = Visibility.Collapsed;
                _option4.Visibility = Visibility.Collapsed;
            }

            PositiveButtonState();
        }

        private void Init(DlgType dlgType)
        {
            _builder = new DialogBuilder { UpperCaption = true };
            _builder.SetContent(this);
            _builder.SetMinWidth(Internal.InputDialog_MessageDialogMinWidth);
            _builder.SetMaxWidth(Internal.InputDialog_MessageDialogMaxWidth);
            // Height is capped at half the work area, e.g. 520 for a work area 1040 pixels high.
            _builder.SetMaxHeight(SystemParameters.WorkArea.Height * 0.5);

            if (dlgType == DlgType.Reset)
            {
                _builder.SetCaption(Utils.LocText(Properties.Resources.DialogCaption_Reset), true);
                _builder.SetPositiveButton(Utils.LocText(Properties.Resources.DialogButton_Reset), true);
                _message.Text = Utils.LocText(Properties.Resources.DialogText_UICustomizingReset);
                _icon.Text = Char.ConvertFromUtf32(Convert.ToInt32("f6c5", 16));
            }
            else if (dlgType == DlgType.Load)
            {
                _builder.SetCaption(Utils.LocText(Properties.Resources.DialogCaption_Load), true);
                _builder.SetPositiveButton(Utils.LocText(Properties.Resources.DialogButton_Load), true);
                _message.Text = Utils.LocText(Properties.Resources.DialogText_UICustomizingLoad);
                _icon.Text = Char.ConvertFromUtf32(Convert.ToInt32("f6c4", 16));
            }

            _builder.SetCancelButton(Utils.LocText(Properties.Resources.DialogButton_Cancel), false, true);
            _builder.SetHelpButton(IDD_UI_CUSTOMIZING_DLG);
        }

        private void OnOptionChecked(object sender, RoutedEventArgs e)
        {
            PositiveButtonState();
        }

        /// <summary>
        /// Shows the positive button and makes it default only when at least one option is checked;
        /// otherwise it hides that button and makes Cancel the default. The null check covers calls
        /// made before the builder's button bar exists.
        /// </summary>
        private void PositiveButtonState()
        {
            // Если выбрана хотя-бы одна опция, делаем позитивную кнопку дефолтной
            if (_builder.ButtonBar != null && _builder.ButtonBar.PositiveButton != null)
            {
                if (_option1.IsChecked == true
                    || _option2.IsChecked == true
                    || _option3.IsChecked == true
                    || _option4.IsChecked == true)
                {
                    // Acting only while the button is still collapsed means checking a second
                    // option does not move keyboard focus again.
                    if (_builder.ButtonBar.PositiveButton.Visibility == Visibility.Collapsed)
                    {
                        _builder.SetButtonVisibility(Buttons.Positive, true);
                        _builder.ButtonBar.PositiveButton.IsDefault = true;
                        System.Windows.Input.Keyboard.Focus(_builder.ButtonBar.PositiveButton);
                    }
                }
                else
                {
                    // Если ни одна из опций не выбрана, делаем кнопку отмены дефолтной
                    _builder.ButtonBar.CancelButton.IsDefault = true;
                    System.Windows.Input.Keyboard.Focus(_builder.ButtonBar.CancelButton);
                    _builder.SetButtonVisibility(Buttons.Positive, false);
                }
            }
        }

        public bool AdditionalButtonClick()
        {
            Result = Buttons.Additional;
            return true;
        }

        public bool CancelButtonClick()
        {
            Result = Buttons.Cancel;
            return true;
        }

        public bool NegativeButtonClick()
        {
            Result = Buttons.Negative;
            return true;
        }

        public bool PositiveButtonClick()
        {
            // Checked options are appended in enum order, so with Ribbon and Templates checked the
            // list is [Ribbon, Templates].
            if (_option1.IsChecked == true)
            {
                _resultData.Add(ResultOptions.Ribbon);
            }
            if (_option2.IsChecked == true)
            {
                _resultData.Add(ResultOptions.ContextPanel);
            }
            if (_option3.IsChecked == true)
            {
                _resultData.Add(ResultOptions.Shortcuts);
            }
            if (_option4.IsChecked == true)
            {
                _resultData.Add(ResultOptions.Templates);
            }

            Result = Buttons.Positive;
            return true;
        }

        /// <summary>
        /// Returns the list filled by PositiveButtonClick; it stays empty when another button
        /// closes the dialog.
        /// </summary>
        public object GetData()
        {
            return _resultData;
        }

        public UIElement GetElementToFocus()
        {
            return null;
        }

        public void HelpButtonClick()
        {

        }

        public void OnParentNotify(IntPtr wParam, IntPtr lParam)
        {

        }

    }
}
