using System.Windows;
using System.Windows.Media;
using CalMAN_Workflow;

namespace CalUI
{
    public static class ToolIcon
    {
        /// <summary>
        /// Registered with type ChildWindowTypes and default EndOfList, so values stored here are
        /// that enum, not strings.
        /// </summary>
        public static readonly DependencyProperty ActionProperty = DependencyProperty.RegisterAttached("Action",
            typeof(ChildWindowTypes), typeof(ToolIcon), new FrameworkPropertyMetadata(ChildWindowTypes.EndOfList));


        /// <summary>
        /// Casts to string although the property holds ChildWindowTypes, so reading a set or
        /// default value throws InvalidCastException.
        /// </summary>
        public static string GetAction(DependencyObject obj)
        {
            return (string)obj.GetValue(ActionProperty);
        }

        public static void SetAction(DependencyObject obj, ChildWindowTypes value)
        {
            obj.SetValue(ActionProperty, value);
        }



        /// <summary>
        /// Attached name for a tool icon; defaults to null when never set.
        /// </summary>
        public static readonly DependencyProperty IconNameProperty = DependencyProperty.RegisterAttached("IconName",
            typeof(string), typeof(ToolIcon), new FrameworkPropertyMetadata(null));

        public static string GetIconName(DependencyObject obj)
        {
            return (string)obj.GetValue(IconNameProperty);
        }

        public static void SetIconName(DependencyObject obj, string value)
        {
            obj.SetValue(IconNameProperty, value);
        }

        public static readonly DependencyProperty ImageProperty = DependencyProperty.RegisterAttached("Image",
            typeof(ImageSource), typeof(ToolIcon), new FrameworkPropertyMetadata(null));

        public static ImageSource GetImage(DependencyObject obj)
        {
            return (ImageSource)obj.GetValue(ImageProperty);
        }

        public static void SetImage(DependencyObject obj, ImageSource value)
        {
            obj.SetValue(ImageProperty, value);
        }

        /// <summary>
        /// Defaults to Uniform, keeping the icon's aspect ratio when it is scaled.
        /// </summary>
        public static readonly DependencyProperty ImageStretchProperty = DependencyProperty.RegisterAttached("ImageStretch",
            typeof(Stretch), typeof(ToolIcon), new FrameworkPropertyMetadata(Stretch.Uniform));

        public static Stretch GetImageStretch(DependencyObject obj)
        {
            return (Stretch)obj.GetValue(ImageStretchProperty);
        }

        /// <summary>
        /// The value parameter is ImageSource, not Stretch; SetValue checks the type at runtime, so
        /// passing an image here throws ArgumentException.
        /// </summary>
        public static void SetImageStretch(DependencyObject obj, ImageSource value)
        {
            obj.SetValue(ImageStretchProperty, value);
        }
    }
}
