/*
 * Keeps a SelectedColor in step with two palettes of color swatches, a main one and a list of
 * advanced colors, and a mode in which DefaultColor replaces the choice. Palette clicks, the
 * advanced color dialog and the default switch all change SelectedColor, and OnPropertyChanged
 * reacts to that change and to IsColorDefault. The private State value tells OnPropertyChanged and
 * the palette handlers where a change came from, so that each source runs only its own part.
 * ColorChanged is raised only from the handlers for user actions, not when code sets
 * SelectedColor.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using GuiElements.Dialogs;
using GuiElements.Dialogs.CustomDialogs;
using ComboBox = System.Windows.Controls.ComboBox;
using Image = System.Windows.Controls.Image;
using ListBox = System.Windows.Controls.ListBox;
using UserControl = System.Windows.Controls.UserControl;
using GuiElements.Localization.Provider;
using GuiElements.GuiSettings;
using GuiElements.Properties;

namespace GuiElements.UIControls
{
    public partial class ColorControl : UserControl
    {
        #region Dependency properties

        /// <summary>
        /// Every SelectedColor change goes through OnPropertyChanged, which may clear
        /// IsColorDefault and highlight the color in a palette.
        /// </summary>
        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register("SelectedColor", typeof(Color), typeof(ColorControl), new FrameworkPropertyMetadata(Colors.Black));

        /// <summary>
        /// Transparent by default; ColorBackUp ignores Transparent, so a default of Transparent
        /// never becomes the color restored when default mode ends.
        /// </summary>
        public static readonly DependencyProperty DefaultColorProperty = DependencyProperty.Register("DefaultColor", typeof(Color), typeof(ColorControl), new FrameworkPropertyMetadata(Colors.Transparent));

        /// <summary>
        /// Setting this true saves SelectedColor and shows DefaultColor; setting it false while
        /// State is Normal brings the saved color back.
        /// </summary>
        public static readonly DependencyProperty IsColorDefaultProperty = DependencyProperty.Register("IsColorDefault", typeof(Boolean), typeof(ColorControl), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// The default text is looked up once, when the type's static fields are initialized, and
        /// every instance that does not set its own value shares it.
        /// </summary>
        public static readonly DependencyProperty DefaultColorTextProperty = DependencyProperty.Register("DefaultColorText", typeof(string), typeof(ColorControl), new FrameworkPropertyMetadata(GuiElements.Localization.Provider.Utils.LocText(GuiElements.Properties.Resources.Dialog_Default, "Braverio")));

        public static readonly DependencyProperty DefaultColorVisibleProperty = DependencyProperty.Register("DefaultColorVisible", typeof(bool), typeof(ColorControl), new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty AdvancedButtonVisibleProperty = DependencyProperty.Register("AdvancedButtonVisible", typeof(bool), typeof(ColorControl), new FrameworkPropertyMetadata(true));

        #endregion

        #region Public methods

        public Color SelectedColor
        {
            get { return (Color) GetValue(SelectedColorProperty); }
            set
            {
                SetValue(SelectedColorProperty, value);
            }
        }

        public Color DefaultColor
        {
            get { return (Color) GetValue(DefaultColorProperty); }
            set
            {
                SetValue(DefaultColorProperty, value);
            }
        }

        public bool IsColorDefault
        {
            get { return (bool) GetValue(IsColorDefaultProperty); }
            set
            {
                SetValue(IsColorDefaultProperty, value);
            }
        }

        public string DefaultColorText
        {
            get { return (string)GetValue(DefaultColorTextProperty); }
            set
            {
                SetValue(DefaultColorTextProperty, value);
            }
        }

        public Boolean DefaultColorVisible
        {
            get { return (Boolean)GetValue(DefaultColorVisibleProperty); }
            set
            {
                SetValue(DefaultColorVisibleProperty, value);
            }
        }

        public Boolean AdvancedButtonVisible
        {
            get { return (Boolean) GetValue(AdvancedButtonVisibleProperty); }
            set
            {
                SetValue(AdvancedButtonVisibleProperty, value);
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised after a palette pick, an accepted advanced dialog or a click on the default
        /// checkbox, with the value SelectedColor holds at that moment.
        /// </summary>
        public event Action<System.Windows.Media.Color> ColorChanged;

        /// <summary>
        /// Forwarded from either palette's PaletteColorClicked while the control is loaded.
        /// </summary>
        public event Action PaletteClicked;

        #endregion

        #region Constructors

        public ColorControl()
        {
            InitializeComponent();
            // Captures SelectedColor right after InitializeComponent, which is the color restored
            // if default mode is cleared before any backup is taken.
            _colorBackUp = SelectedColor;
            _state = ColorControlState.Normal;
            // These are the lists that AddAdvancedColor edits, so a color it inserts shows up in
            // the advanced palette.
            MainColorPalette.ItemsSource = ColorsPalette.Palette.MainColors;
            AdvancedColorPalette.ItemsSource = ColorsPalette.Palette.AdvancedColors;
            Loaded += ColorControl_Loaded;
            Unloaded += ColorControl_Unloaded;
        }

        #endregion

        #region Overridden methods

        void ColorControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Pairs with the subscriptions made in ColorControl_Loaded, so that a control loaded
            // again has one handler per palette rather than one per load.
            MainColorPalette.PaletteColorClicked -= ColorPalette_PaletteColorClicked;
            AdvancedColorPalette.PaletteColorClicked -= ColorPalette_PaletteColorClicked;
        }

        /// <summary>
        /// Initializes some data after the control is loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void ColorControl_Loaded(object sender, RoutedEventArgs e)
        {
            MainColorPalette.PaletteColorClicked += ColorPalette_PaletteColorClicked;
            AdvancedColorPalette.PaletteColorClicked += ColorPalette_PaletteColorClicked;

            // In default mode no swatch should be highlighted, so only a real color is looked up
            // in the palettes.
            if (!IsColorDefault)
            {
                SelectColor(SelectedColor);
            }
        }

        private void ColorPalette_PaletteColorClicked()
        {
            PaletteClicked?.Invoke();
        }

        
        /// <summary>
        /// Sets last current color when defaults checkbox has been unchecked
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // A SelectedColor change made while entering default mode is skipped entirely, so it
            // neither clears IsColorDefault nor highlights DefaultColor.
            if (e.Property == SelectedColorProperty)
            {
                if (State != ColorControlState.Defaulting)
                {
                    if (IsColorDefault)
                    {
                        // State is Selecting while IsColorDefault is cleared, so the
                        // IsColorDefault branch below does not restore the backup over the color
                        // that was just set. Example: default mode on, code sets Red; without this
                        // step the backup would replace Red.
                        ColorControlState previousState = State;
                        State = ColorControlState.Selecting;
                        IsColorDefault = false;
                        State = previousState;
                    }

                    // Changes made by a palette handler or by SelectColor itself are already shown
                    // in the palettes, so they are not looked up again.
                    if (State != ColorControlState.Selecting)
                    {
                        SelectColor(SelectedColor);
                    }
                }
            }

            else if (e.Property == IsColorDefaultProperty)
            {
                if (IsColorDefault)
                {
                    // uncheck palette color
                    if (MainColorPalette != null)
                    {
                        // Palettes may be null if the property changes before InitializeComponent
                        // has created them.
                        MainColorPalette.UnselectAll();
                    }
                    if (AdvancedColorPalette != null)
                    {
                        AdvancedColorPalette.UnselectAll();
                    }

                    // Defaulting makes the SelectedColor change below skip its branch; ColorBackUp
                    // keeps the old color unless it is Transparent. Example: Red selected,
                    // IsColorDefault set true, so the backup is Red and SelectedColor becomes
                    // DefaultColor.
                    State = ColorControlState.Defaulting;
                    ColorBackUp = SelectedColor;
                    SelectedColor = DefaultColor;
                    State = ColorControlState.Normal;
                }
                else
                {
                    // Only a user clearing the default while State is Normal restores the backup;
                    // clearing it from a palette pick runs under Selecting and keeps the picked
                    // color. Continuing the example, clearing IsColorDefault sets Red again, and
                    // the SelectedColor branch highlights it.
                    if (State == ColorControlState.Normal)
                    {
                        SelectedColor = ColorBackUp;
                    }
                }
            }
        }

        #endregion

        #region Event handlers

        
        /// <summary>
        /// Handles selection of a new color
        /// </summary>
        /// <param name="newColor"></param>
        private void MainColorPalette_SelectedColorChanged(Color newColor)
        {
            // Ignores selection echoes caused by SelectColor, which runs with State set to
            // Selecting.
            if (State == ColorControlState.Selecting)
            {
                return;
            }

            if (SelectedColor != newColor)
            {
                AdvancedColorPalette.UnselectAll();

                // Selecting stops OnPropertyChanged from calling SelectColor again and from
                // restoring the backup when IsColorDefault is cleared.
                State = ColorControlState.Selecting;
                
                if (IsColorDefault)
                {
                    IsColorDefault = false;
                }

                SelectedColor = newColor;

                State = ColorControlState.Normal;

                if(ColorChanged != null)
                {
                    ColorChanged(SelectedColor);
                }
            }
        }

        
        /// <summary>
        /// Handles selection of a new color
        /// </summary>
        /// <param name="newColor"></param>
        private void AdvancedColorPalette_SelectedColorChanged(Color newColor)
        {
            if (State == ColorControlState.Selecting)
            {
                return;
            }

            if (SelectedColor != newColor)
            {
                // Only one palette shows a selection at a time.
                MainColorPalette.UnselectAll();

                State = ColorControlState.Selecting;

                // IsColorDefault is not cleared here; OnPropertyChanged clears it, while State is
                // still Selecting, when this change arrives.
                SelectedColor = newColor;

                State = ColorControlState.Normal;

                if(ColorChanged != null)
                {
                    ColorChanged(SelectedColor);
                }
            }
        }

        
        /// <summary>
        /// Shows the advanced color selection dialog
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AdvancedColorsButton_Click(object sender, EventArgs e)
        {
            var advancedColorSelectDlg = new ColorSelectDlg();
            advancedColorSelectDlg.CurrentColor = SelectedColor;

            var builder = new DialogBuilder();
            builder.Clear();
            builder.SetCaption(GuiElements.Localization.Provider.Utils.LocText(GuiElements.Properties.Resources.Dialog_ColorSelect, "Braverio"), true);
            builder.SetPositiveButton(GuiElements.Localization.Provider.Utils.LocText(GuiElements.Properties.Resources.DialogButton_Select, "Braverio"), true, false);
            builder.SetNegativeButton(GuiElements.Localization.Provider.Utils.LocText(GuiElements.Properties.Resources.DialogButton_Cancel, "Braverio"), false, true);
            builder.SetHelpButton(-1);
            builder.SetContent(advancedColorSelectDlg);
            builder.SetSizeToContent(SizeToContent.WidthAndHeight);
            // A control that is not in a window yet uses the application's main window as the
            // dialog owner.
            Window parent = Window.GetWindow(this) ?? System.Windows.Application.Current.MainWindow;
            var helper = new System.Windows.Interop.WindowInteropHelper(parent);
            builder.SetOwnerHwnd(helper.Handle);

            if (builder.ShowDialog() == GuiElements.Dialogs.BaseDialogControls.Buttons.Positive)
            {
                // SettingAdvanced, unlike Selecting, lets OnPropertyChanged call SelectColor, so a
                // color missing from the main palette is added to the advanced list and
                // highlighted.
                State = ColorControlState.SettingAdvanced;
                SelectedColor = advancedColorSelectDlg.CurrentColor;
                State = ColorControlState.Normal;
                if(ColorChanged != null)
                {
                    // Raised even when the dialog returns the color that was already selected.
                    ColorChanged(SelectedColor);
                }
            }
        }

        /// <summary>
        /// Sets the default color when the checkbox has been clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DefaultColorCheckBox_Click(object sender, RoutedEventArgs e)
        {
            // Reports whatever SelectedColor holds when the click is handled.
            if (ColorChanged != null)
            {
                ColorChanged(SelectedColor);
            }
        }
        
        #endregion

        #region Helper methods

       
        /// <summary>
        /// Selects a color from a known palette
        /// </summary>
        /// <param name="newColor"></param>
        private bool SelectColor(Color newColor)
        {
            // Selects the color in a palette
            bool colorFound = false;

            // Selecting makes both palette SelectedColorChanged handlers return early while
            // swatches are selected from code.
            State = ColorControlState.Selecting;

            colorFound = MainColorPalette.SelectColor(newColor);
            if (!colorFound)
            {
                // A color not in the main palette is first put at the front of the advanced list,
                // so the selection below can find it unless it is fully transparent.
                AddAdvancedColor(newColor);
                colorFound = AdvancedColorPalette.SelectColor(newColor);
            }
            else
            {
                // Clears the advanced palette when the color is found in the main palette.
                AdvancedColorPalette.ResetSelection();
            }

            State = ColorControlState.Normal;

            return colorFound;
        }

        /// <summary>
        /// Inserts a color in a list of advanced colors
        /// </summary>
        /// <param name="newColor"></param>
        private void AddAdvancedColor(Color newColor)
        {
            // Colors with zero alpha, such as Transparent, are never stored as advanced colors.
            if (newColor.A == 0)
            {
                return;
            }

            // Checks whether such color has already been placed before
            if (!ColorsPalette.Palette.AdvancedColors.Contains(newColor))
            {
                ColorsPalette.Palette.AdvancedColors.Insert(0, newColor);
                int columnsCount = AdvancedColorPalette.ColumnsCount;
                // The list holds at most ColumnsCount colors; the oldest one is dropped from the
                // end. Example: 8 columns and 8 colors, inserting gives 9, and RemoveAt(8) removes
                // the last.
                if (ColorsPalette.Palette.AdvancedColors.Count > columnsCount)
                {
                    ColorsPalette.Palette.AdvancedColors.RemoveAt(columnsCount);
                }
            }
        }

        #endregion

        #region Private vars

        private Color _colorBackUp;

        private ColorControlState _state;

        #endregion

        #region Private properties

        private Color ColorBackUp
        {
            get
            {
                return _colorBackUp;
            }
            set
            {
                // Transparent is never saved, so leaving default mode never restores an invisible
                // color.
                if (value != _colorBackUp && value != Colors.Transparent)
                {
                    _colorBackUp = value;
                }
            }
        }

        private ColorControlState State
        {
            get
            {
                return _state;
            }
            set
            {
                if (value != _state)
                {
                    _state = value;
                }
            }
        }

        #endregion

        #region inner types

        /// <summary>
        /// Normal lets every reaction run; Selecting and Defaulting each stop some of the work in
        /// OnPropertyChanged and the palette handlers; SettingAdvanced only differs from Normal in
        /// name.
        /// </summary>
        private enum ColorControlState
        {
            Normal,
            Selecting,
            Defaulting,
            SettingAdvanced,
        }

        #endregion
    }
}
