/*
 * Builds and runs a dialog's button strip: positive, negative, cancel, additional, help, a
 * read-more toggle and a check box. Callers first record captions, default and cancel roles, the
 * help id and the check state through the Set methods, which only store fields. OnApplyTemplate
 * then looks up the named template parts, and Init pushes the stored values onto them. The Loaded
 * handler attaches the click, check and animation handlers and replays visibility requests queued
 * before the template existed, and Unloaded detaches the same handlers. Clicks are forwarded by
 * button kind to the hosting ContentDialog, and the default button gets a coloured outline while
 * keyboard focus is outside the bar.
 */
using GuiElements.UIControls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using GuiElements.Localization;
using GuiElements.Properties;
namespace GuiElements.Dialogs.BaseDialogControls
{
    public class DialogButtonBar : Control
    {
        /// <summary>
        /// Check state as last set by SetCheckBox or by the user; Init pushes it onto the check
        /// box, the Checked/Unchecked handlers keep it in step, and IsChecked reads it back.
        /// </summary>
        private bool _isChecked = false;

        public bool HighlightDefaultButton
        {
            get { return (bool)GetValue(HighlightDefaultButtonProperty); }
            set { SetValue(HighlightDefaultButtonProperty, value); }
        }

        /// <summary>
        /// Defaults to true; later changes go through HighlightDefaultButton_Changed.
        /// </summary>
        public static readonly DependencyProperty HighlightDefaultButtonProperty =
            DependencyProperty.Register(nameof(HighlightDefaultButton), typeof(bool), typeof(DialogButtonBar), 
                new FrameworkPropertyMetadata(true, HighlightDefaultButton_Changed));

        /// <summary>
        /// Text for the read-more box; Init copies it into the box only when it is not null or
        /// empty.
        /// </summary>
        private string _readMoreText = null;
        /// <summary>
        /// Holds visibility requests made by SetButtonVisibility while the matching template part
        /// is still null. AddPostLoadingButtonsVisibilityUpdate keeps at most one entry per button,
        /// and the Loaded handler applies them. The list is never cleared, so every later Loaded
        /// applies the same requests again.
        /// </summary>
        private List<Tuple<Buttons, bool>> _postLoadingButtonsVisibilityUpdateList = null;

        /// <summary>
        /// Built once in the constructor from ReadMoreTextBoxHeight and reused on every toggle of
        /// the read-more button.
        /// </summary>
        private DoubleAnimation _openReadMoreAnimation;
        private DoubleAnimation _closeReadMoreAnimation;

        /// <summary>
        /// Template parts filled in OnApplyTemplate. Each stays null if the template has no element
        /// of that name or the element has another type, which is why several methods below test
        /// for null before using them.
        /// </summary>
        private Button _positiveButton;
        private Button _negativeButton;
        private Button _cancelButton;
        private Button _additionalButton;
        private ToolButton _helpButton;
        private ToggleButton _readMoreButton;
        private CheckBoxControl _checkBox;
        private TextBox _readMoreTextBox;

        #region captions
        /// <summary>
        /// A null or empty caption keeps its button hidden: Init only shows buttons that have
        /// captions, and SetButtonVisibility refuses them.
        /// </summary>
        public string PositiveCaption { get; private set; }
        public string NegativeCaption { get; private set; }
        public string CancelCaption { get; private set; }
        public string AdditionalCaption { get; private set; }
        public string CheckCaption { get; private set; }
        public string ReadMoreCaption { get; private set; }
        #endregion

        /// <summary>
        /// Null until the template has been applied.
        /// </summary>
        public Button PositiveButton { get { return _positiveButton; } }
        public Button NegativeButton { get { return _negativeButton; } }
        public Button CancelButton { get { return _cancelButton; } }
        public Button AdditionalButton { get { return _additionalButton; } }


        /// <summary>
        /// Names the button that Init marks IsDefault (activated by Enter) and that
        /// SetDefaultButtonHightlighted outlines. Buttons.Default means no button was chosen.
        /// </summary>
        private Buttons _acceptButtonByDefalut = Buttons.Default;
        /// <summary>
        /// Names the button that Init marks IsCancel (activated by Escape). If it stays
        /// Buttons.Default, Init falls back to the first visible of cancel, negative, positive and
        /// additional.
        /// </summary>
        private Buttons _cancelButtonByDefault = Buttons.Default;
        /// <summary>
        /// -1 means no help. Init shows the help button for any id other than 0 and -1.
        /// </summary>
        private int _helpId = -1;

