/*
 * Model for a hosted text view. It carries create and destroy callbacks, an internal reference to
 * its ParControlHost, and a DoubleSize flag that also sets the header's vertical alignment.
 */
using System.Windows;
using GuiElements.ControlHost;

namespace GuiElements.Panels.Model
{
    public class ParamTextViewModel : ParamWndHostModel
    {
        public CreateControlDelegate CreateCallBack = null;
        public DestroyControlDelegate<uint> DestroyCallBack = null;

        private bool _doubleSize = false;

        public ParamTextViewModel() : base()
        {
        }

        public bool DoubleSize
        {
            get { return _doubleSize; }
            set
            {
                if (_doubleSize != value)
                {
                    _doubleSize = value;
                    // True aligns the header to the top and false to the center. The alignment is
                    // set before DoubleSize is notified.
                    if (_doubleSize)
                    {
                        HeaderVerticalAlignment = VerticalAlignment.Top;
                    }
                    else
                    {
                        HeaderVerticalAlignment = VerticalAlignment.Center;
                    }
                    NotifyPropertyChanged("DoubleSize");
                }
            }
        }

        internal ParControlHost WndHost { get; set; }
    }
}
