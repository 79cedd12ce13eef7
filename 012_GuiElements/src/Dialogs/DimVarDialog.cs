/*
 * Code-behind for a dialog that takes a value either as an expression or, when it is an angle
 * dialog, as degrees, minutes and seconds. Handlers for the drag widget, buttons, text input and
 * mouse tracing are attached on Loaded and detached on Unloaded. For angle dialogs, one context
 * menu shared by the input boxes switches IsDegMinSecInput. Each edit of the
 * degrees-minutes-seconds text revalidates the combined angle against 0 to 359.99. The positive
 * button closes the dialog only when that check (in degrees-minutes-seconds mode) and the optional
 * CanClose callback both pass, and the pressed button is kept in ResultButton. Placement centres
 * the dialog on CenterX/CenterY when both are set, otherwise on the owner window.
 */
using GuiElements.Commands;
using GuiElements.Common.Models;
using GuiElements.Dialogs.BaseDialogControls;
using GuiElements.GuiSettings;
using GuiElements.UIControls;
using GuiElements.Utils;
using GuiUtils;
using GuiUtils.Test;
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Effects;
using MenuItem = GuiElements.Common.Models.MenuItem;

namespace GuiElements.Dialogs
{
    /// <summary>
    /// Логика взаимодействия для DimVarDialog.xaml
    /// </summary>
    public partial class DimVarDialog : DialogWindow
    {
        /// <summary>
        /// Bubbling event raised when the tolerance button is pressed, with the dialog as source;
        /// the dialog only raises it, so whoever owns the dialog must handle it.
        /// </summary>
        public static readonly RoutedEvent ToleranceButtonClickEvent = EventManager.RegisterRoutedEvent(
            "ToleranceButtonClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DimVarDialog));

        public event RoutedEventHandler ToleranceButtonClick
        {
            add { AddHandler(ToleranceButtonClickEvent, value); }
            remove { RemoveHandler(ToleranceButtonClickEvent, value); }
        }

        /// <summary>
        /// Accepts angles from 0 to 359.99; it is bound to DegMinSecTextBox and ErrorIndicator only
        /// in the Loaded handler.
        /// </summary>
        private Validator _validator = new NumericRangeValidator(0, 359.99);

        /// <summary>
        /// Stays null for dialogs that are not angle dialogs, because FillContextMenu returns
        /// before creating it.
        /// </summary>
        private ContextMenuControl _contextMenu;

        /// <summary>
        /// Возвращает или задает тип кнопки, по которой закрылся диалог
        /// </summary>
        public Buttons ResultButton { get; set; } = Buttons.Cancel;

        /// <summary>
        /// Возвращает или задает координату X геометрического центра диалога на экране.
        /// <para>Используется для позиционирования диалога</para>
        /// </summary>
        public double CenterX { get; set; } = -1;

        /// <summary>
        /// Возвращает или задает координату Y геометрического центра диалога на экране.
        /// <para>Используется для позиционирования диалога</para>
        /// </summary>
        public double CenterY { get; set; } = -1;

        /// <summary>
        /// Every dependency property below has a wrapper property that only calls
        /// GetValue/SetValue, so bindings and code read the same stored value; the three
        /// *ButtonEnabled flags default to true and DimValue defaults to NaN.
        /// </summary>
        public static readonly DependencyProperty IsAngleDialogTypeProperty =
            DependencyProperty.Register("IsAngleDialogType", typeof(bool), typeof(DimVarDialog),
            new UIPropertyMetadata(false));

        public static readonly DependencyProperty IsDegMinSecInputProperty =
            DependencyProperty.Register("IsDegMinSecInput", typeof(bool), typeof(DimVarDialog),
            new UIPropertyMetadata(false));

        public static readonly DependencyProperty VariableNameProperty =
            DependencyProperty.Register("VariableName", typeof(string), typeof(DimVarDialog),
            new UIPropertyMetadata(string.Empty));

        public static readonly DependencyProperty IsNameEditableProperty =
            DependencyProperty.Register("IsNameEditable", typeof(bool), typeof(DimVarDialog),
            new UIPropertyMetadata(false));

        public static readonly DependencyProperty ExpressionProperty =
            DependencyProperty.Register("Expression", typeof(string), typeof(DimVarDialog),
            new UIPropertyMetadata(string.Empty));

        public static readonly DependencyProperty DegreesProperty =
            DependencyProperty.Register("Degrees", typeof(string), typeof(DimVarDialog),
            new UIPropertyMetadata(string.Empty));

        public static readonly DependencyProperty MinutesProperty =
            DependencyProperty.Register("Minutes", typeof(string), typeof(DimVarDialog),
            new UIPropertyMetadata(string.Empty));

        public static readonly DependencyProperty SecondsProperty =
            DependencyProperty.Register("Seconds", typeof(string), typeof(DimVarDialog),
            new UIPropertyMetadata(string.Empty));

        public static readonly DependencyProperty DimValueProperty =
            DependencyProperty.Register("DimValue", typeof(double), typeof(DimVarDialog),
            new UIPropertyMetadata(double.NaN));

        public static readonly DependencyProperty CommentProperty =
            DependencyProperty.Register("Comment", typeof(string), typeof(DimVarDialog),
            new UIPropertyMetadata(string.Empty));

        public static readonly DependencyProperty InfoDimProperty =
            DependencyProperty.Register("InfoDim", typeof(bool), typeof(DimVarDialog),
            new UIPropertyMetadata(false));

        public static readonly DependencyProperty RebuildProperty =
            DependencyProperty.Register("Rebuild", typeof(bool), typeof(DimVarDialog),
            new UIPropertyMetadata(false));

        public static readonly DependencyProperty InfoDimButtonEnabledProperty =
               DependencyProperty.Register("InfoDimButtonEnabled", typeof(bool), typeof(DimVarDialog),
               new UIPropertyMetadata(true));

        public static readonly DependencyProperty RebuildButtonEnabledProperty =
            DependencyProperty.Register("RebuildButtonEnabled", typeof(bool), typeof(DimVarDialog),
            new UIPropertyMetadata(true));

        public static readonly DependencyProperty ToleranceButtonEnabledProperty =
                DependencyProperty.Register("ToleranceButtonEnabled", typeof(bool), typeof(DimVarDialog),
            new UIPropertyMetadata(true));


        /// <summary>
        /// Read once, in FillContextMenu during Loaded, so setting it after the dialog has loaded
        /// does not add or remove the input-mode menu.
        /// </summary>
        public bool IsAngleDialogType
        {
            get { return (bool)GetValue(IsAngleDialogTypeProperty); }
            set { SetValue(IsAngleDialogTypeProperty, value); }
        }

        /// <summary>
        /// Selects degrees-minutes-seconds input instead of the expression; the context menu sets
        /// it, and PositiveButton_Click runs the angle validator only while this and
        /// IsAngleDialogType are both true.
        /// </summary>
        public bool IsDegMinSecInput
        {
            get { return (bool)GetValue(IsDegMinSecInputProperty); }
            set { SetValue(IsDegMinSecInputProperty, value); }
        }

        public string VariableName
        {
            get { return (string)GetValue(VariableNameProperty); }
            set { SetValue(VariableNameProperty, value); }
        }

        public bool IsNameEditable
        {
            get { return (bool)GetValue(IsNameEditableProperty); }
            set { SetValue(IsNameEditableProperty, value); }
        }

        public string Expression
        {
            get { return (string)GetValue(ExpressionProperty); }
            set { SetValue(ExpressionProperty, value); }
        }

        public string Degrees
        {
            get { return (string)GetValue(DegreesProperty); }
            set { SetValue(DegreesProperty, value); }
        }

        public string Minutes
        {
            get { return (string)GetValue(MinutesProperty); }
            set { SetValue(MinutesProperty, value); }
        }

        public string Seconds
        {
            get { return (string)GetValue(SecondsProperty); }
            set { SetValue(SecondsProperty, value); }
        }

        public double DimValue
        {
            get { return (double)GetValue(DimValueProperty); }
            set { SetValue(DimValueProperty, value); }
        }

        public string Comment
        {
            get { return (string)GetValue(CommentProperty); }
            set { SetValue(CommentProperty, value); }
        }

        public bool InfoDim
        {
            get { return (bool)GetValue(InfoDimProperty); }
            set { SetValue(InfoDimProperty, value); }
        }

        public bool Rebuild
        {
            get { return (bool)GetValue(RebuildProperty); }
            set { SetValue(RebuildProperty, value); }
        }

        public bool InfoDimButtonEnabled
        {
            get { return (bool)GetValue(InfoDimButtonEnabledProperty); }
            set { SetValue(InfoDimButtonEnabledProperty, value); }
        }

        public bool RebuildButtonEnabled
        {
            get { return (bool)GetValue(RebuildButtonEnabledProperty); }
            set { SetValue(RebuildButtonEnabledProperty, value); }
        }

        public bool ToleranceButtonEnabled
        {
            get { return (bool)GetValue(ToleranceButtonEnabledProperty); }
            set { SetValue(ToleranceButtonEnabledProperty, value); }
        }

        /// <summary>
        /// Left and Top start at -1 and get their real values in InitWindowPosition.
        /// </summary>
        public DimVarDialog()
        {
            InitializeComponent();

            Left = -1;
            Top = -1;

            this.Loaded += DimDialogWindow_Loaded;
            this.Unloaded += DimDialogWindow_Unloaded;
        }

        /// <summary>
        /// Focus goes to the expression box once content has rendered, even when the dialog opens
        /// in degrees-minutes-seconds mode.
        /// </summary>
        protected override void OnContentRendered(EventArgs e)
        {
            base.OnContentRendered(e);

            ExpressionTextBox.Focus();
        }


        /// <summary>
        /// Reports whether the positive button is currently visible.
        /// </summary>
        protected override bool CanPositiveClose()
        {
            return PositiveButton.IsVisible;
        }

        /// <summary>
        /// Each subscription made here has a matching removal in DimDialogWindow_Unloaded; a
        /// handler added here without one would stay attached after unload.
        /// </summary>
        private void DimDialogWindow_Loaded(object sender, RoutedEventArgs e)
        {
            DragWidget.MouseMove += DragWidget_MouseMove;

            PositiveButton.Click += PositiveButton_Click;
            CancelButton.Click += CancelButton_Click;
            ToleranceButton.Click += ToleranceButton_Click;

            TextInput += DimVarDialog_TextInput;
            PreviewMouseMove += DimVarDialog_PreviewMouseMove;

            // Must run on Loaded so the IsAngleDialogType value set by the caller is already in
            // place.
            FillContextMenu();

            _validator.UIElement = DegMinSecTextBox;
            _validator.ErrorIndicator = ErrorIndicator;
        }

        /// <summary>
        /// Optional veto on the positive close: when assigned and it returns false, ButtonClick
        /// leaves the dialog open.
        /// </summary>
        public delegate bool CanCloseCallbackDelegate();
        public CanCloseCallbackDelegate CanClose;

        #region обработчики событий


        //английская буква ё и английская кавычка не обрабатываются в контроле на основе TextBox
        private void DimVarDialog_TextInput(object sender, TextCompositionEventArgs e)
        {
            // Marks every text input that reaches the dialog as handled, so no later handler on
            // the route acts on it.
            e.Handled = true;
        }

        private void DimDialogWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            DragWidget.MouseMove -= DragWidget_MouseMove;

            PositiveButton.Click -= PositiveButton_Click;
            CancelButton.Click -= CancelButton_Click;
            ToleranceButton.Click -= ToleranceButton_Click;

            TextInput -= DimVarDialog_TextInput;
            PreviewMouseMove -= DimVarDialog_PreviewMouseMove;
        }

