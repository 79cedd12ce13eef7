/*
 * Tracks three flag sets over six boundaries (four outer sides and two middle lines): enabled,
 * selected and hidden. It also adds three push buttons for bulk selection. Each assignment to Id
 * registers those buttons through AddAdditionalItem under the new id. Toggling and internal
 * selection mask out hidden boundaries before changing SelectedBoundaries. HiddenBoundaries keeps
 * only the two middle lines and shows the internal-selection button unless both of them are
 * hidden.
 */
using System;

namespace GuiElements.Panels.Model
{
    public class ParamBoundariesModel : ParameterControlModel
    {
        #region Properties

        /// <summary>
        /// The numeric values double as ids of the additional buttons.
        /// </summary>
        public enum AdditionalButtonCommand
        {
            SelectExternal = 0,
            SelectInternal = 1,
            Deselect_All = 2,
        }

        [Flags]
        public enum BoundariesEnum
        {
            Undefined = 0x00,
            Left = 0x01,
            Top = 0x02,
            Right = 0x04,
            Bottom = 0x08,
            MidVertical = 0x10,
            MidHorizontal = 0x20,
            /// <summary>
            /// All is the OR of the six single bits: 1+2+4+8+16+32 = 63 = 0x3F.
            /// </summary>
            All = 0x3F
        }

        private BoundariesEnum _boundaries;
        private BoundariesEnum _selectedBoundaries;
        private BoundariesEnum _hiddenBoundaries;

        public override uint Id
        {
            get => base.Id;
            set
            {
                // The base Id is set first, so the buttons are registered under the new id.
                base.Id = value;
                AddAdditionalButtons();
            }
        }

        public BoundariesEnum EnabledBoundaries
        {
            get => _boundaries;
            set
            {
                if (_boundaries != value)
                {
                    _boundaries = value;
                    NotifyPropertyChanged("EnabledBoundaries");
                }
            }
        }

        /// <summary>
        /// The enabled boundaries under the name the native bridge uses.
        /// </summary>
        public BoundariesEnum Boundaries
        {
            get => EnabledBoundaries;
            set => EnabledBoundaries = value;
        }

        public BoundariesEnum SelectedBoundaries
        {
            get => _selectedBoundaries;
            set
            {
                if (_selectedBoundaries != value)
                {
                    _selectedBoundaries = value;
                    NotifyPropertyChanged("SelectedBoundaries");
                }
            }
        }

        public BoundariesEnum HiddenBoundaries
        {
            get => _hiddenBoundaries;
            set
            {
                if (_hiddenBoundaries != value)
                {
                    // Outer sides are stripped, so Left | MidVertical (0x11) stores only
                    // MidVertical (0x10). The guard above compares the unmasked value, so a value
                    // differing only in outer bits still gets here and notifies even though the
                    // stored set is unchanged.
                    _hiddenBoundaries = (value & (BoundariesEnum.MidVertical | BoundariesEnum.MidHorizontal));
                    // The button stays visible unless both middle lines are hidden. With only
                    // MidVertical hidden, CheckBoundary(0x10, 0x30) is false, so the button is
                    // shown.
                    SetVisibilityAdditionalItem((uint)AdditionalButtonCommand.SelectInternal, !CheckBoundary(_hiddenBoundaries, BoundariesEnum.MidVertical | BoundariesEnum.MidHorizontal));
                    NotifyPropertyChanged("HiddenBoundaries");
                }
            }
        }

        #endregion Properties

        /// <summary>
        /// Requires every bit of the argument to be set, so a combined argument needs all of them;
        /// Undefined (0) always yields true.
        /// </summary>
        public bool IsEnabledBoundary(BoundariesEnum boundary)
        {
            return ((EnabledBoundaries & boundary) == boundary);
        }

        public bool IsHiddenBoundary(BoundariesEnum boundary)
        {
            return ((HiddenBoundaries & boundary) == boundary);
        }

        public bool IsSelectedBoundary(BoundariesEnum boundary)
        {
            return ((SelectedBoundaries & boundary) == boundary);
        }

        public bool CheckBoundary(BoundariesEnum flags, BoundariesEnum boundary)
        {
            return ((flags & boundary) == boundary);
        }

        public void SelectBoundary(BoundariesEnum boundary)
        {
            // Hidden bits are removed before toggling, so this call never selects a hidden line.
            boundary &= ~HiddenBoundaries;

            // A combined argument is deselected only when all of its bits are already selected;
            // otherwise the missing bits are added. For example, with Left selected, Left | Top
            // gives Left | Top. An argument masked down to Undefined passes this test, and
            // clearing ~0 leaves the selection unchanged.
            if (IsSelectedBoundary(boundary))
            {
                SelectedBoundaries &= ~boundary;
                return;
            }

            SelectedBoundaries |= boundary;
        }

        public void SelectExternal()
        {
            // Outer sides are never masked, because HiddenBoundaries only holds middle lines.
            SelectedBoundaries |= BoundariesEnum.Left | BoundariesEnum.Top | BoundariesEnum.Right | BoundariesEnum.Bottom;
        }
        public void SelectInternal()
        {
            // With MidHorizontal hidden, only MidVertical is added.
            SelectedBoundaries |= (BoundariesEnum.MidVertical | BoundariesEnum.MidHorizontal) & ~HiddenBoundaries;
        }
        public void DeselectAll()
        {
            SelectedBoundaries = BoundariesEnum.Undefined;
        }

        public override void ClearValue()
        {
            // Clearing empties the selection only; enabled and hidden boundaries stay as they are.
            DeselectAll();
        }

        private void AddAdditionalButtons()
        {
            AddAdditionalItem((uint)AdditionalButtonCommand.SelectExternal, "Select_External_Boundaries", UIControls.ButtonTypeEnum.Push);
            AddAdditionalItem((uint)AdditionalButtonCommand.SelectInternal, "Select_Internal_Boundaries", UIControls.ButtonTypeEnum.Push);
            AddAdditionalItem((uint)AdditionalButtonCommand.Deselect_All, "Deselect_All_Boundaries", UIControls.ButtonTypeEnum.Push);
        }
    }
}
