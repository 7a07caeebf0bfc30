/*
 * Applies a greyscale pixel shader, loaded from a pack URI resource, to the element it is attached
 * to. One frozen PixelShader is shared by every instance, and Input is tied to sampler register 0.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace Telerik.BlackDragon.Client.UI
{
    public class GreyscaleEffect : ShaderEffect
    {
        public static readonly DependencyProperty InputProperty =
               ShaderEffect.RegisterPixelShaderSamplerProperty("Input", typeof(GreyscaleEffect), 0);

        private static readonly PixelShader pixelShader = new PixelShader() { UriSource = new Uri("pack://application:,,,/Telerik.BlackDragon.Client.Core.UI.Windows;component/Effects/Greyscale.ps") };

        static GreyscaleEffect()
        {
            // Freezing makes the shared shader read-only, so every instance can use it, across
            // threads too.
            pixelShader.Freeze();
        }

        public GreyscaleEffect()
        {
            PixelShader = pixelShader;

            // Pushes the current Input value into the shader sampler once, at construction.
            UpdateShaderValue(InputProperty);
        }

        public Brush Input
        {
            get { return ((Brush)(this.GetValue(InputProperty))); }
            set { this.SetValue(InputProperty, value); }
        }
    }
}
