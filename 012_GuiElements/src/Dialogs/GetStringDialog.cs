/*
 * Asks for a string using the base dialog set to String type. Value starts as the given value and
 * is replaced by the StringValue text when the window closes, whichever way it is closed, so read
 * it after Closed.
 */
using System.Windows;
using GuiElements.Utils;

namespace GuiElements.Dialogs {
    public class GetStringDialog : GetValueDialog {
        public Validator ValueValidator { get; private set; }

        public string Value { get; private set; }

        public GetStringDialog(string header, string value, Validator validator, System.IntPtr parent, int helpId)
            : base(GetValueDialog.Type.String, header, validator, parent, helpId) {
            ValueValidator = validator;
            Value = value;
            InitializeComponent();
            this.Closed += GetStringDialog_Closed;
        }

        private void GetStringDialog_Closed(object sender, System.EventArgs e) {
            Value = StringValue.Text;
        }
    }
}
