/*
 * Holds the state of a check-box cell in a parameter grid. It keeps whether the box is ticked and
 * which check behavior applies, and both can be read and written freely. It always reports its
 * column kind as Check.
 */
namespace GuiElements.Panels.Model
{
    public class ParamGridColumnCheck : ParamGridColumn
    {
        private bool _isChecked;
        private ParamGridCheckBehaviorEnum _checkBehavior;

        /// <summary>
        /// The behavior field keeps its enum default when this constructor is used.
        /// </summary>
        public ParamGridColumnCheck(bool isChecked)
        {
            _isChecked = isChecked;
        }

        public ParamGridColumnCheck(bool isChecked,ParamGridCheckBehaviorEnum checkBehavior)
            :this(isChecked)
        {
            _checkBehavior = checkBehavior;
        }

        /// <summary>
        /// Builds an independent copy from only the checked flag and the behavior.
        /// </summary>
        public override object Clone()
        {
            return new ParamGridColumnCheck(_isChecked,_checkBehavior);
        }

        public override ParamGridColumnEnum ColumnType
        {
            get
            {
                return ParamGridColumnEnum.Check;
            }
        }

        public bool IsChecked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                _isChecked = value;
            }
               
        }

        public ParamGridCheckBehaviorEnum CheckBehavior
        {
            get {
                return _checkBehavior;
            }
            set {
                _checkBehavior = value;
            }
        }

         
    }
}
