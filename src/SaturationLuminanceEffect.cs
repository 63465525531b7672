/*
 * WPF pixel shader effect that passes a brush input and two double parameters to a compiled shader
 * loaded from the CalUI assembly. Input is bound to sampler register 0, SaturationShift to
 * constant register 0, and LuminanceShift to constant register 1. The constant callbacks copy each
 * new value into its register, and the constructor pushes the current values once after the shader
 * is assigned.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace CalUI
{
    public class SaturationLuminanceEffect : ShaderEffect
    {
        // Brush (representing a texture) is a registered shader sampler property.
        public static readonly DependencyProperty InputProperty =
            RegisterPixelShaderSamplerProperty("Input", typeof(SaturationLuminanceEffect), 0);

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

        /// <summary>
        /// Defaults to 1.0. PixelShaderConstantCallback(0) writes every later change into shader
        /// constant register c0.
        /// </summary>
        public static readonly DependencyProperty SaturationShiftProperty =
            DependencyProperty.Register("SaturationShift", typeof(double), typeof(SaturationLuminanceEffect), 
            new PropertyMetadata(1.0, PixelShaderConstantCallback(0)));

        public double SaturationShift
        {
            get { return (double)GetValue(SaturationShiftProperty); }
            set { SetValue(SaturationShiftProperty, value); }
        }

        /// <summary>
        /// Follows the same pattern as SaturationShift, but targets register c1.
        /// </summary>
        public static readonly DependencyProperty LuminanceShiftProperty =
            DependencyProperty.Register("LuminanceShift", typeof(double), typeof(SaturationLuminanceEffect),
            new PropertyMetadata(1.0, PixelShaderConstantCallback(1)));

        public double LuminanceShift
        {
            get { return (double)GetValue(LuminanceShiftProperty); }
            set { SetValue(LuminanceShiftProperty, value); }
        }

        // Constructor - loads the pixel shader bytecode and updates the shader properties.
        public SaturationLuminanceEffect()
        {
            // Load the shader.
            PixelShader pixelShader = new PixelShader();
            pixelShader.UriSource = new System.Uri(@"/CalUI;component/Shaders/SaturationLuminanceShader.ps", System.UriKind.Relative);
            this.PixelShader = pixelShader;


            // Change callbacks fire only on changes, so the default values would never reach the
            // shader without these explicit pushes, which must come after PixelShader is set.
            UpdateShaderValue(InputProperty);
            UpdateShaderValue(SaturationShiftProperty);
            UpdateShaderValue(LuminanceShiftProperty);
        }
    }
}
