using System.Windows.Media;
using System.Windows;
using System.Windows.Media.Effects;

namespace GuiThemes.PixelShaders
{
    public class TransparentWhiteColorEffect : ShaderEffect
    {
        static TransparentWhiteColorEffect()
        {
            // Register 0 must match the sampler index the compiled shader reads. The static
            // constructor runs before any instance, so the property exists when the instance
            // constructor updates it.
            InputProperty = RegisterPixelShaderSamplerProperty("Input", typeof(TransparentWhiteColorEffect), 0);
        }

        /// <summary>
        /// The pack URI needs the .ps file built as a Resource in the GuiThemes assembly, or
        /// loading the shader fails.
        /// </summary>
        public TransparentWhiteColorEffect()
        {
            // Create the PixelShader object.
            this.PixelShader = new PixelShader
            {
                // Set the UriSource on the PixelShader. 
                UriSource = new System.Uri("pack://application:,,,/GuiThemes;component/PixelShaders/TransparentWhiteColorEffect.ps")
            };

            // Update the inital shader variable values.
            this.UpdateShaderValue(InputProperty);
        }

        public static readonly DependencyProperty InputProperty;

        // Brush-valued properties turn into sampler-properties in shader effects. 
        public Brush Input
        {
            get
            {
                return (Brush)this.GetValue(InputProperty);
            }
            set
            {
                this.SetValue(InputProperty, value);
            }
        }
    }
}
