/*
 * Model built on the checkbox model that holds two header strings, Header and Header2. Each
 * notifies only when its text changes.
 */
namespace GuiElements.Panels.Model
{
    public class ParamTwinRadioBtnModel : ParameterCheckBoxModel
    {
        private string _header1 = string.Empty;
        private string _header2 = string.Empty;

        /// <summary>
        /// Stores the text itself instead of using the base override, which would move it to
        /// CheckBoxHeader and blank the base header.
        /// </summary>
        public override string Header
        {
            get { return _header1; }
            set
            {
                if (value != _header1)
                {
                    _header1 = value;
                    NotifyPropertyChanged("Header");
                }
            }
        }

        public string Header2
        {
            get { return _header2; }
            set
            {
                if (value != _header2)
                {
                    _header2 = value;
                    NotifyPropertyChanged("Header2");
                }
            }
        }

        public ParamTwinRadioBtnModel() : base()
        {
            ;
        }

        /// <summary>
        /// An empty override, so clearing leaves Value as it was rather than resetting it to false
        /// as the base does.
        /// </summary>
        public override void ClearValue()
        {
        }
    }
}
