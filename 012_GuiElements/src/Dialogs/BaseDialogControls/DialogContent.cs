using System.Windows;
using System.Windows.Controls;

namespace GuiElements.Dialogs.BaseDialogControls
{
    /// <summary>
    /// Definiert die Inhaltssteuerung
    /// </summary>
    public class DialogContent : ContentControl
    {
        /// <summary>
        /// Konstruktor zum Überschreiben der Eigenschaften für die Anzeige der Inhaltssteuerung
        /// </summary>
        static DialogContent()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DialogContent),
                new FrameworkPropertyMetadata(typeof(DialogContent)));
        }

        /// <summary>
        /// Liefert die Daten, die in der Inhaltssteuerung eingegeben wurden
        /// </summary>
        public object GetData()
        {
            // Unlike the other members, this requires Content to implement IBaseDialogControl;
            // otherwise the cast yields null and the call throws.
            return (Content as IBaseDialogControl).GetData();
        }

        /// <summary>
        /// Wird aufgerufen bei Windows Systemmeldungen, die an das übergeordnete Fenster gesendet werden
        /// </summary>
        /// <param name="wParam">"WPARAM" Meldung</param>
        /// <param name="lParam">"LPARAM" Meldung</param>
        public void OnParentNotify(nint wParam, nint lParam)
        {
            // System messages are dropped when the content does not implement IBaseDialogControl.
            if (Content is IBaseDialogControl dlgContent)
            {
                dlgContent.OnParentNotify(wParam, lParam);
            }
        }

        /// <summary>
        /// Wird bei der Aktivierung einer der Dialogschaltflächen den Inhaltssteuerung mitgeteilt
        /// Der Aufrufer des Dialogs bekommt die Steuerung erst zurück, wenn diese Methode das Ergebnis gemelet hat.
        /// </summary>
        /// <param name="activatedButton">Die gedrückte Schaltfläche</param>
        public bool ButtonClick(Buttons activatedButton)
        {
            // Stays true when the content does not implement IBaseDialogControl or the button has
            // no case below.
            bool result = true;
            if (Content is IBaseDialogControl dlgContent)
            {
                // Each button maps to exactly one handler of the content, whose return value
                // becomes the result.
                switch (activatedButton)
                {
                    case Buttons.Positive:
                        result = dlgContent.PositiveButtonClick();
                        break;
                    case Buttons.Negative:
                        result = dlgContent.NegativeButtonClick();
                        break;
                    case Buttons.Cancel:
                        result = dlgContent.CancelButtonClick();
                        break;
                    case Buttons.Additional:
                        result = dlgContent.AdditionalButtonClick();
                        break;
                    case Buttons.Help:
                        // Help always reports false, whatever the content's handler does.
                        result = false;
                        dlgContent.HelpButtonClick();
                        break;
                }
            }
            return result;
        }
    }
}
