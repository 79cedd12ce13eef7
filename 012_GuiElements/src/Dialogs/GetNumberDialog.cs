/*
 * Asks for a number: the base dialog is set up as Int or Double according to the integer flag, and
 * the spin step is applied once InitializeComponent has created NumericValue. When the dialog
 * closes, Value is replaced by the field's text parsed with ConvertToDouble, however the dialog
 * was closed.
 */
using System.Windows;
using GuiElements.Utils;
using GuiUtils;

namespace GuiElements.Dialogs {
    public class GetNumberDialog : GetValueDialog {
        public Validator ValueValidator { get; private set; }

        public double Value { get; private set; }

        public GetNumberDialog(string header, double value, bool integer, double spin, Validator validator, System.IntPtr parent, int helpId)
            : base(integer ? GetValueDialog.Type.Int : GetValueDialog.Type.Double, header, validator, parent, helpId) {
            ValueValidator = validator;
            Value = value;
            InitializeComponent();
            NumericValue.Spin = spin;
            this.Closed += GetNumberDialog_Closed;
            this.Uid = "GetNumberDialog|";
        }

        private void GetNumberDialog_Closed(object sender, System.EventArgs e) {
            // Value keeps the initial number until this runs, so callers should read it only after
            // Closed.
            Value = NumericValue.Text.ConvertToDouble();
        }
    }
}