        /// <summary>
        /// Only in test mode: reports the full uid of the named element nearest the mouse (empty
        /// when none is found) and the pointer position relative to the main window through
        /// TestUtil.ViewUidInfoCallback.
        /// </summary>
        private void DimVarDialog_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (ProductInfo.IsTestMode)
            {
                var elem = TestUtil.FindNearNamedElementByMouse();
                var uid = "";
                if (elem != null)
                {
                    uid = elem.ConstructFullUid();
                }
                var p = e.GetPosition(Application.Current.MainWindow);

                TestUtil.ViewUidInfoCallback.Invoke($"{uid} X:{p.X}  Y:{p.Y}");
            }
        }

        /// <summary>
        /// Drags the window while the left button is held; Window.DragMove throws when the left
        /// button is not pressed, and the empty catch drops such failures, e.g. when the button is
        /// released between the check and the call.
        /// </summary>
        private void DragWidget_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                if (Mouse.LeftButton == MouseButtonState.Pressed)
                {
                    Window.GetWindow(this).DragMove();
                }
            }
            catch { }
        }

        internal override void InitWindowPosition()
        {
            // Both coordinates must be non-negative; the -1 defaults select the owner-centred
            // branch. Example: CenterX 500 with ActualWidth 300 gives Left = 500 - 150 = 350.
            if (CenterX >= 0 && CenterY >= 0)
            {
                Left = CenterX - ActualWidth * 0.5;
                Top = CenterY - ActualHeight * 0.5;
            }
            else
            {
                // Reads the owner window's screen rectangle in device pixels and converts it to
                // logical units before centring. Example at scale 1: owner left 100 and width 800
                // with Width 300 gives Left = 100 + (400 - 150) = 350. This branch uses
                // Width/Height, not ActualWidth/ActualHeight.
                var hlpr = new System.Windows.Interop.WindowInteropHelper(this);

                GuiUtils.WinAPI.RECT rct;
                GuiUtils.WinAPI.GetWindowRect(hlpr.Owner, out rct);

                WindowStartupLocation = WindowStartupLocation.Manual;

                Left = DPIAwareness.ScaleToLogicalX(rct.left) + (DPIAwareness.ScaleToLogicalX(rct.right - rct.left) / 2 - Width / 2);
                Top = DPIAwareness.ScaleToLogicalY(rct.top) + (DPIAwareness.ScaleToLogicalY(rct.bottom - rct.top) / 2 - Height / 2);
            }

            // The computed position is passed through CorrectWindowPosition on both branches.
            this.CorrectWindowPosition();
        }

        /// <summary>
        /// Positive consults CanClose first and, when refused, returns without touching
        /// ResultButton or closing; Cancel records Cancel and closes; Help only shows help; any
        /// other value is ignored.
        /// </summary>
        public override void ButtonClick(Buttons b)
        {
            switch (b)
            {
                case Buttons.Positive:
                    var res = true;
                    if (CanClose != null)
                    {
                        res = CanClose();
                    }
                    if (!res)
                    {
                        return;
                    }
                    ResultButton = Buttons.Positive;
                    Close();
                    break;

                case Buttons.Cancel:
                    ResultButton = Buttons.Cancel;
                    Close();
                    break;

                case Buttons.Help:
                    ShowHelp();
                    break;
            }
        }

        private void PositiveButton_Click(object sender, RoutedEventArgs e)
        {
            // The validator is consulted only in degrees-minutes-seconds mode of an angle dialog;
            // expression input goes straight to ButtonClick.
            if (IsAngleDialogType && IsDegMinSecInput)
            {
                // An out-of-range angle shows the validator's message and keeps the dialog open.
                if (!_validator.IsValid)
                {
                    _validator.ShowMessage();
                    return;
                }
            }

            ButtonClick(Buttons.Positive);
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            ButtonClick(Buttons.Cancel);
        }

        private void ToleranceButton_Click(object sender, RoutedEventArgs e)
        {
            RaiseEvent(new RoutedEventArgs(ToleranceButtonClickEvent, this));
        }

        /// <summary>
        /// Chooses the resize direction from the sender rectangle's Name: "left" and "right" start
        /// a resize, and any other name does nothing.
        /// </summary>
        public void ResizeRectangle_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {

            var rect = sender as System.Windows.Shapes.Rectangle;

            switch (rect.Name)
            {
                case "left":
                    ResizeWindow(ResizeDirection.Left);
                    break;

                case "right":
                    ResizeWindow(ResizeDirection.Right);
                    break;

                default:
                    break;
            }
        }
        /// <summary>
        /// Builds two radio-style items whose command WParam encodes the mode, 0 for expression and
        /// 1 for degrees-minutes-seconds; OnCommandExecuted and DimVarDialog_ContextMenuOpening
        /// both rely on these two values.
        /// </summary>
        private void FillContextMenu()
        {
            if (!IsAngleDialogType)
            {
                return;
            }

            _contextMenu = new ContextMenuControl
            {
                ItemsSource = new MenuItem[]
                  {
                    new MenuItem()
                    {
                        CheckStyle = MenuItemStyleEnum.RadioButton,
                        Header = "Выражение",
                        Command = new WpfCommandParams(0, 0, nameof(DimVarDialog)),
                        ItemUid = "MenuItem_EXT"
                    },

                    new MenuItem()
                    {
                        CheckStyle = MenuItemStyleEnum.RadioButton,
                        Header = "Градусы, минуты, секунды",
                        Command = new WpfCommandParams(1, 0, nameof(DimVarDialog)),
                        ItemUid = "MenuItem_DEGMINSEC"
                    }
                  }
            };

            // The same menu instance is attached to all five input boxes, so the mode can be
            // switched from any of them.
            ExpressionTextBox.ContextMenu = _contextMenu;
            DegMinSecTextBox.ContextMenu = _contextMenu;
            DegreesTextBox.ContextMenu = _contextMenu;
            MinutesTextBox.ContextMenu = _contextMenu;
            SecondsTextBox.ContextMenu = _contextMenu;

            _contextMenu.CommandExecuted += OnCommandExecuted;
            ContextMenuOpening += DimVarDialog_ContextMenuOpening;
        }

        /// <summary>
        /// WParam 0 selects expression input, 1 selects degrees-minutes-seconds; any other value
        /// leaves the mode unchanged.
        /// </summary>
        private void OnCommandExecuted(CommandParams obj)
        {
            if (obj.WParam == 0)
            {
                IsDegMinSecInput = false;
            }
            else if (obj.WParam == 1)
            {
                IsDegMinSecInput = true;
            }
        }

        /// <summary>
        /// Refreshes the radio checks from IsDegMinSecInput each time a menu opens, so they match
        /// the current mode even if it was changed from code.
        /// </summary>
        private void DimVarDialog_ContextMenuOpening(object sender, System.Windows.Controls.ContextMenuEventArgs e)
        {
            foreach (var i in (_contextMenu.ItemsSource as MenuItem[]))
            {
                if (i.Command.WParam == 0)
                {
                    i.IsChecked = !IsDegMinSecInput;
                }
                else if (i.Command.WParam == 1)
                {
                    i.IsChecked = IsDegMinSecInput;
                }
            }
        }

        /// <summary>
        /// Revalidates the combined angle on every text change so the error indicator tracks the
        /// input as it is typed.
        /// </summary>
        private void DegMinSecTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            ValidateAngle();
        }
        #endregion
        /// <summary>
        /// Adds minutes/60 and seconds/3600 to the degrees, treating any part that converts to NaN
        /// as 0. Only the degrees are made absolute, so a negative minutes value lowers the result.
        /// Example: Degrees "12", Minutes "30", Seconds "36" gives 12 + 0.5 + 0.01 = 12.51; Degrees
        /// "-12" gives the same 12.51.
        /// </summary>
        private double CalcValueByEditFields()
        {
            double degrees = FormatValue.ConvertToDouble(Degrees);
            double minutes = FormatValue.ConvertToDouble(Minutes);
            double seconds = FormatValue.ConvertToDouble(Seconds);

            if (Double.IsNaN(degrees))
            {
                degrees = 0;
            }
            if (Double.IsNaN(minutes))
            {
                minutes = 0;
            }
            if (Double.IsNaN(seconds))
            {
                seconds = 0;
            }

            return Math.Abs(degrees) + minutes / 60 + seconds / 3600;
        }

        /// <summary>
        /// Converts the combined angle back to text and passes that text to the 0 to 359.99
        /// validator.
        /// </summary>
        private void ValidateAngle()
        {
            var angle = CalcValueByEditFields();
            _validator.Validate(FormatValue.ConvertToString(angle), false);
        }
    }
}
