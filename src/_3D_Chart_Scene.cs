using Cal.CalIO;
using SharpGL;
using SharpGL.SceneGraph;

namespace CalUI
{
    /// <summary>
    /// <para>
    /// _3D_Chart_Scene stores all constant parts of a 3D CIE chart,
    /// the "constant" parts meaning matters that will not be affected
    /// by how the drawing process or the information being passed in.
    /// For example, the position of the XyYAxis will not change anytime
    /// with one specific chart. However, those parts such as bubbles
    /// that draw on the chart are not considered "constant". 
    /// 
    /// This is the first control class and should be initialized whenever
    /// we need a blank "chart" first.
    /// </para>
    /// </summary>
    public class _3D_Chart_Scene
    {
        // ---------------------- 3D chart Functions---------------------
        public static void DrawScene(
            OpenGL gl,
            CIE_Type_Config chartInfo)
        {
            // Lighting is only on while the planes are drawn, so the axes and later drawing stay
            // unlit.
            gl.Enable(OpenGL.GL_LIGHTING);
            AddLights(gl);

            AddPlanes(gl, chartInfo);
            
            gl.Disable(OpenGL.GL_LIGHTING);
        }

        private static void AddPlanes(
            OpenGL gl,
            CIE_Type_Config chartInfo)
        {
            double OriginMin;
            double XYMin;
            double XYMax;
            double ZMin;
            double ZMax;
            System.Drawing.Color xyBackColor = System.Drawing.Color.FromArgb(15, 15, 15);

            // With quadrants the back plane spans -range to +range on both X and Y; without them
            // it spans 0 to range.
            if (chartInfo.UsesQuandrants)
            {
                OriginMin = -chartInfo.XY_Axis_Range;
                XYMin = -chartInfo.XY_Axis_Range;
            }
            else
            {
                OriginMin = 0;
                XYMin = 0;
            }
            XYMax = chartInfo.XY_Axis_Range;
            ZMin = 0;
            ZMax = chartInfo.Z_Axis_Range;

            gl.Enable(OpenGL.GL_DEPTH_TEST);

            gl.Enable(OpenGL.GL_CULL_FACE);
            // Front faces are culled, so the plane is only drawn when seen from its back side,
            // which hides it depending on camera side.
            gl.CullFace(OpenGL.GL_FRONT);
            gl.FrontFace(OpenGL.GL_CCW);

            // Creates the planes.
            gl.Begin(OpenGL.GL_QUADS);

            gl.Color(
                xyBackColor.R / 255f,
                xyBackColor.G / 255f,
                xyBackColor.B / 255f);

            // Creates x,y plane face.
            gl.Vertex(OriginMin, XYMax, ZMin);
            gl.Vertex(XYMax, XYMax, ZMin);
            gl.Vertex(XYMax, XYMin, ZMin);
            gl.Vertex(OriginMin, XYMin, ZMin);
            gl.End();
        }

        private static void AddLights(OpenGL gl)
        {
            float[] LightModelAmbient = { 0.9f, 0.9f, 0.9f, 1.0f };

            // This sets the global lighting unrelated to any 
            // specific origin
            gl.LightModel(OpenGL.GL_LIGHT_MODEL_AMBIENT, LightModelAmbient);  //Set Light Model Ambient Parameters
            gl.Enable(OpenGL.GL_LIGHTING);
        }

        public static void DrawAxis(
            OpenGL gl,
            CIE_Type_Config chartInfo)
        {
            gl.Begin(OpenGL.GL_LINES);

            gl.Color(0, 0, 0);
            gl.Vertex(0, 0, 0);
            gl.Vertex(chartInfo.XY_Axis_Range, 0, 0);

            gl.Vertex(0, 0, 0);
            gl.Vertex(0, chartInfo.XY_Axis_Range, 0);

            gl.Vertex(0, 0, 0);
            gl.Vertex(0, 0, chartInfo.Z_Axis_Range);

            gl.End();

        }
    }
}
