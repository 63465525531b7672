using System.Windows;
using System.Windows.Media;

namespace CalUI
{
    /// <summary>
    /// A rectangle with rounded corners, as a clip geometry.
    /// </summary>
    public class PartiallyRoundedRectangle
    {
        public double Width { get; set; }
        public double Height { get; set; }
        public double RadiusX { get; set; }
        public double RadiusY { get; set; }

        /// <summary>
        /// The rectangle's outline, from the origin.
        /// </summary>
        public Geometry Clip
        {
            get { return new RectangleGeometry(new Rect(0, 0, Width, Height), RadiusX, RadiusY); }
        }
    }
}
