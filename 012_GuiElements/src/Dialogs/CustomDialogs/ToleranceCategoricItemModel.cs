/*
 * Extends a categoric item with tolerance state, made up of two fade flags and two defect values
 * that start as false and zero. The flags affect the item's Opacity only when
 * UpdateOpacityByFadeFlags is called, and the defect values are only stored here.
 */
using GuiElements.UIControls;

namespace GuiElements.Dialogs.CustomDialogs
{
    public class ToleranceCategoricItemModel : CategoricItemModel
    {
        private bool _fadeByHigh;
        private bool _fadeByLow;
        private double _highDefect;
        private double _lowDefect;

        public bool FadeByHigh
        {
            get { return _fadeByHigh; }
            set { _fadeByHigh = value; }
        }

        public bool FadeByLow
        {
            get { return _fadeByLow; }
            set { _fadeByLow = value; }
        }

        public double HighDefect
        {
            get { return _highDefect; }
            set { _highDefect = value; }
        }

        public double LowDefect
        {
            get { return _lowDefect; }
            set { _lowDefect = value; }
        }

        public ToleranceCategoricItemModel(ItemCategory category) : base(category)
        {
            _fadeByHigh = false;
            _fadeByLow = false;
            _highDefect = 0;
            _lowDefect = 0;
        }

        /// <summary>
        /// Either flag dims the item to 0.2 opacity, and with both clear it becomes fully opaque
        /// again. Setting FadeByHigh or FadeByLow alone leaves Opacity unchanged, so call this
        /// after changing them.
        /// </summary>
        public void UpdateOpacityByFadeFlags()
        {
            if (_fadeByHigh || _fadeByLow)
            {
                Opacity = 0.2;
            }
            else
            {
                Opacity = 1;
            }
        }
    }
}
