/*
 * A templated WPF control that shows a parameter header either as a plain two-line text part or as
 * a link label, optionally with a popup menu button. OnApplyTemplate caches the named template
 * parts. Loaded formats the header, sets whether wrapping is allowed and hooks the click, tooltip
 * and command handlers, which Unloaded detaches. Property changes after load re-run the formatting
 * or wrapping logic. Command events from inside the template are caught and re-raised, with this
 * control's own handler detached while it raises them.
 */
using GuiElements.Commands;
using GuiUtils.Test;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace GuiElements.UIControls
{
    /// <summary>
    /// Контрол для отображения различных параметров процесса
    /// </summary>
    public class ProcParamLabel : UserControl, IMultiline
    {
        /// <summary>
        /// Passed as the second argument of the ProcessCommandParams raised when a menu item is
        /// chosen or its command is queried.
        /// </summary>
        public static readonly DependencyProperty IdProperty =
            DependencyProperty.Register("Id", typeof(uint), typeof(ProcParamLabel), new FrameworkPropertyMetadata((uint)0));

        /// <summary>
        /// Written into the plain text part, possibly with a colon appended by ShowOrHideColon; the
        /// tooltip shows it without the colon.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header", typeof(string), typeof(ProcParamLabel), new FrameworkPropertyMetadata(string.Empty));

        public static readonly DependencyProperty SubHeaderProperty =
            DependencyProperty.Register("SubHeader", typeof(string), typeof(ProcParamLabel), new FrameworkPropertyMetadata(string.Empty));

        public static readonly DependencyProperty IsHyperLinkProperty =
            DependencyProperty.Register("IsHyperLink", typeof(bool), typeof(ProcParamLabel), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Metadata gives no default, so this is null until set, and a link click then raises
        /// nothing.
        /// </summary>
        public static readonly DependencyProperty HyperLinkCommandProperty =
            DependencyProperty.Register("HyperLinkCommand", typeof(CommandParams), typeof(ProcParamLabel), new FrameworkPropertyMetadata());

        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(ProcParamLabel), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// A non-empty collection suppresses the colon whatever IsHyperLink and IsReadOnly are.
        /// </summary>
        public static readonly DependencyProperty HeaderMenuProperty =
            DependencyProperty.Register("HeaderMenu", typeof(ObservableCollection<Common.Models.MenuItem>), typeof(ProcParamLabel), new FrameworkPropertyMetadata());

        /// <summary>
        /// Changes only re-run ShowOrHideColon, which decides from HeaderMenu.Count and never reads
        /// this value.
        /// </summary>
        public static readonly DependencyProperty HeaderMenuItemsCountProperty =
            DependencyProperty.Register("HeaderMenuItemsCount", typeof(uint), typeof(ProcParamLabel), new FrameworkPropertyMetadata((uint)0));

        static ProcParamLabel()
        {
            // Makes WPF look up the default style keyed by this type, which supplies the template
            // whose PART_ names OnApplyTemplate expects.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ProcParamLabel), new FrameworkPropertyMetadata(typeof(ProcParamLabel)));
        }

        /// <summary>
        /// Parameter id.
        /// </summary>
        public uint Id
        {
            get { return (uint)GetValue(IdProperty); }
            set { SetValue(IdProperty, value); }
        }

        /// <summary>
        /// Label header.
        /// </summary>
        public string Header
        {
            get { return (string)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        /// <summary>
        /// Label sub header text.
        /// </summary>
        public string SubHeader
        {
            get { return (string)GetValue(SubHeaderProperty); }
            set { SetValue(SubHeaderProperty, value); }
        }

        /// <summary>
        /// True if parameter may refer to plot.
        /// </summary>
        public bool IsHyperLink
        {
            get { return (bool)GetValue(IsHyperLinkProperty); }
            set { SetValue(IsHyperLinkProperty, value); }
        }

        /// <summary>
        /// Get or set the command parameters.
        /// </summary>
        public CommandParams HyperLinkCommand
        {
            get { return (CommandParams)GetValue(HyperLinkCommandProperty); }
            set { SetValue(HyperLinkCommandProperty, value); }
        }

        /// <summary>
        /// True if parameter not changed in run time.
        /// </summary>
        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        /// <summary>
        /// Параметры выпадающего меню комбобата.
        /// </summary>
        public ObservableCollection<Common.Models.MenuItem> HeaderMenu
        {
            get { return (ObservableCollection<Common.Models.MenuItem>)GetValue(HeaderMenuProperty); }
            set { SetValue(HeaderMenuProperty, value); }
        }

        /// <summary>
        /// Количество команд в выпадающем меню.
        /// </summary>
        public uint HeaderMenuItemsCount
        {
            get { return (uint)GetValue(HeaderMenuItemsCountProperty); }
            set { SetValue(HeaderMenuItemsCountProperty, value); }
        }

        /// <summary>
        /// Set in OnApplyTemplate; each is null when the template has no part of that name and
        /// type.
        /// </summary>
        private TwoLineTextBlock _twoLineTextBlock;
        private LinkLabelControl _linkLabel;
        private ComboPopupButton _comboPopupButton;
        private PopupEmbedded _menuPopup;
        /// <summary>
        /// Kept in a field so the same delegate instance can be removed and re-added around raised
        /// events and on Unloaded.
        /// </summary>
        private RoutedEventHandler _commandExecuted;

        public ProcParamLabel() : base()
        {
            // Loaded and Unloaded can fire more than once, so the handlers they attach use
            // remove-then-add pairs.
            Loaded += ProcParamLabel_Loaded;
            Unloaded += ProcParamLabel_Unloaded;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _twoLineTextBlock = GetTemplateChild("PART_TwoLineTextBlock") as TwoLineTextBlock;
            _comboPopupButton = GetTemplateChild("PART_ComboPopupButton") as ComboPopupButton;
            _linkLabel = GetTemplateChild("PART_LinkLabel") as LinkLabelControl;
            _menuPopup = GetTemplateChild("PART_Popup") as PopupEmbedded;

            if (_linkLabel != null)
            {
                // Removing before adding keeps a single subscription if the template is applied
                // again.
                _linkLabel.Click -= LinkLabelControl_Click;
                _linkLabel.Click += LinkLabelControl_Click;
            }

            if (_menuPopup != null)
            {
                _menuPopup.Opened -= Popup_Opened;
                _menuPopup.Opened += Popup_Opened;
            }
        }

        /// <summary>
        /// Returns the text of whichever part IsHyperLink makes active; in plain mode this includes
        /// any colon added by ShowOrHideColon. Used by the tooltip check.
        /// </summary>
        public string GetFullHeaderText()
        {
            if (!IsHyperLink)
            {
                return _twoLineTextBlock.Text;
            }

            return _linkLabel.Header;
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // Changes made before load are ignored here; the Loaded handler applies the current
            // values through ShowOrHideColon and AllowMultiline instead.
            if (IsLoaded)
            {
                if (e.Property == HeaderProperty)
                {
                    if (_twoLineTextBlock != null)
                    {
                        // The raw header is set first, and ShowOrHideColon then overwrites it with
                        // the colon form when that rule applies.
                        _twoLineTextBlock.Text = Header;
                    }
                    ShowOrHideColon();
                }
                else if (e.Property == HeaderMenuProperty)
                {
                    ShowOrHideColon();
                }
                else if (e.Property == HeaderMenuItemsCountProperty)
                {
                    ShowOrHideColon();
                }
                else if (e.Property == SubHeaderProperty)
                {
                    // SubHeader affects only whether the header may wrap.
                    AllowMultiline();
                }
                else if (e.Property == IsHyperLinkProperty)
                {
                    ShowOrHideColon();
                }
                else if (e.Property == IsReadOnlyProperty)
                {
                    ShowOrHideColon();
                }
            }
        }

        #region MULTILINE

        /// <summary>
        /// Checks the part IsHyperLink makes active and is false when that part is missing. With no
        /// SubHeader it uses the part's own flag; otherwise it compares measured width to
        /// MultilineTextWidth, e.g. measured 150 against 100 plus a 20-wide button gives 150 &gt;
        /// 120, so true.
        /// </summary>
        public bool IsMultiline
        {
            get
            {
                bool result = false;

                if ((_twoLineTextBlock != null) && !IsHyperLink)
                {
                    if (string.IsNullOrEmpty(SubHeader))
                    {
                        result = _twoLineTextBlock.IsMultiline;
                    }
                    else
                    {
                        result = _twoLineTextBlock.MeasureTextWidth() > MultilineTextWidth;
                    }
                }
                else if ((_linkLabel?.TwoLineText != null) && IsHyperLink)
                {
                    if (string.IsNullOrEmpty(SubHeader))
                    {
                        result = _linkLabel.TwoLineText.IsMultiline;
                    }
                    else
                    {
                        result = _linkLabel.TwoLineText.MeasureTextWidth() > MultilineTextWidth;
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Reads only the plain text part, even in hyperlink mode.
        /// </summary>
        public bool IsMultilineAllowed
        {
            get
            {
                bool result = false;

                if (_twoLineTextBlock != null)
                {
                    result = _twoLineTextBlock.IsMultilineAllowed;
                }

                return result;
            }
        }

        /// <summary>
        /// Adds the button's ActualWidth without the visibility check that PopupButtonWidth makes;
        /// returns 0 when the active text part is missing.
        /// </summary>
        public double MultilineTextWidth
        {
            get 
            {
                if ((_twoLineTextBlock != null) && (!IsHyperLink))
                {
                    return _twoLineTextBlock.MultilineTextWidth + _comboPopupButton.ActualWidth;
                }
                else if ((_linkLabel?.TwoLineText != null) && IsHyperLink)
                {
                    return _linkLabel.TwoLineText.MultilineTextWidth + _comboPopupButton.ActualWidth;
                }

                return 0;
            }
        }

        /// <summary>
        /// 0 when the button part is missing or not Visible.
        /// </summary>
        public double PopupButtonWidth
        {
            get
            {
                double result = 0;

                if ((_comboPopupButton != null) && (_comboPopupButton.Visibility == Visibility.Visible))
                {
                    result = _comboPopupButton.ActualWidth;
                }

                return result;
            }
        }

        /// <summary>
        /// Forwards only to the part that IsHyperLink makes active.
        /// </summary>
        public void UpdateMultilineStatus()
        {
            if (_twoLineTextBlock != null && !IsHyperLink)
            {
                _twoLineTextBlock.UpdateMultilineStatus();
            }

            if (_linkLabel != null && IsHyperLink)
            {
                _linkLabel.TwoLineText?.UpdateMultilineStatus();
            }
        }

        #endregion

        /// <summary>
        /// Show or hide colon near the labels text, except IsHyperLink and label with menu
        /// IsHyperLink: lable with logic, there are two modes: default and mode where label displayes the setting value
        /// label with menu: we must not use colons - so we delete colon at the ends
        /// 
        /// </summary>
        private void ShowOrHideColon()
        {
            // Only the plain text part is written, and an empty Header leaves it untouched. For
            // Header "Speed": with menu items, or as an editable hyperlink, the text is "Speed";
            // in every other case it is "Speed:".
            if (_twoLineTextBlock != null)
            {
                if (!string.IsNullOrEmpty(Header))
                {
                    if ((HeaderMenu != null) && (HeaderMenu.Count > 0)) //ignore IsHyperLink and IsReadOnly for menu
                    {
                        _twoLineTextBlock.Text = Header;
                    }
                    else if (IsHyperLink && !IsReadOnly)
                    {
                        _twoLineTextBlock.Text = Header;
                    }
                    else
                    {
                        _twoLineTextBlock.Text = Header + ":";
                    }
                }
            }
        }

        /// <summary>
        /// An empty SubHeader allows the active part to wrap and a non-empty one forbids it;
        /// UpdateMultilineStatus follows each change so the part recomputes its state at once.
        /// </summary>
        private void AllowMultiline()
        {
            if (string.IsNullOrEmpty(SubHeader))
            {
                if ((_twoLineTextBlock != null) && !IsHyperLink)
                {
                    _twoLineTextBlock.IsMultilineAllowed = true;
                    _twoLineTextBlock.UpdateMultilineStatus();
                }

                if ((_linkLabel?.TwoLineText != null) && IsHyperLink)
                {
                    _linkLabel.TwoLineText.IsMultilineAllowed = true;
                    _linkLabel.TwoLineText.UpdateMultilineStatus();
                }
            }
            else
            {
                if ((_twoLineTextBlock != null) && !IsHyperLink)
                {
                    _twoLineTextBlock.IsMultilineAllowed = false;
                    _twoLineTextBlock.UpdateMultilineStatus();
                }

                if ((_linkLabel?.TwoLineText != null) && IsHyperLink)
                {
                    _linkLabel.TwoLineText.IsMultilineAllowed = false;
                    _linkLabel.TwoLineText.UpdateMultilineStatus();
                }
            }
        }

        private void ProcParamLabel_Unloaded(object sender, RoutedEventArgs e)
        {
            // Null until the first Loaded has run.
            if (_commandExecuted != null)
            {
                RemoveHandler(Property.CommandExecutedEvent, _commandExecuted);
            }

            if (_linkLabel != null)
            {
                _linkLabel.Click -= LinkLabelControl_Click;
            }

            if (_menuPopup != null)
            {
                _menuPopup.Opened -= Popup_Opened;
            }

            ToolTipOpening -= OnToolTipOpening;
        }

        private void ProcParamLabel_Loaded(object sender, RoutedEventArgs e)
        {
            // Applies property values whose changes OnPropertyChanged skipped before load.
            ShowOrHideColon();
            AllowMultiline();

            if (_linkLabel != null)
            {
                _linkLabel.Click -= LinkLabelControl_Click;
                _linkLabel.Click += LinkLabelControl_Click;
            }

            ToolTipOpening -= OnToolTipOpening;
            ToolTipOpening += OnToolTipOpening;

            //обработчик событий PreviewMouseRightButtonUp workflow перехватывает эти события и не пропускает их выше по дереву объектов UI
            //поэтому слежение за маршрутом событий выполняется прямо в обработчике события
            _commandExecuted = new RoutedEventHandler(CommandExecuted);
            // Each Loaded creates a new delegate, and Unloaded removes the one stored in the
            // field.
            AddHandler(Property.CommandExecutedEvent, _commandExecuted);
        }

        /// <summary>
        /// Marks the event handled so it stops here, and unchecks the popup button.
        /// </summary>
        private void CommandExecuted(object sender, RoutedEventArgs e)
        {
            e.Handled = true;

            _comboPopupButton.IsChecked = false;

            // Detached while re-raising so the raised events route past this control instead of
            // re-entering this method; attached again afterwards.
            RemoveHandler(Property.CommandExecutedEvent, _commandExecuted);

            // For a menu item, first raises a process command built from a fixed code and Id, then
            // the command of the Common.Models.MenuItem found in the item's DataContext; the cast
            // throws if the DataContext is another type.
            if (e.OriginalSource is MenuItem menuItem)
            {
                RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new ProcessCommandParams(1617u, Id, 0)));
                RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, ((Common.Models.MenuItem)menuItem.DataContext).Command));
            }

            AddHandler(Property.CommandExecutedEvent, _commandExecuted);
        }

        /// <summary>
        /// A new delegate is created on every popup opening.
        /// </summary>
        private RoutedEventHandler _commandCanExecuted;
        
        /// <summary>
        /// Detaches itself on its first call, so it acts once per popup opening. For a menu item it
        /// raises the fixed process command with Id while the executed handler is detached.
        /// </summary>
        private void CommandCanExecuted(object sender, RoutedEventArgs e)
        {
            RemoveHandler(Property.CommandCanExecuteEvent, _commandCanExecuted);
            RemoveHandler(Property.CommandExecutedEvent, _commandExecuted);

            if (e.OriginalSource is MenuItem)
            {
                RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new ProcessCommandParams(1617u, Id, 0)));
            }

            AddHandler(Property.CommandExecutedEvent, _commandExecuted);
        }
 

        /// <summary>
        /// Each opening attaches the can-execute handler anew, undoing the self-detach done in
        /// CommandCanExecuted.
        /// </summary>
        private void Popup_Opened(object sender, EventArgs e)
        {
            _commandCanExecuted = new RoutedEventHandler(CommandCanExecuted);
            AddHandler(Property.CommandCanExecuteEvent, _commandCanExecuted);
        }
         
        /// <summary>
        /// The executed handler is detached while raising HyperLinkCommand, since CommandExecuted
        /// would otherwise mark it handled and stop it.
        /// </summary>
        private void LinkLabelControl_Click(object sender, RoutedEventArgs e)
        {
            RemoveHandler(Property.CommandExecutedEvent, _commandExecuted);

            if (HyperLinkCommand != null)
            {
                RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, HyperLinkCommand));
            }

            AddHandler(Property.CommandExecutedEvent, _commandExecuted);
        }

        /// <summary>
        /// Shows Header as the tooltip only when Property.IsNeedToolTipEllipsis says the full
        /// header text needs it; otherwise marking the event handled cancels the tooltip.
        /// </summary>
        private void OnToolTipOpening(object sender, ToolTipEventArgs e)
        {
            if (Property.IsNeedToolTipEllipsis(this, GetFullHeaderText()))
            {
                ToolTipService.SetToolTip(this, Header);
            }
            else
            {
                e.Handled = true; //Cancel
            }
        }
    }
}
