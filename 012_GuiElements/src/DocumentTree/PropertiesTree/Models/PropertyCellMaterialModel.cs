/*
 * Holds the editable parts of a material cell (a common part, a numerator, a denominator and an
 * ending) and keeps ShowInvitation true exactly when all four are null or empty. Each text setter
 * stores the new value, recomputes ShowInvitation through InvitationTrigger, and only then reports
 * its own change, so listeners get the ShowInvitation notification first. LinkTheme and
 * IsNeedToolTip stand apart from this rule.
 */
using GuiElements.Common.Models;

namespace GuiElements.DocumentTree.PropertiesTree.Models
{
    using UIControls;

    public class PropertyCellMaterialModel : PropertyCellBaseModel
    {
        #region Fields
        
        private string _commonPart = string.Empty;
        private string _numerator = string.Empty;
        private string _denominator = string.Empty;
        private string _ending = string.Empty;

        /// <summary>
        /// Starts true because all four parts start empty, which matches what InvitationTrigger
        /// would compute.
        /// </summary>
        private bool _showInvitation = true;

        private LinkThemeEnum _linkTheme = LinkThemeEnum.Blue;
        #endregion

        #region Properties

        public string CommonPart
        {
            get => _commonPart;
            set
            {
                if (value != _commonPart)
                {
                    _commonPart = value;
                    InvitationTrigger();
                    NotifyPropertyChanged(nameof(CommonPart));
                }
            }
        }

        public string Numerator
        {
            get => _numerator;
            set
            {
                if (value != _numerator)
                {
                    _numerator = value;
                    InvitationTrigger();
                    NotifyPropertyChanged(nameof(Numerator));
                }
            }
        }

        public string Denominator
        {
            get => _denominator;
            set
            {
                if (value != _denominator)
                {
                    _denominator = value;
                    InvitationTrigger();
                    NotifyPropertyChanged(nameof(Denominator));
                }
            }
        }

        public string Ending
        {
            get => _ending;
            set
            {
                if (value != _ending)
                {
                    _ending = value;
                    InvitationTrigger();
                    NotifyPropertyChanged(nameof(Ending));
                }
            }
        }

        /// <summary>
        /// An outside assignment that disagrees with the four parts is reverted at once: with all
        /// parts empty, setting false stores false, the trigger sets it back to true, and two
        /// ShowInvitation notifications follow.
        /// </summary>
        public bool ShowInvitation
        {
            get => _showInvitation;
            set
            {
                if (value != _showInvitation)
                {
                    _showInvitation = value;
                    InvitationTrigger();
                    NotifyPropertyChanged(nameof(ShowInvitation));
                }
            }
        }

        /// <summary>
        /// Changing the theme leaves ShowInvitation untouched.
        /// </summary>
        public LinkThemeEnum LinkTheme
        {
            get => _linkTheme;
            set
            {
                if (value != _linkTheme)
                {
                    _linkTheme = value;
                    NotifyPropertyChanged(nameof(LinkTheme));
                }
            }
        }

        /// <summary>
        /// Plain auto-property, so changing it raises no notification.
        /// </summary>
        public bool IsNeedToolTip { get; set; }
        #endregion

        #region Constructors
        
        /// <summary>
        /// cellID goes into CellId, the key that headers match against their own ID when they
        /// search a node's PropertyModels.
        /// </summary>
        public PropertyCellMaterialModel(string cellID, PropertiesTreeNodeModel node)
            : base(node)
        {
            CellId = cellID;
        }
        #endregion

        #region Private methods

        /// <summary>
        /// When this is called from the ShowInvitation setter, the recursion stops after one step,
        /// because the recomputed value equals the stored one and the setter does nothing.
        /// </summary>
        private void InvitationTrigger()
        {
            ShowInvitation = (string.IsNullOrEmpty(_commonPart) && string.IsNullOrEmpty(_numerator) && string.IsNullOrEmpty(_denominator) && string.IsNullOrEmpty(_ending));
        }
        #endregion
    }
}
