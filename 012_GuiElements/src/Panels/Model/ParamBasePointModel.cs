/*
 * Keeps a base-point anchor, stored as combinable flags, and a NinthApex switch for a parameter
 * control. Both setters notify only on change, and ClearValue resets the anchor to Undefined while
 * leaving NinthApex untouched.
 */
using System;

namespace GuiElements.Panels.Model
{
    public class ParamBasePointModel : ParameterControlModel
    {
        #region Properties

        /// <summary>
        /// Each member is a single bit, so anchors combine by OR, for example Left | Top = 3.
        /// Undefined (0) means no side is set.
        /// </summary>
        [Flags]
        public enum BasePointAnchorEnum
        {
            Undefined = 0,
            Left = 1,
            Top = 2,
            Right = 4,
            Bottom = 8,
            Centre = 16
        }

        private BasePointAnchorEnum _basePointAnchor;
        private bool _ninthApex;

        public override void ClearValue()
        {
            BasePointAnchor = BasePointAnchorEnum.Undefined;
        }

        public bool NinthApex
        {
            get => _ninthApex;
            set
            {
                if (_ninthApex != value)
                {
                    _ninthApex = value;
                    NotifyPropertyChanged("NinthApex");
                }
            }
        }

        public BasePointAnchorEnum BasePointAnchor
        {
            get => _basePointAnchor;
            set
            {
                if (_basePointAnchor != value)
                {
                    _basePointAnchor = value;
                    NotifyPropertyChanged("BasePointAnchor");
                }
            }
        }

        #endregion Properties
    }
}
