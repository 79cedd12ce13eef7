using System;
using System.Collections.Generic;
using System.Linq;
using Math = System.Math;

using GuiElements.Common.Models;

namespace GuiElements.DocumentTree
{
    /// <summary>
    /// This is the BaseModel for the explorer tree items.
    /// Used by the draft tree.
    /// </summary>
    public abstract class DraftBaseItemModel : ExplorerTreeItemModel
    {
        #region Fields (6) 

        #region Protected (3)

        /// <summary>
        /// Cell models in column order; the base constructor creates the list before any subclass
        /// constructor adds to it.
        /// </summary>
        protected List<BaseModel> attributes;

        /// <summary>
        /// Set by subclasses that have a colour cell; left null otherwise, so the setters check
        /// before calling.
        /// </summary>
        protected Action<bool> isCurrentChangedHandler;
        protected Action<int> numberChangedHandler;

        #endregion Protected

        #region Private (3)

        private bool _isDemarcation;

        // indicates if the current item is the current item in the tree.
        private bool _isCurrent;

        // holds the number for this item, not always displayed
        // index in the tree list before demarcation, index in the layer stack after demarcation
        private int _number;

        // True if this item cannot be renamed.
        private bool _isUnrenamable;

        private bool _showAttributes;

        #endregion Private

        #endregion Fields 

        #region Constructors (1) 

        /// <summary>
        /// Runs before subclass constructors, so attributes is ready when they add cells.
        /// </summary>
        public DraftBaseItemModel()
        {
            attributes = new List<BaseModel>();
            _showAttributes = true;
        }

        #endregion Constructors 

        #region Properties (8) 

        public virtual bool IsRoot
        {
            get { return false; }
        }

        /// <summary>
        /// Notifies the binding before forwarding to the colour cell, even when the value did not
        /// change.
        /// </summary>
        public bool IsCurrent
        {
            get
            {
                return _isCurrent;
            }
            set
            {
                _isCurrent = value;
                NotifyPropertyChanged("IsCurrent");

                if (isCurrentChangedHandler != null)
                {
                    isCurrentChangedHandler(_isCurrent);
                }
            }
        }

        /// <summary>
        /// The change notification fires only on a real change, but the handler is always called,
        /// so the colour cell is refreshed even for the same number.
        /// </summary>
        public int Number
        {
            get
            {
                return _number;
            }
            set
            {
                if (_number != value)
                {
                    _number = value;
                    NotifyPropertyChanged("Number");
                }

                if (numberChangedHandler != null)
                {
                    numberChangedHandler(_number);
                }
            }
        }

        public bool IsDemarcation
        {
            get
            {
                return _isDemarcation;
            }
            set
            {
                _isDemarcation = value;
                NotifyPropertyChanged("IsDemarcation");
            }
        }

        public bool IsUnrenamable
        {
            get
            {
                return _isUnrenamable;
            }
            set
            {
                _isUnrenamable = value;
                NotifyPropertyChanged("IsUnrenamable");
            }
        }

        /// <summary>
        /// Always false; setting it has no effect for draft items.
        /// </summary>
        public bool IsBelowFinite
        {
            get
            {
                // unvisible in the draft tree
                return false;
            }

            set
            {
                // unvisible in the draft tree, do nothing
            }
        }

        public bool ShowAttributes
        {
            get { return _showAttributes; }
            set
            {
                _showAttributes = value;
                NotifyPropertyChanged("ShowAttributes");
            }
        }


        /// <summary>
        /// This enumerable becomes the ListBox.Items, which makes the columns in the "document tree".
        /// </summary>
        public IEnumerable<BaseModel> Attributes
        {
            get { return attributes; }
        }

        /// <summary>
        /// Only the first two columns are shown in the overlay.
        /// </summary>
        public IEnumerable<BaseModel> Attributes4Overlay
        {
            get { return attributes.Take(2); }
        }

        #endregion Properties 

        #region Methods (2) 

        // Public Methods (2) 
        // Core items have a common behavior to create their roaming node: they use the same template

        public override System.Windows.FrameworkElement ProvideRoamingControl()
        {
            // Every draft item uses the same dragged-node control.
            return new DraftDraggedNode();
        }

        /// <summary>
        /// Indentation is different in this case
        /// </summary>
        public override System.Windows.Thickness Indentation
        {
            // One indentation step less than the base, never below zero; example: base 10 with
            // step 16 gives 0, base 40 gives 24.
            get { return new System.Windows.Thickness(Math.Max(0D, base.Indentation.Left - indentationIncrement),
                                                        0,
                                                        0,
                                                        0); 
            }
            set 
            { 
                // Stores the raw value; the getter subtracts the step again on read.
                base.Indentation = value; 
            }
        }


        #endregion Methods 
    }
}
