using System.Reflection;
using SharpGL;

namespace CalUI
{
    /// <summary>
    /// Draws a target point as the outline of a cube of half-size Margin in the point's colour;
    /// coordinates and colour are read as Measured_3D_Point reads them.
    /// </summary>
    internal class Target_3D_Point : Base3D_DataPoint
    {
        public Target_3D_Point(object sourceObj, PropertyInfo xProp, PropertyInfo yProp, PropertyInfo zProp, PropertyInfo colorProp, double margin) : base(sourceObj, xProp, yProp, zProp, colorProp, margin)
        {
        }

        public override void DrawModel(OpenGL gl)
        {
            var X = (double)X_Prop.GetValue(this.sourceObj, null);
            var Y = (double)Y_Prop.GetValue(this.sourceObj, null);
            var Z = (double)Z_Prop.GetValue(this.sourceObj, null);
            var color = (System.Drawing.Color)Color_Prop.GetValue(this.sourceObj, null);

            gl.Begin(OpenGL.GL_LINES);
            gl.Color(color.R / 255f, color.G / 255f, color.B / 255f);
            // Each of the 12 edges joins two corners that differ in one coordinate.
            for (int corner = 0; corner < 8; corner++)
            {
                for (int axis = 1; axis < 8; axis <<= 1)
                {
                    if ((corner & axis) == 0)
                    {
                        Corner(gl, corner, X, Y, Z);
                        Corner(gl, corner | axis, X, Y, Z);
                    }
                }
            }
            gl.End();
        }

        private void Corner(OpenGL gl, int corner, double x, double y, double z)
        {
            gl.Vertex(x + ((corner & 1) == 0 ? -Margin : Margin), y + ((corner & 2) == 0 ? -Margin : Margin), z + ((corner & 4) == 0 ? -Margin : Margin));
        }
    }
}
