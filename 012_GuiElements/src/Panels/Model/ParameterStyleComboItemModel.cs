/*
 * Represents one style combobox entry: a style id, a header and a preview element. Setting StyleId
 * rebuilds Command around the id, and setting CanvasImage takes the width from the element. The
 * hint shown for the entry is the header.
 */
using System.Windows;
using GuiElements.Common.Models;
using GuiElements.Commands;
using GuiUtils.Test;

namespace GuiElements.Panels.Model
{
    /// <summary>
    /// A combobox item
    /// </summary>
    public class ParameterStyleComboItemModel : BaseModel, ITestHintable
    {
        private string _header;
        private UIElement _canvasImage;
        int _styleId;
        double _canvasWidth;

        public ParameterStyleComboItemModel()
        {
            // The width stays 0 until an image or an explicit width is set.
            _canvasWidth = 0.0;
        }

        /// <summary>
        /// Style id
        /// </summary>
        public int StyleId
        {
            get => _styleId;
            // Each set builds a new WpfCommandParams that carries the id, and the Command setter
            // then raises its change notification. The StyleId setter itself raises none.
            set
            {
                _styleId = value;
                Command = new WpfCommandParams(0u, _styleId, "");
            }
        }

        /// <summary>
        /// Style display name
        /// </summary>
        public string Header
        {
            get => _header;
            set
            {
                _header = value;
                NotifyPropertyChanged(nameof(Header));
            }
        }

        /// <summary>
        /// Display of style
        /// </summary>
        public UIElement CanvasImage
        {
            get => _canvasImage;
            // A non-null image must be a FrameworkElement or the cast throws. Its Width is NaN
            // unless set explicitly. A null image keeps the old width, and only CanvasImage is
            // notified.
            set
            {
                _canvasImage = value;
                if (_canvasImage != null)
                {
                    _canvasWidth = ((FrameworkElement)_canvasImage).Width;
                }
                NotifyPropertyChanged(nameof(CanvasImage));
            }
        }

        /// <summary>
        /// width of canvas image
        /// </summary>
        public double CanvasWidth
        {
            get => _canvasWidth;
            set
            {
                _canvasWidth = value;
                NotifyPropertyChanged(nameof(CanvasWidth));
            }
        }

        private CommandParams _command;

        /// <summary>
        /// Command parameters
        /// </summary>
        public CommandParams Command
        {
            get => _command;
            set {
                // The notification is raised only when the new command differs from the current
                // one.
                if (_command != value)
                {
                    _command = value;
                    NotifyPropertyChanged(nameof(Command));
                }
            }
        }


        /// <summary>
        /// Get hint content
        /// </summary>
        /// 
        /// <remarks>May return an empty value</remarks>

        public string GetHint()
        {
            // Null until Header has been set.
            return _header;
        }
    }
}