        /// <summary>
        /// Renames to 'Close' and makes visisble if only single button was added (see DialogBuilder.SetPositiveButton and overloads)
        /// </summary>
        public bool RenameSingleButton { get; set; } = true;

        static DialogButtonBar()
        {
            // Makes WPF look up a style keyed by DialogButtonBar when no explicit style is set.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DialogButtonBar), new FrameworkPropertyMetadata(typeof(DialogButtonBar)));
        }

        public DialogButtonBar()
        {
            // The style is loaded in the constructor, before any template is applied;
            // ReadMoreTextBoxHeight comes from the application's base values (scaled with the UI).
            var dic = new ResourceDictionary();
            // The dictionary is assigned to this control's own Resources, so FindResource below
            // and the template's resource lookups resolve against it first.
            dic.Source = new Uri("/GuiElements;component/Dialogs/BaseDialogControls/DialogButtonBarDefaultStyle.xaml", UriKind.RelativeOrAbsolute);
            this.Resources = dic;
            // Created before any caller can reach SetButtonVisibility, so requests can be queued
            // even before the template is applied.
            this._postLoadingButtonsVisibilityUpdateList = new List<Tuple<Buttons, bool>>();

            // FindResource throws if the key is missing and the cast throws if the value is not a
            // double, so the constructor fails in either case.
            double readMoreHeight = (double)FindResource("ReadMoreTextBoxHeight");
            // Both animations share the same height, so opening and closing cover the same range
            // over 250 ms.
            this._openReadMoreAnimation = new DoubleAnimation(0, readMoreHeight, new Duration(new TimeSpan(0, 0, 0, 0, 250)));
            this._closeReadMoreAnimation = new DoubleAnimation(readMoreHeight, 0, new Duration(new TimeSpan(0, 0, 0, 0, 250)));

            // Handlers are attached on Loaded rather than here because the parts they need only
            // exist after OnApplyTemplate.
            Loaded += DialogButtonBar_Loaded;
            Unloaded += DialogButtonBar_Unloaded;
        }
        /// <summary>
        /// While HighlightDefaultButton is on, moving keyboard focus out of the bar outlines the
        /// default button, and moving focus into the bar clears the outline.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.Property == IsKeyboardFocusWithinProperty &&  HighlightDefaultButton)
            {
                SetDefaultButtonHightlighted(!IsKeyboardFocusWithin);
            }
        }

