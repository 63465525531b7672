/*
 * Draws a measured point as a three-line cross centered on its X, Y and Z values. Each arm reaches
 * Margin in both directions along one axis, in the color read from the source object.
 */
using Cal.CalIO;
using SharpGL;
using System;

namespace CalUI
{
    internal class Measured_3D_Point : Base3D_DataPoint
    {
        public Measured_3D_Point(object sourceObj, System.Reflection.PropertyInfo xProp, System.Reflection.PropertyInfo yProp, System.Reflection.PropertyInfo zProp, System.Reflection.PropertyInfo colorProp, double margin) : base(sourceObj, xProp, yProp, zProp, colorProp,  margin)
        {
        }

        public override void DrawModel(OpenGL gl)
        {
            // These casts require the bound X, Y and Z properties to return double and the color
            // property to return System.Drawing.Color. Any other type throws InvalidCastException.
            var X = (double)X_Prop.GetValue(this.sourceObj, null);
            var Y = (double)Y_Prop.GetValue(this.sourceObj, null);
            var Z = (double)Z_Prop.GetValue(this.sourceObj, null);
            var color = (System.Drawing.Color)Color_Prop.GetValue(this.sourceObj, null);

            // For example, with Z = 50 and Margin = 2, the vertical arm runs from 48 to 52.
            double Z_Top = Z + Margin;
            double Z_Bottom = Z - Margin;
            double X_Low = X - Margin;
            double X_High = X + Margin;
            double Y_Low = Y - Margin;
            double Y_High = Y + Margin;
            gl.Begin(OpenGL.GL_LINES);
            gl.Color(color.R / 255f, color.G / 255f, color.B / 255f);//draw a cross along each axis
            gl.Vertex(X, Y, Z_Top);
            gl.Vertex(X, Y, Z_Bottom);
            gl.Vertex(X_Low, Y, Z);
            gl.Vertex(X_High, Y, Z);
            gl.Vertex(X, Y_Low, Z);
            gl.Vertex(X, Y_High, Z);
            gl.End();
        }

        #region IDisposable Support
        ~Measured_3D_Point()
        {
            Dispose(false);
        }
        #endregion
    }
}
