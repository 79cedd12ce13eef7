/*
 * Message dialogs built on a DialogBuilder with a MessageBox as content. The protected constructor
 * fills in the message, object name and explanation, and applies default size limits. It adds each
 * optional button, the read-more link and the check box only when its label is non-empty, and
 * always adds a help button. Subclasses fix the status icon and pass string.Empty for the slots
 * they do not use. ShowDialog shows the builder modally and reads the choice back from the
 * MessageBox, while the size setters forward to the builder and, when called afterwards, override
 * the defaults.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using GuiElements.Dialogs.BaseDialogControls;
using GuiElements.Properties;

namespace GuiElements.Dialogs.Messages
{
    public class MessageDialog
    {
        /// <summary>
        /// Shared with subclasses so they can adjust the window after the base constructor, as
        /// MessageDialogReadMoreCancel does with its height.
        /// </summary>
        protected DialogBuilder _builder;
        /// <summary>
        /// Holds the message texts; its Result is what ShowDialog returns after the builder's
        /// dialog closes.
        /// </summary>
        protected MessageBox _warningMsg;

        protected MessageDialog(MessageBoxStatus status, string caption, string message, string objectName,
            string explanation, string additionalButton, string positiveButton,
            string negativeButton, string cancelButton, string readMoreButton, string readMoreText, string checkBoxText, bool isChecked, int helpId)
        {
            _builder = new DialogBuilder();
            _warningMsg = new MessageBox(status);

            _warningMsg.MessageString = message;
            _warningMsg.ObjectNameString = objectName;
            _warningMsg.ExplanationString = explanation; 

            _builder.SetContent(_warningMsg);
            _builder.SetCaption(caption, true);

            // Size limits are set before the buttons; any later SetWidth, SetHeight or min/max
            // call replaces them.
            InitSize();

            // Null and empty labels are treated alike: the button is left out.
            if (!string.IsNullOrEmpty(additionalButton))
            {
                _builder.SetAdditionalButton(additionalButton);
            }
            if (!string.IsNullOrEmpty(positiveButton))
            {
                _builder.SetPositiveButton(positiveButton, true, false);
            }
            if (!string.IsNullOrEmpty(negativeButton))
            {
                // The third argument is true only when no cancel button follows, matching the true
                // the cancel button itself receives, so among the negative and cancel buttons
                // exactly one carries that flag whenever either exists.
                _builder.SetNegativeButton(negativeButton, false, string.IsNullOrEmpty(cancelButton));
            }
            if (!string.IsNullOrEmpty(cancelButton))
            {
                _builder.SetCancelButton(cancelButton, false, true);
            }
            if (!string.IsNullOrEmpty(readMoreButton))
            {
                _builder.SetReadMoreButton(readMoreButton, readMoreText);
            }
            if (!string.IsNullOrEmpty(checkBoxText))
            {
                _builder.SetCheckBox(checkBoxText, isChecked);
            }
            // The help button is added for every helpId, with no check on its value.
            _builder.SetHelpButton(helpId);
        }

        /// <summary>
        /// Any exception from showing the dialog is caught and reported as Buttons.Cancel, so a
        /// failure reaches the caller as a cancel.
        /// </summary>
        public Buttons ShowDialog(IntPtr owner)
        {
            try
            {
                _builder.ShowDialog(owner);
                return _warningMsg.Result;
            }
            catch (Exception)
            {
                return Buttons.Cancel;
            }
        }

        /// <summary>
        /// Unlike the name input dialog, no minimum height is set; the maximum is half the work
        /// area height.
        /// </summary>
        private void InitSize()
        {
            _builder.SetMinWidth(Internal.InputDialog_MessageDialogMinWidth);
            _builder.SetMaxWidth(Internal.InputDialog_MessageDialogMaxWidth);
            _builder.SetMaxHeight(SystemParameters.WorkArea.Height * 0.5);
        }

        /// <summary>
        /// Reports the builder's check box state; the check box exists only when a non-empty label
        /// was passed.
        /// </summary>
        public bool IsChecked()
        {
            return _builder.IsChecked();
        }

        public void SetWidth(double width)
        {
            _builder.SetWidth(width);
        }

        public void SetMinWidth(double width)
        {
            _builder.SetMinWidth(width);
        }

        public void SetMaxWidth(double width)
        {
            _builder.SetMaxWidth(width);
        }

        public void SetHeight(double height)
        {
            _builder.SetHeight(height);
        }

        public void SetMinHeight(double height)
        {
            _builder.SetMinHeight(height);
        }

        public void SetMaxHeight(double height)
        {
            _builder.SetMaxHeight(height);
        }

        /// <summary>
        /// SizeToContent is set to Manual so the window size stops following its content before
        /// resizing is allowed.
        /// </summary>
        public void SetResizable()
        {
            _builder.SetSizeToContent(SizeToContent.Manual);
            _builder.SetResizable();
        }

        /// <summary>
        /// The null-conditional guard returns null if _warningMsg is null, though the base
        /// constructor always sets it.
        /// </summary>
        public ObservableCollection<MessageBoxCheckItemModel> CheckItemCollection => _warningMsg?.CheckItemCollection;
        
    }

    /// <summary>
    /// Warning dialogs; the four overloads differ only in which optional parts they fill: a check
    /// box, an object name with an additional button, or no negative button.
    /// </summary>
    public class MessageDialogWarning : MessageDialog
    {
        public MessageDialogWarning(
            string caption,
            string message,
            string explanation,
            string positiveButton,
            string negativeButton,
            string cancelButton,
            int helpId)
            : base(MessageBoxStatus.ms_Warning, caption, message, string.Empty,
              explanation, string.Empty, positiveButton, negativeButton, cancelButton, string.Empty, string.Empty, string.Empty, false, helpId)
        { }

        public MessageDialogWarning(
            string caption,
            string message,
            string explanation,
            string positiveButton,
            string negativeButton,
            string cancelButton,
            string checkButton,
            bool isChecked,
            int helpId)
            : base(MessageBoxStatus.ms_Warning, caption, message, string.Empty,
                  explanation, string.Empty, positiveButton, negativeButton, cancelButton, string.Empty, string.Empty, checkButton, isChecked, helpId)
        { }

        public MessageDialogWarning(
            string caption,
            string message,
            string objectName,
            string explanation,
            string additionalButton,
            string positiveButton,
            string negativeButton,
            string cancelButton,
            int helpId)
            : base(MessageBoxStatus.ms_Warning, caption, message, objectName,
              explanation, additionalButton, positiveButton, negativeButton, cancelButton, string.Empty, string.Empty, string.Empty, false, helpId)
        { }

        public MessageDialogWarning(
            string caption,
            string message,
            string explanation,
            string positiveButton,
            string cancelButton,
            int helpId)
            : base(MessageBoxStatus.ms_Warning, caption, message, string.Empty,
              explanation, string.Empty, positiveButton, string.Empty, cancelButton, string.Empty, string.Empty, string.Empty, false, helpId)
        { }
    }

    /// <summary>
    /// Error dialog with no explanation, object name or extra parts.
    /// </summary>
    public class MessageDialogError : MessageDialog
    {
        public MessageDialogError(
            string caption,
            string message,
            string positiveButton,
            string negativeButton,
            string cancelButton,
            int helpId)
            : base(MessageBoxStatus.ms_Error, caption, message, string.Empty,
              string.Empty, string.Empty, positiveButton, negativeButton, cancelButton, string.Empty, string.Empty, string.Empty, false, helpId)
        { }
    }

    /// <summary>
    /// Confirmation dialogs; the second overload adds an object name and explanation.
    /// </summary>
    public class MessageDialogConfirmation : MessageDialog
    {
        public MessageDialogConfirmation(
            string caption,
            string message,
            string positiveButton,
            string negativeButton,
            string cancelButton,
            int helpId)
            : base(MessageBoxStatus.ms_Confirmation, caption, message, string.Empty,
              string.Empty, string.Empty, positiveButton, negativeButton, cancelButton, string.Empty, string.Empty, string.Empty, false, helpId)
        { }

        public MessageDialogConfirmation(
            string caption,
            string message,
            string objectName,
            string explanation,
            string positiveButton,
            string negativeButton,
            string cancelButton,
            int helpId)
            : base(MessageBoxStatus.ms_Confirmation, caption, message, objectName,
              explanation, string.Empty, positiveButton, negativeButton, cancelButton, string.Empty, string.Empty, string.Empty, false, helpId)
        { }
    }

    /// <summary>
    /// Information dialogs; the second overload has no explanation or negative button and sets
    /// PositiveCopyMessage on the MessageBox.
    /// </summary>
    public class MessageDialogInformation : MessageDialog
    {
        public MessageDialogInformation(
            string caption,
            string message,
            string explanation,
            string positiveButton,
            string negativeButton,
            string cancelButton,
            int helpId)
            : base(MessageBoxStatus.ms_Information, caption, message, string.Empty,
              explanation, string.Empty, positiveButton, negativeButton, cancelButton, string.Empty, string.Empty, string.Empty, false, helpId)
        { }

        public MessageDialogInformation(
          string caption,
          string message,
          string positiveButton,
          string cancelButton,
          int helpId,
          bool positiveCopyMessage)
          : base(MessageBoxStatus.ms_Information, caption, message, string.Empty,
            string.Empty, string.Empty, positiveButton, string.Empty, cancelButton, string.Empty, string.Empty, string.Empty, false, helpId)
        {
            // Set after the base constructor, since the MessageBox only exists once that
            // constructor has run.
            _warningMsg.PositiveCopyMessage = positiveCopyMessage;
        }
    }

    /// <summary>
    /// Two-button confirmation: with no cancel label, the negative button receives the true third
    /// argument that the cancel button would otherwise get.
    /// </summary>
    public class MessageDialogDeleteYesNo : MessageDialog
    {
        public MessageDialogDeleteYesNo(
           string caption,
           string message,
           string positiveButton,
           string negativeButton,
           int helpId)
           : base(MessageBoxStatus.ms_Confirmation, caption, message, string.Empty,
             string.Empty, string.Empty, positiveButton, negativeButton, string.Empty, string.Empty, string.Empty, string.Empty, false, helpId)
        { }
    }

    /// <summary>
    /// Warning with only a cancel button and a read-more button carrying readMoreText.
    /// </summary>
    public class MessageDialogReadMoreCancel : MessageDialog
    {
        public MessageDialogReadMoreCancel(
            string caption,
            string message,
            string explanation,
            string cancelButton,
            string readMoreButton,
            string readMoreText,
            int helpId)
            : base(MessageBoxStatus.ms_Warning, caption, message, string.Empty,
              explanation, string.Empty, string.Empty, string.Empty, cancelButton, readMoreButton, readMoreText, string.Empty, false, helpId)
        {
            // Replaces the half-height cap from InitSize with the full work area height, for
            // example 1040 instead of 520 for a work area 1040 units tall.
            _builder.SetMaxHeight(SystemParameters.WorkArea.Height);
        }
    }
}
