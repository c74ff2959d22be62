// Stand-in for XNA 3.1's ShaderProfile and GraphicsDeviceManager.MinimumPixelShaderProfile /
// MinimumVertexShaderProfile, which MonoGame replaced by GraphicsProfile.
namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// The shader models the game asks for.
    /// </summary>
    public enum ShaderProfile
    {
        VS_1_1,
        PS_2_A,
    }
}

namespace Microsoft.Xna.Framework
{
    using Microsoft.Xna.Framework.Graphics;

    /// <summary>
    /// Supplies the XNA 3.1 minimum shader profile setters. Reach covers shader model 2.0
    /// (vs_2_0, ps_2_0); anything above, such as ps_2_a, needs HiDef. A setter only raises the profile.
    /// </summary>
    public static class ShaderProfileExtensions
    {
        extension(GraphicsDeviceManager graphics)
        {
            public ShaderProfile MinimumPixelShaderProfile
            {
                set { Require(graphics, value); }
            }

            public ShaderProfile MinimumVertexShaderProfile
            {
                set { Require(graphics, value); }
            }
        }

        private static void Require(GraphicsDeviceManager graphics, ShaderProfile profile)
        {
            if (profile == ShaderProfile.PS_2_A)
                graphics.GraphicsProfile = GraphicsProfile.HiDef;
        }
    }
}
