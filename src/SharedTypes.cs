/*
 * Shared UI types: enums for loader files, 3D plot glyphs, level save types, LUT pattern shapes,
 * CSV delimiters and view-edit units, a slider-change delegate, and a point-with-color struct.
 */
using System.Windows;
using System.Windows.Media.Converters;
using System.Windows.Media.Media3D;
using Cal;

using CalUI.Popup_Windows;

namespace CalUI
{
    public enum LoaderFiles { BRANDINFO, PRINTINFO, CONNECTIONS};

    public delegate void SliderValueChangedEvent(object sender, SliderValueChangedEventArgs e);

    public enum _3D_Series_Plot_Glyphs { TargetGlyph, MeasuredGlyph}
    /// <summary>
    /// Point3D is named in full because System.Windows.Media.Media3D, also imported here, declares
    /// its own Point3D.
    /// </summary>
    public struct PointWithColor
    {
        public Cal.CalIO.Point3D Point;
        public System.Windows.Media.Color Color;
    }
    public enum LevelsSaveType { Both, Video, PC };

    public enum LutPatternType {  SpikeSplit,
                                                    Spike_Low, Spike_High,
                                                    Constant_Low, Constant_Mid, Constant_high, 
                                                    Inverse, Box};

    public enum CSV_DelimeterOptions { Comma, Tab, SemiColon, Other};
    public enum ViewEditType { Percentage, _8Bit_Video, _8Bit_PC };
}
