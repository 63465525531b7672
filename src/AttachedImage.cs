/*
 * Two groups of XAML attached properties: AttachedImage lets any element carry an image and a
 * visibility for it, and ActionStatus lets it carry an in-action flag. Both only store values on
 * the DependencyObject. Nothing here reacts when they change, so any visible effect comes from
 * styles or code that read them.
 */
using System.Windows;
using System.Windows.Media;

namespace CalUI
{
    public static class AttachedImage
    {
        public static readonly DependencyProperty ImageProperty =
            DependencyProperty.RegisterAttached("Image", typeof(ImageSource), typeof(AttachedImage), new FrameworkPropertyMetadata(null));

        public static ImageSource GetImage(DependencyObject obj)
        {
            return (ImageSource)obj.GetValue(ImageProperty);
        }

        public static void SetImage(DependencyObject obj, ImageSource value)
        {
            obj.SetValue(ImageProperty, value);
        }

        /// <summary>
        /// Defaults to Visible, so an attached image shows unless a style or setter hides it.
        /// </summary>
        public static readonly DependencyProperty ImageVisibilityProperty = DependencyProperty.RegisterAttached("ImageVisibility", typeof(Visibility), typeof(AttachedImage), new FrameworkPropertyMetadata(Visibility.Visible));

        public static Visibility GetImageVisibility(DependencyObject obj)
        {
            return (Visibility)obj.GetValue(ImageVisibilityProperty);
        }

        public static void SetImageVisibility(DependencyObject obj, Visibility value)
        {
            obj.SetValue(ImageVisibilityProperty, value);
        }
    }

    public static class ActionStatus
    {
        /// <summary>
        /// False unless set; the value is only stored here.
        /// </summary>
        public static readonly DependencyProperty InActionProperty = DependencyProperty.RegisterAttached("InAction", typeof(bool), typeof(ActionStatus), new FrameworkPropertyMetadata(false));
        public static bool GetInAction(DependencyObject obj)
        {
            return (bool)obj.GetValue(InActionProperty);
        }
        public static void SetInAction(DependencyObject obj, bool value)
        {
            obj.SetValue(InActionProperty, value);
        }

    }
}
