/*
 * Search-result token for tree items found by a variation parameter, carrying the parent's header
 * and extra variable info as bindable text.
 */
using System;
using GuiElements.Common.Models;

namespace GuiElements.Common
{
    /// <summary>
    /// Модель поискового элемента для отображения дерева объектов по вариационному параметру.
    /// </summary>
    public class SearchVarTreeToken : SearchTreeToken
    {
        #region Constructor & finalizer
        /// <summary>
        /// Plain menu style; ParentHeader starts as an empty string rather than null, while VarInfo
        /// stays null until set.
        /// </summary>
        public SearchVarTreeToken()
            : base()
        {           
            checkStyle = MenuItemStyleEnum.PlainStyle;
            _text = String.Empty;
        }
        #endregion

        #region Public properties
        private string _text;
        public string ParentHeader
        {
            get
            {
                return _text;
            }
            set
            {
                _text = value;
                NotifyPropertyChanged("ParentHeader");
            }
        }

        private string _varInfo;
        public string VarInfo
        {
            get
            {
                return _varInfo;
            }
            set
            {
                _varInfo = value;
                NotifyPropertyChanged("VarInfo");
            }
        }

        /// <summary>
        /// Reads and writes the inherited _selection field without raising a change notification.
        /// </summary>
        public override string Selection
        {
            get
            {
                return _selection;
            }

            set
            {
                _selection = value;
            }
        }
        #endregion
    }
}
