/*
 * A yes/no option backed by a two-entry list: Items holds localized texts, with index 0 for false
 * and index 1 for true, and Value holds the chosen bool.
 */
using System.Collections.ObjectModel;

namespace GuiElements.Dialogs.OptionsDlg
{
    public class OptionBoolModel : OptionModel
    {
        private bool _value;

        public ObservableCollection<string> Items { get; private set; } = new ObservableCollection<string>();

        public OptionBoolModel(string id, string label)
        {
            Id = id;
            Label = label;
            Items.Add(Localization.Provider.Utils.LocText(Properties.Resources.Property_Bool_No, "Braverio"));
            Items.Add(Localization.Provider.Utils.LocText(Properties.Resources.Property_Bool_Yes, "Braverio"));
        }

        public bool Value
        {
            get { return _value; }
            set
            {
                // Notifies only on an actual change, so assigning the current value raises
                // nothing.
                if (_value != value)
                {
                    _value = value;
                    NotifyPropertyChanged("Value");
                }
            }
        }

        /// <summary>
        /// Replaces the false text at index 0, localized like the defaults; the replacement raises
        /// a collection change for bound lists.
        /// </summary>
        public void SetFalseText(string text)
        {
            Items[0] = Localization.Provider.Utils.LocText(text, "Braverio");
        }

        public void SetTrueText(string text)
        {
            Items[1] = Localization.Provider.Utils.LocText(text, "Braverio");
        }
    }
}
