/*
 * Describes a grid column holding text, a placeholder shown in its place and a missing flag. These
 * are plain values with no change notification, and Clone copies all three.
 */
using System;

namespace GuiElements.Panels.Model
{
    public class ParamGridColumnRegistrator : ParamGridColumn
    {
        private string _text;
        private string _placeholderText;
        private bool _isMissing;

        public ParamGridColumnRegistrator(string placeholderText, string text, bool isMissing){
            _placeholderText = placeholderText;
            _text = text;
            _isMissing = isMissing;
        }

        public string Text
        {
            get { return _text; }
            set { _text = value; }
        }
        public string PlaceholderText
        {
            get { return _placeholderText; }
            set { _placeholderText = value; }
        }

        public bool IsMissing
        {
            get { return _isMissing; }
            set { _isMissing = value; }
        }

        public override Object Clone()
        {
            var paramGridColumnRegistrator = new ParamGridColumnRegistrator(_placeholderText, _text, _isMissing);
            return paramGridColumnRegistrator;
        }

        public override ParamGridColumnEnum ColumnType
        {
            get { return ParamGridColumnEnum.Registrator; }
        }
    }
}
