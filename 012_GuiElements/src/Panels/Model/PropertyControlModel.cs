/*
 * Serves as the base model for one property row in a groups panel. It colors rows by Id parity
 * with two brushes from application resources, and UpdateBackground reloads them when the
 * resources change. It carries a three-valued copy state whose changes are pushed up to the
 * ParentGroup for recounting. System options reach subclasses only as angle units, through the
 * virtual SetAngleUnits.
 */
using System.Windows.Input;
using System.Windows.Media;

using GuiElements.ApplicationModels;
using GuiElements.Common;

namespace GuiElements.Panels.Model
{
    public class PropertyControlModel : GroupsPanelItemModel, IPropertyControlModel, ISuspendableEvent
    {
        private bool? _copyingPropertyState;
        private int _currentBrushIndex;
        /// <summary>
        /// Needs a running Application whose resources hold both brushes; index 0 is used for even
        /// Ids and index 1 for odd Ids.
        /// </summary>
        private readonly SolidColorBrush[] _propertyBackgroundBrushes =
        {
            (SolidColorBrush)System.Windows.Application.Current.Resources["DarkPropertyBrush"],
            (SolidColorBrush)System.Windows.Application.Current.Resources["LightPropertyBrush"]
        };
        // Простой шаблон добавления свойства на панель (только название свойства и его значение)
        private bool _isSimpleTemplate = true;

        public PropertyControlModel()
        {
            SetPropertyBackground();
        }

        public override uint Id
        {
            get => base.Id;
            set
            {
                base.Id = value;
                SetPropertyBackground();
            }
        }

        public long PropId { get; set; }

        /// <summary>
        /// After a change the parent group recounts its children, so a group checkbox follows its
        /// rows; without a ParentGroup nothing is propagated.
        /// </summary>
        public virtual bool? CopyingPropertyState
        {
            get => _copyingPropertyState;
            set
            {
                if (_copyingPropertyState != value)
                {
                    _copyingPropertyState = value;
                    NotifyPropertyChanged(nameof(CopyingPropertyState));

                    UpdateGroupCopyPropertyState();
                }
            }
        }

        public GroupModel ParentGroup { get; set; }

        public bool IsSimpleTemplate
        {
            get => _isSimpleTemplate;
            set
            {
                if (value != _isSimpleTemplate)
                {
                    _isSimpleTemplate = value;

                    NotifyPropertyChanged(nameof(IsSimpleTemplate));
                }
            }
        }

        public bool LockMouseHandling { get; set; }

        public virtual void SetValue(object value) { }

        public virtual object GetValue() { return null; }

        public virtual void ClearValue() { }

        public override void ApplySysOptions(UISysOptions options)
        {
            SetAngleUnits(options.AngleUnits);
        }

        public virtual void UpdateGroupCopyPropertyState()
        {
            ParentGroup?.UpdateGroupCopyPropertyState();
        }

        public virtual void UpdateItemsCopyPropertyState(bool? state)
        {
            CopyingPropertyState = state;
        }

        /// <summary>
        /// Re-reads both brushes, for example after a theme swap, and keeps the parity index chosen
        /// by the last Id assignment.
        /// </summary>
        public void UpdateBackground()
        {
            _propertyBackgroundBrushes[0] = (SolidColorBrush)System.Windows.Application.Current.Resources["DarkPropertyBrush"];
            _propertyBackgroundBrushes[1] = (SolidColorBrush)System.Windows.Application.Current.Resources["LightPropertyBrush"];
            Background = _propertyBackgroundBrushes[_currentBrushIndex];
        }

        /// <summary>
        /// Only hyperlink rows force the arrow; null leaves the cursor choice to the view.
        /// </summary>
        public virtual Cursor CurrentCursor => this is PropertyHyperLinkModel ? Cursors.Arrow : (Cursor)null;

        protected virtual void SetAngleUnits(AngleUnitsEnum angleUnits) { }

        /// <summary>
        /// DivRem yields Id modulo 2. Example: Id 7 gives remainder 1 and the light brush, and Id 4
        /// gives 0 and the dark brush. The index is kept for UpdateBackground.
        /// </summary>
        private void SetPropertyBackground()
        {
            int _ = 0;
            System.Math.DivRem((int)Id, 2, out _);
            Background = _propertyBackgroundBrushes[_];
            _currentBrushIndex = _;
        }
    }
}
