/*
 * Holds a dialog body for editing a dimension value as text, with buttons that insert degree,
 * minute and second marks at the caret. While the control is loaded, it catches the bubbling
 * CommandExecutedEvent, marks it handled and reads CommandParams from it. It passes those to
 * CommandExecuted subscribers and then closes the value popup. The route handler is attached in
 * Loaded and detached in Unloaded, so commands reach subscribers only while the control is in the
 * visual tree. The dialog button callbacks return true and supply no data or focus target.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using GuiElements.Common.Models;
using GuiElements.Dialogs.BaseDialogControls;
using GuiElements.DocumentTree;
using GuiElements.UIControls;
using GuiElements.Commands;

namespace GuiElements.Dialogs.CustomDialogs
{
    public partial class DimValueDlg : UserControl, IBaseDialogControl
    {
        public enum DimValueDialogType { Linear = 0, Angular = 1 }
        
        public event Action<CommandParams> CommandExecuted = null;

        private RoutedEventHandler _commandExecuted;

        #region Dependency Properties
        
        /// <summary>
        /// The default type is Linear, so the dialog starts in linear mode unless a caller or
        /// binding sets Angular.
        /// </summary>
        public static readonly DependencyProperty DialogTypeProperty =
            DependencyProperty.Register("DialogType", typeof(DimValueDialogType), typeof(DimValueDlg), new PropertyMetadata(DimValueDialogType.Linear));
        public DimValueDialogType DialogType
        {
            get { return (DimValueDialogType)GetValue(DialogTypeProperty); }
            set { SetValue(DialogTypeProperty, value); }
        }

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(string), typeof(DimValueDlg), new PropertyMetadata(string.Empty));
        public string Value
        {
            get { return (string)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        #endregion
        
        public DimValueDlg()
        {
            InitializeComponent();

            Loaded += DimValueDlg_Loaded;
            Unloaded += DimValueDlg_Unloaded;
        }
        
        private void DimValueDlg_Loaded(object sender, RoutedEventArgs e)
        {
            // The delegate is kept in a field so that Unloaded removes the same instance that was
            // added here.
            _commandExecuted = new RoutedEventHandler(DimValueDlg_CommandExecuted);
            
            AddHandler(Property.CommandExecutedEvent, _commandExecuted);                        
        }

        private void DimValueDlg_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_commandExecuted != null)
                RemoveHandler(Property.CommandExecutedEvent, _commandExecuted);
        }

        internal void DimValueDlg_CommandExecuted(object sender, RoutedEventArgs e)
        {
            // Marking the event handled stops ancestor handlers registered without
            // handledEventsToo from running for the same command.
            e.Handled = true;
            
            var dObj = e.OriginalSource as DependencyObject;
            // A source that is not a DependencyObject is taken to be the CommandParams itself;
            // otherwise the parameters are read from the source's attached CommandProperty.
            CommandParams comPar = (dObj == null) ? 
                e.OriginalSource as CommandParams : 
                (CommandParams)dObj.GetValue(Property.CommandProperty);

            if (comPar != null && CommandExecuted != null)
            {
                CommandExecuted(comPar);
            }

            // The popup closes after every command, even when there were no parameters or no
            // subscribers.
            if (_valuePopup.IsOpen)
                _valuePopup.IsOpen = false;
        }

        private void DegreeButton_Click(object sender, RoutedEventArgs e)
        {
            InsertSymbol("°");
        }

        private void MinuteButton_Click(object sender, RoutedEventArgs e)
        {
            InsertSymbol("'");
        }

        private void SecondButton_Click(object sender, RoutedEventArgs e)
        {
            InsertSymbol("\"");
        }
        
        /// <summary>
        /// Replaces the current selection with the symbol and leaves the caret right after it. For
        /// example, with "12 30" and the space selected (start 2, length 1), the text becomes
        /// "12°30" with the caret at 3.
        /// </summary>
        private void InsertSymbol(string symbol)
        {
            // The start is saved first because assigning Text below resets the selection.
            int caretIndex = _valueText.SelectionStart;
            var text = _valueText.Text.Remove(_valueText.SelectionStart, _valueText.SelectionLength);
            _valueText.Text = text.Insert(caretIndex, symbol);
            // Adding 1 works because each symbol passed in is a single character.
            _valueText.CaretIndex = caretIndex + 1;
        }
        
        public MenuModel PopupMenuModel { get; set; }

        #region IBaseDialogControl members

        public virtual bool PositiveButtonClick()
        {
            return true;
        }

        public virtual bool NegativeButtonClick()
        {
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

        public virtual void HelpButtonClick()
        {
        }

        public virtual object GetData()
        {
            return null;
        }

        public virtual UIElement GetElementToFocus()
        {
            return null;
        }

        public void OnParentNotify(IntPtr wParam, IntPtr lParam)
        {
        }

        #endregion
    }
}
