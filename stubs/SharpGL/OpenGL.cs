// Stand-in for the OpenGL renderer: accepts the calls the 3-D chart makes and draws nothing.
namespace SharpGL
{
    /// <summary>
    /// The OpenGL calls and constants the 3-D chart uses. This stand-in renders nothing: every call
    /// is accepted and does nothing.
    /// </summary>
    public class OpenGL
    {
        /// <summary>
        /// SharpGL's Begin and End call glBegin and glEnd, and its LookAt and Perspective call
        /// gluLookAt and gluPerspective, which multiply the current matrix; here every body is
        /// empty, so no matrix or capability state is ever set.
        /// </summary>
        public const uint GL_LINES = 0x0001;
        public const uint GL_QUADS = 0x0007;
        public const uint GL_DEPTH_BUFFER_BIT = 0x0100;
        public const uint GL_FRONT = 0x0404;
        public const uint GL_CCW = 0x0901;
        public const uint GL_LINE_SMOOTH = 0x0B20;
        public const uint GL_CULL_FACE = 0x0B44;
        public const uint GL_LIGHTING = 0x0B50;
        public const uint GL_LIGHT_MODEL_AMBIENT = 0x0B53;
        public const uint GL_DEPTH_TEST = 0x0B71;
        public const uint GL_BLEND = 0x0BE2;
        public const uint GL_LINE_SMOOTH_HINT = 0x0C52;
        public const uint GL_DONT_CARE = 0x1100;
        public const uint GL_MODELVIEW = 0x1700;
        public const uint GL_PROJECTION = 0x1701;
        public const uint GL_COLOR_BUFFER_BIT = 0x4000;

        public void Begin(uint mode)
        {
        }

        public void End()
        {
        }

        public void Clear(uint mask)
        {
        }

        public void ClearColor(float red, float green, float blue, float alpha)
        {
        }

        public void Color(float red, float green, float blue)
        {
        }

        public void CullFace(uint mode)
        {
        }

        public void Disable(uint capability)
        {
        }

        public void Enable(uint capability)
        {
        }

        public void FrontFace(uint mode)
        {
        }

        public void Hint(uint target, uint mode)
        {
        }

        public void LightModel(uint parameter, float[] values)
        {
        }

        public void LineWidth(float width)
        {
        }

        public void LoadIdentity()
        {
        }

        public void LookAt(double eyeX, double eyeY, double eyeZ, double centerX, double centerY, double centerZ, double upX, double upY, double upZ)
        {
        }

        public void MatrixMode(uint mode)
        {
        }

        public void Perspective(double fieldOfViewY, double aspect, double zNear, double zFar)
        {
        }

        public void Vertex(double x, double y, double z)
        {
        }
    }
}
