/*
 * Wraps a pixel shader loaded from a resource path as a WPF effect; the Input brush feeds the
 * shader's sampler register 0.
 */
namespace Telerik.Windows.Controls.CodeEditor.UI.Effects
{
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Effects;
    using Telerik.Windows.Controls.CodeEditor.Utilities;

    public class InvertColorsEffect : ShaderEffect
    {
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

        public InvertColorsEffect()
        {
            this.PixelShader = new PixelShader()
            {
                UriSource = TelerikUIHelper.GetResourceUri("UI/Effects/InvertColors.ps")
            };

            // Pushes the current Input value to the shader so it is set before the first render.
            this.UpdateShaderValue(InputProperty);
        }

        public static readonly DependencyProperty InputProperty = RegisterPixelShaderSamplerProperty("Input", typeof(InvertColorsEffect), 0);
    }
}
