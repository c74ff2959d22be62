// Stand-in for XNA 3.1's GraphicsDevice.RenderState, which MonoGame replaced by
// DepthStencilState and BlendState objects set on the device.
namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// The render state flags the game sets; each setter puts the matching MonoGame state on the device.
    /// </summary>
    public class RenderState
    {
        // Indexed by (DepthBufferEnable ? 1 : 0) + (DepthBufferWriteEnable ? 2 : 0), so each flag can be
        // set on its own and the other one is kept, as in XNA.
        private static readonly DepthStencilState[] depthStates =
        {
            DepthStencilState.None, DepthStencilState.DepthRead,
            new DepthStencilState { DepthBufferEnable = false, DepthBufferWriteEnable = true },
            DepthStencilState.Default,
        };

        private GraphicsDevice device;

        public RenderState(GraphicsDevice device)
        {
            this.device = device;
        }

        /// <summary>
        /// MonoGame has no point sprites; setting this does nothing.
        /// </summary>
        public bool PointSpriteEnable { set { } }

        /// <summary>
        /// MonoGame has no fixed-function alpha test; setting this does nothing.
        /// </summary>
        public bool AlphaTestEnable { set { } }

        public bool DepthBufferEnable
        {
            set { SetDepth(value, device.DepthStencilState.DepthBufferWriteEnable); }
        }

        public bool DepthBufferWriteEnable
        {
            set { SetDepth(device.DepthStencilState.DepthBufferEnable, value); }
        }

        /// <summary>
        /// True blends source alpha over the target, as XNA 3.1's usual SourceAlpha/InverseSourceAlpha.
        /// </summary>
        public bool AlphaBlendEnable
        {
            set { device.BlendState = value ? BlendState.NonPremultiplied : BlendState.Opaque; }
        }

        private void SetDepth(bool enable, bool write)
        {
            device.DepthStencilState = depthStates[(enable ? 1 : 0) + (write ? 2 : 0)];
        }
    }

    /// <summary>
    /// Supplies the XNA 3.1 member GraphicsDevice.RenderState.
    /// </summary>
    public static class RenderStateExtensions
    {
        extension(GraphicsDevice device)
        {
            public RenderState RenderState => new RenderState(device);
        }
    }
}
