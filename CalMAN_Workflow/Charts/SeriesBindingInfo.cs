using System.Drawing;

namespace CalMAN_Workflow
{
    /// <summary>
    /// How a brush is described.
    /// </summary>
    public enum BrushTypes
    {
        Solid,
        LinearGradient
    }

    /// <summary>
    /// A brush described without the user interface's types.
    /// </summary>
    public interface IBrushInfo
    {
        BrushTypes BrushType { get; }
    }

    /// <summary>
    /// A single-colour brush.
    /// </summary>
    public class SolidBrushInfo : IBrushInfo
    {
        public SolidBrushInfo(Color color)
        {
            Color = color;
        }

        public BrushTypes BrushType
        {
            get { return BrushTypes.Solid; }
        }

        public Color Color { get; private set; }
    }

    /// <summary>
    /// Where a binding reads from: a property path on a source object.
    /// </summary>
    public class DataBindingInfo
    {
        public DataBindingInfo(object source, string path)
        {
            Source = source;
            Path = path;
        }

        public object Source { get; private set; }
        public string Path { get; private set; }
    }

    /// <summary>
    /// A series a chart shows: the data it is bound to.
    /// </summary>
    public partial class SeriesBindingInfo
    {
        public DataBindingInfo DataBinding { get; set; }
    }
}
