namespace GuiElements.Panels.Constraints
{
    /// <summary>
    /// A constraint that the selected object has; the host accents the ones it highlights.
    /// </summary>
    public class CurrentConstraintsButtonModel : ConstraintsPanelButtonModel
    {
        private bool _isAccented;

        public CurrentConstraintsButtonModel(string resId) : base(resId)
        {
        }

        public bool IsAccented
        {
            get { return _isAccented; }
            set
            {
                if (_isAccented != value)
                {
                    _isAccented = value;
                    NotifyPropertyChanged(nameof(IsAccented));
                }
            }
        }
    }
}
