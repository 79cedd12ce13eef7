/*
 * Holds a material's colour and six numeric lighting values (ambient, diffuse, specularity,
 * shininess, transparency and emission) for a parameter control, together with one visibility
 * switch per value and an input mask. Every setter raises a property-changed notification only
 * when the stored value really changes, so repeated assignments do not refresh bindings. The
 * constructor turns all seven switches on and sets the mask, then calls ClearValue. ClearValue
 * resets the colour to opaque black and every number to zero.
 */
using System.Windows.Media;

namespace GuiElements.Panels.Model
{
    public class ParamAdvancedColorModel : ParameterControlModel
    {
        public ParamAdvancedColorModel()
        {
            // The pattern matches one to three decimal digits; it does not cap the number, so 999
            // matches just as 255 does.
            Mask = @"[0-9]{1,3}";
            ShowColor = true;
            ShowAmbient = true;
            ShowDiffuse = true;
            ShowSpecularity = true;
            ShowShininess = true;
            ShowTransparency = true;
            ShowEmission = true;

            // Runs after the switches are set. On a fresh instance Color moves from
            // default(Color), whose alpha is zero, to opaque black, so only the Color notification
            // fires here; the doubles already hold 0.0 and stay silent.
            ClearValue();
        }

        #region Properties

        private Color _color;
        public Color Color
        {
            get => _color;
            set
            {
                // Color is a struct compared channel by channel, so black with alpha 0 and black
                // with alpha 255 count as different.
                if (value != _color)
                {
                    _color = value;
                    NotifyPropertyChanged("Color");
                }
            }
        }


        private double _ambient;
        public double Ambient
        {
            get => _ambient;
            set
            {
                // NaN is dropped and the old value kept. The NaN test cannot be left to the
                // inequality, because NaN never equals anything: without it every NaN would be
                // stored and would notify on each assignment. Infinities still pass.
                if (!double.IsNaN(value) && value != _ambient)
                {
                    _ambient = value;
                    NotifyPropertyChanged("Ambient");
                }
            }
        }


        private double _diffuse;
        public double Diffuse
        {
            get => _diffuse;
            set
            {
                // Same NaN rule as Ambient; this rule holds for all six numeric setters.
                if (!double.IsNaN(value) && value != _diffuse)
                {
                    _diffuse = value;
                    NotifyPropertyChanged("Diffuse");
                }
            }
        }


        private double _specularity;
        public double Specularity
        {
            get => _specularity;
            set
            {
                if (!double.IsNaN(value) && value != _specularity)
                {
                    _specularity = value;
                    NotifyPropertyChanged("Specularity");
                }
            }
        }


        private double _shininess;
        public double Shininess
        {
            get => _shininess;
            set
            {
                if (!double.IsNaN(value) && value != _shininess)
                {
                    _shininess = value;
                    NotifyPropertyChanged("Shininess");
                }
            }
        }


        private double _transparency;
        public double Transparency
        {
            get => _transparency;
            set
            {
                if (!double.IsNaN(value) && value != _transparency)
                {
                    _transparency = value;
                    NotifyPropertyChanged("Transparency");
                }
            }
        }


        private double _emission;
        public double Emission
        {
            get => _emission;
            set
            {
                if (!double.IsNaN(value) && value != _emission)
                {
                    _emission = value;
                    NotifyPropertyChanged("Emission");
                }
            }
        }


        /// <summary>
        /// The Show flags carry no NaN rule because only true and false can occur.
        /// </summary>
        private bool _showColor;
        public bool ShowColor
        {
            get => _showColor;
            set
            {
                if (value != _showColor)
                {
                    _showColor = value;
                    NotifyPropertyChanged("ShowColor");
                }
            }
        }


        private bool _showAmbient;
        public bool ShowAmbient
        {
            get => _showAmbient;
            set
            {
                if (value != _showAmbient)
                {
                    _showAmbient = value;
                    NotifyPropertyChanged("ShowAmbient");
                }
            }
        }


        private bool _showDiffuse;
        public bool ShowDiffuse
        {
            get => _showDiffuse;
            set
            {
                if (value != _showDiffuse)
                {
                    _showDiffuse = value;
                    NotifyPropertyChanged("ShowDiffuse");
                }
            }
        }


        private bool _showSpecularity;
        public bool ShowSpecularity
        {
            get => _showSpecularity;
            set
            {
                if (value != _showSpecularity)
                {
                    _showSpecularity = value;
                    NotifyPropertyChanged("ShowSpecularity");
                }
            }
        }


        private bool _showShininess;
        public bool ShowShininess
        {
            get => _showShininess;
            set
            {
                if (value != _showShininess)
                {
                    _showShininess = value;
                    NotifyPropertyChanged("ShowShininess");
                }
            }
        }


        private bool _showTransparency;
        public bool ShowTransparency
        {
            get => _showTransparency;
            set
            {
                if (value != _showTransparency)
                {
                    _showTransparency = value;
                    NotifyPropertyChanged("ShowTransparency");
                }
            }
        }


        private bool _showEmission;
        public bool ShowEmission
        {
            get => _showEmission;
            set
            {
                if (value != _showEmission)
                {
                    _showEmission = value;
                    NotifyPropertyChanged("ShowEmission");
                }
            }
        }

        /// <summary>
        /// Starts empty rather than null, so the constructor's pattern differs from it and raises
        /// the Mask notification.
        /// </summary>
        private string _inputMask = string.Empty;
        public string Mask
        {
            get => _inputMask;
            set
            {
                if (value != _inputMask)
                {
                    _inputMask = value;
                    NotifyPropertyChanged("Mask");
                }
            }
        }

        #endregion Properties

        /// <summary>
        /// Only the values are reset; the Show flags and Mask keep whatever they held.
        /// </summary>
        public override void ClearValue()
        {
            Color = Color.FromRgb(0, 0, 0);
            Ambient = 0.0;
            Diffuse = 0.0;
            Specularity = 0.0;
            Shininess = 0.0;
            Transparency = 0.0;
            Emission = 0.0;
        }
    }
}
