/*
 * Holds the editable settings of one line style as a bindable item in a style library list. It
 * builds on StyleLibObserverItemModel, which supplies the header, ID, preview and group, and adds
 * thickness, color, line type, hatching and ending flags, a description and a fragment path. Each
 * setter stores the value and raises NotifyPropertyChanged only when it differs from the current
 * one, so assigning the same value again stays silent. A new instance starts with fixed defaults
 * and places itself in the localized lines group.
 */
using GuiElements.Properties;
using System;
using System.Windows.Media;

namespace GuiElements.UIControls
{
    public class LineStyleItemModel : StyleLibObserverItemModel
    {
        private LineThicknessTypeEnum _lineThicknessType;
        private double _lineThicknessOnPaper;
        private double _lineThicknessOnScreen;
        private Color _lineColor;
        private bool _isBoundaryForHatching;
        private LineTypeEnum _lineType;
        private string _lineDescription;
        private bool _endByStroke;
        private string _fullPathToFragment;

        /// <summary>
        /// Defaults are a user-defined thickness of 0.6 on paper and 2 on screen, a black solid
        /// line, both hatching boundary and stroke ending on, and empty strings rather than null.
        /// </summary>
        public LineStyleItemModel()
        {
            // Assigned through the base GroupName setter, so a change notification is already
            // raised during construction.
            this.GroupName = Localization.Provider.Utils.LocText(Resources.String_Lines, "Braverio");
            _lineThicknessType = LineThicknessTypeEnum.UserDefined;
            _lineThicknessOnPaper = 0.6;
            _lineThicknessOnScreen = 2;
            _lineColor = Colors.Black;
            _isBoundaryForHatching = true;
            _lineType = LineTypeEnum.Solid;
            _lineDescription = String.Empty;
            _endByStroke = true;
            _fullPathToFragment = String.Empty;
        }

        /// <summary>
        /// Fixed to LineStyle for every instance, so code holding the base type can tell this kind
        /// apart.
        /// </summary>
        public override StyleLibItemTypeEnum ItemType()
        {
            return StyleLibItemTypeEnum.LineStyle;
        }

        public LineThicknessTypeEnum LineThicknessType
        {
            get { return _lineThicknessType; }
            set
            {
                // Compared before assigning so that rebinding an unchanged value raises no
                // PropertyChanged; every property below follows this pattern.
                if (_lineThicknessType != value)
                {
                    _lineThicknessType = value;
                    this.NotifyPropertyChanged(nameof(LineThicknessType));
                }                
            }
        }

        public double LineThicknessOnPaper
        {
            get { return _lineThicknessOnPaper; }
            set
            {
                // Exact double comparison: any difference, however small, counts as a change and
                // notifies.
                if (_lineThicknessOnPaper != value)
                {
                    _lineThicknessOnPaper = value;                    
                    this.NotifyPropertyChanged(nameof(LineThicknessOnPaper));
                }
            }
        }

        public double LineThicknessOnScreen
        {
            get { return _lineThicknessOnScreen; }
            set
            {
                if (_lineThicknessOnScreen != value)
                {
                    _lineThicknessOnScreen = value;
                    this.NotifyPropertyChanged(nameof(LineThicknessOnScreen));
                }                
            }
        }

        public Color LineColor
        {
            get { return _lineColor; }
            set
            {
                // Color is compared by its channel values, so an equal color built elsewhere does
                // not notify.
                if (_lineColor != value)
                {
                    _lineColor = value;
                    this.NotifyPropertyChanged(nameof(LineColor));
                }                
            }
        }

        public bool IsBoundaryForHatching
        {
            get { return _isBoundaryForHatching; }
            set
            {
                if (_isBoundaryForHatching != value)
                {
                    _isBoundaryForHatching = value;
                    this.NotifyPropertyChanged(nameof(IsBoundaryForHatching));
                }                
            }
        }

        public LineTypeEnum LineType
        {
            get { return _lineType; }
            set
            {
                if (_lineType != value)
                {
                    _lineType = value;
                    this.NotifyPropertyChanged(nameof(LineType));
                }                
            }
        }

        public string LineDescription
        {
            get { return _lineDescription; }
            set
            {
                // String != compares content, so an equal string does not notify, while assigning
                // null over the empty default does.
                if (_lineDescription != value)
                {
                    _lineDescription = value;
                    this.NotifyPropertyChanged(nameof(LineDescription));
                }                
            }
        }

        public bool EndByStroke
        {
            get { return _endByStroke; }
            set
            {
                if (_endByStroke != value)
                {
                    _endByStroke = value;
                    this.NotifyPropertyChanged(nameof(EndByStroke));
                }                
            }
        }

        public string FullPathToFragment
        {
            get { return _fullPathToFragment; }
            set
            {
                if (_fullPathToFragment != value)
                {
                    _fullPathToFragment = value;
                    this.NotifyPropertyChanged(nameof(FullPathToFragment));
                }                
            }
        }
    }
}
