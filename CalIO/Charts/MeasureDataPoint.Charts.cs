namespace Cal.CalIO
{
    /// <summary>
    /// Something drawn in its own 8-bit PC colour (a bar or column of a chart).
    /// </summary>
    public interface IDefineMyColor
    {
        byte PC_Red { get; }
        byte PC_Green { get; }
        byte PC_Blue { get; }
    }

    /// <summary>
    /// The point's colour in CIE L*a*b* (the 3-D chart's space), measured and target, against a
    /// D65 white of luminance WhiteY.
    /// </summary>
    public partial class MeasureDataPoint : IDefineMyColor
    {
        public double L { get { return CIE_Color.ToLab(X, Y, Z, WhiteY)[0]; } }
        public double a { get { return CIE_Color.ToLab(X, Y, Z, WhiteY)[1]; } }
        public double b { get { return CIE_Color.ToLab(X, Y, Z, WhiteY)[2]; } }
        public double Target_L { get { return CIE_Color.ToLab(Target_X, Target_Y, Target_Z, WhiteY)[0]; } }
        public double Target_a { get { return CIE_Color.ToLab(Target_X, Target_Y, Target_Z, WhiteY)[1]; } }
        public double Target_b { get { return CIE_Color.ToLab(Target_X, Target_Y, Target_Z, WhiteY)[2]; } }
    }
}