        /// <summary>
        /// Resolves the template parts and then runs Init, so values stored earlier only reach the
        /// screen from this point on. Later calls to the Set methods only change fields and are not
        /// pushed to the parts unless the template is applied again. RenameButton and
        /// SetButtonVisibility do update the parts directly.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // NOTE: if you rename/remove variable below, you should rename/remove and the name of element in DialogButtonBarDefaultStyle.xaml
            this._positiveButton = this.GetTemplateChild("BtnYes") as Button;
            this._negativeButton = this.GetTemplateChild("BtnNo") as Button;
            this._cancelButton = this.GetTemplateChild("BtnCancel") as Button;
            this._additionalButton = this.GetTemplateChild("AdditionalBtn") as Button;
            this._helpButton = this.GetTemplateChild("BtnHelp") as ToolButton;
            this._readMoreButton = this.GetTemplateChild("BtnReadMore") as ToggleButton;
            this._readMoreTextBox = this.GetTemplateChild("ReadMoreTextBox") as TextBox;
            this._checkBox = this.GetTemplateChild("ChkBox") as CheckBoxControl;
            Init(); // initialization
        }

        /// <summary>
        /// Runs after OnApplyTemplate, so the parts are already resolved. Unloaded removes exactly
        /// these handlers, which stops duplicates from building up if the control is loaded again.
        /// </summary>
        private void DialogButtonBar_Loaded(object sender, RoutedEventArgs e)
        {
            if (this._positiveButton != null)
            {
                this._positiveButton.Click += this.PositiveButtonClick;
            }
            if (this._negativeButton != null)
            {
                this._negativeButton.Click += this.NegativeButtonClick;
            }
            if (this._cancelButton != null)
            {
                this._cancelButton.Click += this.CancelButtonClick;
            }
            if (this._additionalButton != null)
            {
                this._additionalButton.Click += this.AdditionalButtonClick;
            }
            if (this._helpButton != null)
            {
                this._helpButton.Click += this.HelpButtonClick;
            }
            if (this._readMoreButton != null)
            {
                this._readMoreButton.Checked += this.ReadMoreButtonChecked;
                this._readMoreButton.Unchecked += this.ReadMoreButtonUnChecked;
            }
            if (this._checkBox != null)
            {
                this._checkBox.Checked += this.CheckBox_Checked;
                this._checkBox.Unchecked += this.CheckBox_Unchecked;
            }
            if (this._closeReadMoreAnimation != null)
            {
                this._closeReadMoreAnimation.Completed += this.CloseReadMoreAnimation_Completed;
            }           
            // This runs after Init has set visibility from the captions, so a queued request wins.
            // For example, SetButtonVisibility(Buttons.Cancel, false) called before the template
            // existed collapses the cancel button here, even though Init made it visible.
            foreach (var buttonPostUpdate in this._postLoadingButtonsVisibilityUpdateList)
            {
                SetButtonVisibility(buttonPostUpdate.Item1, buttonPostUpdate.Item2);
            }

            // The Loaded path is used because the focus property does not fire a change when the
            // dialog window is active from the start.
            if (HighlightDefaultButton)
            {
                // in first time highlight 
                // (when IsKeyboardFocusWithinProperty event is not  fired in case when dialog window is active by default first time)
                SetDefaultButtonHightlighted(!IsKeyboardFocusWithin); 
            }

        }
        /// <summary>
        /// Detaches each handler attached in DialogButtonBar_Loaded.
        /// </summary>
        private void DialogButtonBar_Unloaded(object sender, RoutedEventArgs e)
        {
            if (this._positiveButton != null)
            {
                this._positiveButton.Click -= this.PositiveButtonClick;
            }
            if (this._negativeButton != null)
            {
                this._negativeButton.Click -= this.NegativeButtonClick;
            }
            if (this._cancelButton != null)
            {
                this._cancelButton.Click -= this.CancelButtonClick;
            }
            if (this._additionalButton != null)
            {
                this._additionalButton.Click -= this.AdditionalButtonClick;
            }
            if (this._helpButton != null)
            {
                this._helpButton.Click -= this.HelpButtonClick;
            }
            if (this._readMoreButton != null)
            {
                this._readMoreButton.Checked -= this.ReadMoreButtonChecked;
                this._readMoreButton.Unchecked -= this.ReadMoreButtonUnChecked;
            }
            if (this._checkBox != null)
            {
                this._checkBox.Checked -= this.CheckBox_Checked;
                this._checkBox.Unchecked -= this.CheckBox_Unchecked;
            }
            if (this._closeReadMoreAnimation != null)
            {
                this._closeReadMoreAnimation.Completed -= this.CloseReadMoreAnimation_Completed;
            }
        }

        /// <summary>
        /// Runs only when the closing animation finishes, so the box stays on screen while it
        /// shrinks to 0.
        /// </summary>
        private void CloseReadMoreAnimation_Completed(object sender, EventArgs e)
        {
            // hide readmore textbox after animation has completed
            this._readMoreTextBox.Visibility = Visibility.Hidden;            
        }

        #region PropertyChange handlers

        /// <summary>
        /// Only a loaded bar is updated; before loading, the Loaded handler applies the setting.
        /// Unlike the focus path, the new value is passed straight through. Switching the property
        /// on therefore outlines the default button even while focus is inside the bar, and
        /// switching it off clears the outline.
        /// </summary>
        private static void HighlightDefaultButton_Changed(DependencyObject d, DependencyPropertyChangedEventArgs a)
        {
            var thisOne = d as DialogButtonBar;
            if (thisOne.IsLoaded)
            {
                thisOne.SetDefaultButtonHightlighted((bool)a.NewValue);
            }
        }
        #endregion

        /// <summary>
        /// Uses the application's InputBorderFocusedBrush to outline the button named by
        /// _acceptButtonByDefalut, or a transparent brush to clear the outline. If no default
        /// button was chosen, nothing changes.
        /// </summary>
        private void SetDefaultButtonHightlighted(bool isOn)
        {
            SolidColorBrush borderBrush = isOn ? Application.Current.Resources["InputBorderFocusedBrush"] as SolidColorBrush : Brushes.Transparent;

            switch (_acceptButtonByDefalut)
            {
                case Buttons.Positive:
                    Property.SetAdornColoredBorder(_positiveButton, borderBrush);
                    break;
                case Buttons.Negative:
                    Property.SetAdornColoredBorder(_negativeButton, borderBrush);
                    break;
                case Buttons.Cancel:
                    Property.SetAdornColoredBorder(_cancelButton, borderBrush);
                    break;
                case Buttons.Additional:
                    Property.SetAdornColoredBorder(_additionalButton, borderBrush);
                    break;
                default:
                    break;
            }

        }
        #region SetButtons

        /// <summary>
        /// Stores the caption and the role for Init to read. When both flags are true, the early
        /// return skips isCancel, so the button only becomes the default. A later Set call with
        /// isDefault moves the default role to that button, because a single field holds it.
        /// SetNegativeButton and SetCancelButton follow the same rules.
        /// </summary>
        public void SetPositiveButton(string caption, bool isDefault, bool isCancel)
        {
            PositiveCaption = caption;
            if (isDefault) { _acceptButtonByDefalut = Buttons.Positive; return; } // mutually exclusive options
            if(isCancel) { _cancelButtonByDefault = Buttons.Positive; }            
        }

        public void SetNegativeButton(string caption, bool isDefault, bool isCancel)
        {
            NegativeCaption = caption;
            if (isDefault) { _acceptButtonByDefalut = Buttons.Negative; return; } // mutually exclusive options
            if (isCancel) { _cancelButtonByDefault = Buttons.Negative; }
        }

        public void SetCancelButton(string caption, bool isDefault, bool isCancel)
        {
            CancelCaption = caption;
            if (isDefault) { _acceptButtonByDefalut = Buttons.Cancel; return; } // mutually exclusive options
            if (isCancel) { _cancelButtonByDefault = Buttons.Cancel; }
        }

        /// <summary>
        /// Only stored; Init decides from this id whether the help button is shown.
        /// </summary>
        public void SetHelpButton(int helpId)
        {
            _helpId = helpId;
        }

        public void SetAdditionalButton(string caption)
        {
            AdditionalCaption = caption;
        }

        /// <summary>
        /// A non-empty caption makes Init show the toggle; the text is copied into the read-more
        /// box by Init.
        /// </summary>
        public void SetReadMoreButton(string caption, string text)
        {
            ReadMoreCaption = caption;
            _readMoreText = text;
        }


        public void SetCheckBox(string caption, bool isChecked)
        {
            CheckCaption = caption;
            _isChecked = isChecked;
        }

        #endregion

        #region Button click handlers
        /// <summary>
        /// Forwards the click to the window hosting the bar as a button kind. If that window is not
        /// a ContentDialog, or there is no window, the null reference throws. The empty catch
        /// swallows that, and any exception from ButtonClick, so the click then does nothing. The
        /// other click handlers below work the same way with their own button kind.
        /// </summary>
        protected void PositiveButtonClick(object sender, RoutedEventArgs e)
        {
            try
            {
                (Window.GetWindow(this) as ContentDialog).ButtonClick(Buttons.Positive);
            }
            catch { }
        }

        protected void NegativeButtonClick(object sender, RoutedEventArgs e)
        {
            try
            {
                (Window.GetWindow(this) as ContentDialog).ButtonClick(Buttons.Negative);
            }
            catch { }
        }

        protected void CancelButtonClick(object sender, RoutedEventArgs e)
        {
            try
            {
                (Window.GetWindow(this) as ContentDialog).ButtonClick(Buttons.Cancel);
            }
            catch { }
        }

        protected void HelpButtonClick(object sender, RoutedEventArgs e)
        {
            try
            {
                (Window.GetWindow(this) as ContentDialog).ButtonClick(Buttons.Help);
            }
            catch { }
        }

        protected void AdditionalButtonClick(object sender, RoutedEventArgs e)
        {
            try
            {
                (Window.GetWindow(this) as ContentDialog).ButtonClick(Buttons.Additional);
            }
            catch { }
        }

        /// <summary>
        /// Keeps _isChecked in step with the user's changes, so IsChecked reports the box's current
        /// state.
        /// </summary>
        protected void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            _isChecked = true;
        }

        protected void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            _isChecked = false;
        }

        public bool IsChecked()
        {
            return _isChecked;
        }

        #endregion

        #region ReadMore
        /// <summary>
        /// The box is made visible before its height grows from 0 to ReadMoreTextBoxHeight, because
        /// the previous close animation left it hidden.
        /// </summary>
        private void ReadMoreButtonChecked(object sender, RoutedEventArgs e)
        {
            this._readMoreTextBox.Visibility = Visibility.Visible;
            this._readMoreTextBox.BeginAnimation(FrameworkElement.HeightProperty, this._openReadMoreAnimation);
        }

        /// <summary>
        /// Hiding is left to CloseReadMoreAnimation_Completed.
        /// </summary>
        private void ReadMoreButtonUnChecked(object sender, RoutedEventArgs e)
        {
            this._readMoreTextBox.BeginAnimation(FrameworkElement.HeightProperty, this._closeReadMoreAnimation);
        }
        #endregion
        #region DialogButtonBar methods

        /// <summary>
        /// Stores the new caption and, if the template part exists, shows it at once; an empty
        /// caption collapses the button. Before the template is applied, only the caption changes
        /// and Init uses it later. At that point a lone positive, negative or cancel caption may
        /// still be replaced by the close text. Buttons.Help and any other kind are ignored.
        /// </summary>
        public void RenameButton(Buttons button, string newCaption)
        {
            switch (button)
            {
                case Buttons.Positive:
                    PositiveCaption = newCaption;
                    if (_positiveButton != null) // otherwise newCaption string will be used in 'Init()' when initialized
                    {
                        _positiveButton.Content = newCaption;
                        _positiveButton.Visibility = string.IsNullOrEmpty(newCaption) ? Visibility.Collapsed : Visibility.Visible;
                    }
                    break;
                case Buttons.Negative:
                    NegativeCaption = newCaption;
                    if(_negativeButton != null)
                    {
                        _negativeButton.Content = newCaption;
                        _negativeButton.Visibility = string.IsNullOrEmpty(newCaption) ? Visibility.Collapsed : Visibility.Visible;
                    }                    
                    break;
                case Buttons.Cancel:
                    CancelCaption = newCaption;
                    if (_cancelButton != null) 
                    {
                        _cancelButton.Content = newCaption;
                        _cancelButton.Visibility = string.IsNullOrEmpty(newCaption) ? Visibility.Collapsed : Visibility.Visible;
                    }
                    break;
                case Buttons.Additional:
                    AdditionalCaption = newCaption;
                    if (_additionalButton != null)
                    {
                        _additionalButton.Content = newCaption;
                        _additionalButton.Visibility = string.IsNullOrEmpty(newCaption) ? Visibility.Collapsed : Visibility.Visible;
                    }                        
                    break;
                case Buttons.ReadMore:
                    ReadMoreCaption = newCaption;
                    if(_readMoreButton != null)
                    {
                        _readMoreButton.Content = newCaption;
                        _readMoreButton.Visibility = string.IsNullOrEmpty(newCaption) ? Visibility.Collapsed : Visibility.Visible;
                    }                    
                    break;
                default: break;
            }
        }
        /// <summary>
        /// Returns false and does nothing when the button has no caption, when the help id is
        /// negative, or when the kind is not handled. Otherwise it returns true and either sets the
        /// part's visibility now or, if the part is still null, queues the request for the Loaded
        /// handler.
        /// </summary>
        public bool SetButtonVisibility(Buttons button, bool visible)
        {
            switch (button)
            {
                case Buttons.Positive:
                    if (!string.IsNullOrEmpty(PositiveCaption))
                    {
                        if (_positiveButton != null)
                        {
                            _positiveButton.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;

                        }
                        else
                        {
                            AddPostLoadingButtonsVisibilityUpdate(button, visible);
                        }
                        return true;
                    }
                    break;
                case Buttons.Negative:
                    if (!string.IsNullOrEmpty(NegativeCaption))
                    {
                        if (_negativeButton != null)
                        {
                            _negativeButton.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
                        }
                        else
                        {
                            AddPostLoadingButtonsVisibilityUpdate(button, visible);
                        }
                        return true;
                    }
                    break;
                case Buttons.Cancel:
                    if (!string.IsNullOrEmpty(CancelCaption))
                    {
                        if (_cancelButton != null)
                        {
                            _cancelButton.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;

                        }
                        else
                        {
                            AddPostLoadingButtonsVisibilityUpdate(button, visible);
                        }
                        return true;
                    }
                    break;
                case Buttons.Help:
                    // Here an id of 0 is accepted, although Init does not show the help button for
                    // 0.
                    if (_helpId >= 0)
                    {
                        if (_helpButton != null)
                        {
                            _helpButton.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
                        }
                        else
                        {
                            AddPostLoadingButtonsVisibilityUpdate(button, visible);
                        }
                        return true;
                    }
                    break;
                case Buttons.Additional:
                    if (!string.IsNullOrEmpty(AdditionalCaption))
                    {
                        if (_additionalButton != null)
                        {
                            _additionalButton.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
                        }
                        else
                        {
                            AddPostLoadingButtonsVisibilityUpdate(button, visible);
                        }
                        return true;
                    }
                    break;
                case Buttons.ReadMore:
                    if (!string.IsNullOrEmpty(ReadMoreCaption))
                    {
                        if (_readMoreButton != null)
                        {
                            _readMoreButton.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
                        }
                        else
                        {
                            AddPostLoadingButtonsVisibilityUpdate(button, visible);
                        }
                        return true;
                    }
                    break;
                default: break;
            }
            return false;
        }
        /// <summary>
        /// IsVisible is true only when the button and all its ancestors are visible and it is in a
        /// displayed visual tree. A button set to Visible in a dialog that is not yet shown
        /// therefore reports false.
        /// </summary>
        public bool IsButtonVisible(Buttons button)
        {
            switch (button)
            {
                case Buttons.Positive:
                    return _positiveButton.IsVisible;
                case Buttons.Negative:
                    return _negativeButton.IsVisible;
                case Buttons.Cancel:
                    return _cancelButton.IsVisible;
                case Buttons.Additional:
                    return _additionalButton.IsVisible;
                case Buttons.Help:
                    return _helpButton.IsVisible;
                case Buttons.ReadMore:
                    return _readMoreButton.IsVisible;
                default: break;
            }
            return false;
        }

        /// <summary>
        /// Keeps one entry per button: an earlier request for the same button is removed and the
        /// new one appended, so the latest call wins. For example, (Cancel, false) followed by
        /// (Cancel, true) leaves a single (Cancel, true) entry at the end of the list.
        /// </summary>
        private void AddPostLoadingButtonsVisibilityUpdate(Buttons button, bool visibility)
        {
            Tuple<Buttons, bool> currentVisibilityTuple =
                this._postLoadingButtonsVisibilityUpdateList.Where((n) => n.Item1 == button).FirstOrDefault();
            if (currentVisibilityTuple != null)
            {
                this._postLoadingButtonsVisibilityUpdateList.RemoveAt(
                    this._postLoadingButtonsVisibilityUpdateList.IndexOf(currentVisibilityTuple));
            }
            this._postLoadingButtonsVisibilityUpdateList.Add(new Tuple<Buttons, bool>(button, visibility));
        }

        #endregion

        /// <summary>
        /// Applies the stored state to the parts in this order: captions and visibility, read-more
        /// text, help, check box, then default and cancel roles. Any exception, such as a part
        /// missing from the template, is caught and ends the method, so the steps after it are not
        /// applied.
        /// </summary>
        private void Init()
        {
            try
            {                
                // These flags are taken before any renaming, so replacing one caption with the
                // close text does not change the single-button tests for the other buttons.
                bool hasPositiveCaption = !string.IsNullOrEmpty(PositiveCaption);
                bool hasNegativeCaption = !string.IsNullOrEmpty(NegativeCaption);
                bool hasCancelCaption = !string.IsNullOrEmpty(CancelCaption);
                if (hasPositiveCaption)
                {
                    // Single-button rule: if RenameSingleButton is on and positive is the only one
                    // of positive, negative and cancel with a caption, its caption is replaced by
                    // the localized close text. For example, calling only SetPositiveButton("OK",
                    // ...) shows the close text instead of OK. The additional button does not
                    // count toward this test.
                    if (RenameSingleButton && !hasNegativeCaption && !hasCancelCaption)
                    {
                        PositiveCaption = Localization.Provider.Utils.LocText(Properties.Resources.DialogButton_Close, "Braverio");
                    }
                    _positiveButton.Content = PositiveCaption;
                    _positiveButton.Visibility = System.Windows.Visibility.Visible;
                }

                if (hasNegativeCaption)
                {
                    if (RenameSingleButton && !hasPositiveCaption && !hasCancelCaption)
                    {
                        NegativeCaption = Localization.Provider.Utils.LocText(Properties.Resources.DialogButton_Close, "Braverio");
                    }
                    _negativeButton.Content = NegativeCaption;
                    _negativeButton.Visibility = System.Windows.Visibility.Visible;
                }

                if (hasCancelCaption)
                {
                    if (RenameSingleButton && !hasPositiveCaption && !hasNegativeCaption)
                    {
                        CancelCaption = Localization.Provider.Utils.LocText(Properties.Resources.DialogButton_Close, "Braverio");
                    }
                    _cancelButton.Content = CancelCaption;
                    _cancelButton.Visibility = System.Windows.Visibility.Visible;
                }

                if (!string.IsNullOrEmpty(AdditionalCaption))
                {
                    _additionalButton.Content = AdditionalCaption;
                    _additionalButton.Visibility = System.Windows.Visibility.Visible;
                }

                if (!string.IsNullOrEmpty(ReadMoreCaption))
                {
                    _readMoreButton.Content = ReadMoreCaption;
                    _readMoreButton.Visibility = Visibility.Visible;
                }

                if (!string.IsNullOrEmpty(this._readMoreText))
                {
                    _readMoreTextBox.Text = _readMoreText;
                }

                // -1 is the field's initial value; an id of 0 also leaves the help button as the
                // template defines it.
                if (_helpId != 0 && _helpId != -1)
                {
                    _helpButton.Visibility = Visibility.Visible;
                }

                // The check box is shown only when it has a caption. IsChecked is set here, before
                // Loaded attaches CheckBox_Checked, so _isChecked must already hold the state from
                // SetCheckBox.
                if (!string.IsNullOrEmpty(CheckCaption))
                {
                    _checkBox.Header = CheckCaption;
                    _checkBox.IsChecked = _isChecked;
                    _checkBox.Visibility = System.Windows.Visibility.Visible;
                }

                #region defaults / cancel
                switch (_acceptButtonByDefalut)
                {
                    case Buttons.Positive:
                        _positiveButton.IsDefault = true;
                        break;
                    case Buttons.Negative:
                        _negativeButton.IsDefault = true;
                        break;
                    case Buttons.Cancel:
                        _cancelButton.IsDefault = true;
                        break;
                    case Buttons.Additional:
                        _additionalButton.IsDefault = true;
                        break;
                    default:
                        break;
                }
                // The fallback reads visibility as Init has just set it; requests queued for
                // Loaded have not been applied yet. Example: with only positive and negative
                // captions and no cancel role, the negative button gets IsCancel, so Escape
                // triggers it.
                switch (_cancelButtonByDefault)
                {
                    case Buttons.Positive:
                        _positiveButton.IsCancel = true;
                        break;
                    case Buttons.Negative:
                        _negativeButton.IsCancel = true;
                        break;
                    case Buttons.Cancel:
                        _cancelButton.IsCancel = true;
                        break;
                    case Buttons.Additional:
                        _additionalButton.IsCancel = true;
                        break;
                    default:
                        // by default set cancel button by first visible button - cancel, negative, positive, then additional
                        if (this._cancelButton.Visibility == Visibility.Visible) // Cancel
                            _cancelButton.IsCancel = true;
                        else
                            if (_negativeButton.Visibility == Visibility.Visible) // Negative / No
                            _negativeButton.IsCancel = true;
                        else
                                if (_positiveButton.Visibility == Visibility.Visible) // _positiveButton / Yes
                            _positiveButton.IsCancel = true;
                        else
                                    if (_additionalButton.Visibility == Visibility.Visible) // _additionalButton / Abort
                            _additionalButton.IsCancel = true;
                        break;
                }
                #endregion
            }
            catch (Exception)
            {
            }
        }
    }

}
