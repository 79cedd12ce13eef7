/*
 * Bindable pair of a number and a label, whose ToString joins the two for display.
 */
namespace Welletec.AU.DiagnosticNotificationPlugin.ViewModels
{
    public class PeriodContainer : BaseViewModel
    {
        private int period;
        private string periodtext;
        public int Period
        {
            get => period;
            set
            {
                period = value;
                OnPropertyChanged("Period");
            }
        }
        public string PeriodText
        {
            get => periodtext;
            set
            {
                periodtext = value;
                OnPropertyChanged("PeriodText");
            }
        }

        public override string ToString()
        {
            // A Period of -1 yields the label alone; otherwise the result is the number, a space
            // and the label, so 3 and "hours" give "3 hours".
            return Period == -1 ? PeriodText : Period + " " + PeriodText;
        }

    }
}
