/*
 * Describes a grid column that shows an image picked from a list of symbol codes, along with a
 * symbol index; copies get their own array.
 */
using System;

namespace GuiElements.Panels.Model
{
    public class ParamGridColumnImgList : ParamGridColumn {
        private int _symbolIndex;
        private int[] _imageSymbolCodes;

        public ParamGridColumnImgList(int symbolIndex, int[] imageSymbolCodes) {
            this._symbolIndex = symbolIndex;
            // Copies the array so that later changes by the caller do not affect the column; a
            // null array throws here. The setter below stores the array without copying.
            this._imageSymbolCodes = imageSymbolCodes.Clone() as int[];
        }

        public int SymbolIndex {
            get { return _symbolIndex; }
            set { _symbolIndex = value; }
        }

        public int[] ImageSymbolCodes {
            get { return _imageSymbolCodes; }
            set { _imageSymbolCodes = value; }
        }

        public override Object Clone() {
            // The constructor copies the array again, so a clone and its source never share the
            // same codes array.
            ParamGridColumnImgList paramGridColumnImgList = new ParamGridColumnImgList(_symbolIndex, _imageSymbolCodes);
            return paramGridColumnImgList;
        }

        public override ParamGridColumnEnum ColumnType {
            get { return ParamGridColumnEnum.ImageList; }
        }
    }
}
