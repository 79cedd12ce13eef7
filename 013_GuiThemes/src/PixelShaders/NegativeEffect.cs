/*
 * A WPF ShaderEffect that renders its input through a compiled pixel shader loaded from this
 * assembly's resources, with the input brush bound to sampler register 0.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace GuiThemes.PixelShaders
{
    public class NegativeEffect : ShaderEffect
    {
        public static readonly DependencyProperty InputProperty = RegisterPixelShaderSamplerProperty("Input", typeof(NegativeEffect), 0);

        public Brush Input
        {
            get
            {
                return (Brush)GetValue(InputProperty);
            }
            set
            {
                SetValue(InputProperty, value);
            }
        }

        static NegativeEffect()
        {
        }

        public NegativeEffect()
        {
            PixelShader = new PixelShader()
            {
                UriSource = new Uri(@"pack://application:,,,/GuiThemes;component/PixelShaders/NegativeEffect.ps")
            };

            // Pushes the current Input value to the shader once, so register 0 is set before any
            // later property change triggers an update.
            UpdateShaderValue(InputProperty);
        }
    }
}
