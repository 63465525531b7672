namespace Cal.CalIO
{
    /// <summary>
    /// A point of the 3-D chart space.
    /// </summary>
    public struct Point3D
    {
        public Point3D(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public static bool operator ==(Point3D a, Point3D b)
        {
            return a.X == b.X && a.Y == b.Y && a.Z == b.Z;
        }

        public static bool operator !=(Point3D a, Point3D b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is Point3D && (Point3D)obj == this;
        }

        public override int GetHashCode()
        {
            return X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 7919);
        }
    }

    /// <summary>
    /// A direction of the 3-D chart space.
    /// </summary>
    public struct Vector3
    {
        public Vector3(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }
    }

    /// <summary>
    /// The colour spaces a 3-D CIE chart can plot in.
    /// </summary>
    public enum CIE_ConfigTypes
    {
        Lab
    }

    /// <summary>
    /// How a 3-D CIE chart is laid out in its colour space: the axis lengths (the horizontal plane
    /// spans ±XY_Axis_Range when it uses quadrants, else 0 to XY_Axis_Range), the half-size of a
    /// point's marker and the camera zoom range.
    /// </summary>
    public class CIE_Type_Config
    {
        /// <summary>
        /// CIE L*a*b*: a* and b* across the plane (±128), L* up (0 to 100).
        /// </summary>
        public static readonly CIE_Type_Config Lab_Config = new CIE_Type_Config(CIE_ConfigTypes.Lab, true, 128, 100, 1.5, 400, 250);

        private CIE_Type_Config(CIE_ConfigTypes type, bool quadrants, double xyRange, double zRange, double pointSize, double zoomMax, double zoomDefault)
        {
            ConfigType = type;
            UsesQuandrants = quadrants;
            XY_Axis_Range = xyRange;
            Z_Axis_Range = zRange;
            PointSize = pointSize;
            Zoom_Scroll_Max = zoomMax;
            Zoom_Scroll_Default = zoomDefault;
        }

        public CIE_ConfigTypes ConfigType { get; }
        public bool UsesQuandrants { get; }
        public double XY_Axis_Range { get; }
        public double Z_Axis_Range { get; }
        public double PointSize { get; }
        public double Zoom_Scroll_Max { get; }
        public double Zoom_Scroll_Default { get; }
    }
}
