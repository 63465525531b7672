/*
 * Attached properties that let a XAML button carry an icon name, an image, an image stretch and an
 * Action window kind. Setting Action hooks the button's Click event. A click then passes the
 * stored window kind to the CalAppContext found in the button's DataContext. The icon properties
 * only hold values, and no code here reacts to their changes.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using CalMAN_Workflow;

namespace CalUI
{
    public static class ToolIcon
    {
        /// <summary>
        /// Registered with type ChildWindowTypes and default EndOfList, so values stored here are
        /// that enum, not strings. A button given an Action adds a window of that kind to the
        /// current layout of the context it is bound to when clicked (in design mode).
        /// </summary>
        public static readonly DependencyProperty ActionProperty = DependencyProperty.RegisterAttached("Action",
            typeof(ChildWindowTypes), typeof(ToolIcon), new FrameworkPropertyMetadata(ChildWindowTypes.EndOfList, ActionChanged));


        public static ChildWindowTypes GetAction(DependencyObject obj)
        {
            return (ChildWindowTypes)obj.GetValue(ActionProperty);
        }

        public static void SetAction(DependencyObject obj, ChildWindowTypes value)
        {
            obj.SetValue(ActionProperty, value);
        }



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
        /// Default Uniform keeps the image's aspect ratio when scaling.
        /// </summary>
        public static readonly DependencyProperty ImageStretchProperty = DependencyProperty.RegisterAttached("ImageStretch",
            typeof(Stretch), typeof(ToolIcon), new FrameworkPropertyMetadata(Stretch.Uniform));

        public static Stretch GetImageStretch(DependencyObject obj)
        {
            return (Stretch)obj.GetValue(ImageStretchProperty);
        }

        public static void SetImageStretch(DependencyObject obj, Stretch value)
        {
            obj.SetValue(ImageStretchProperty, value);
        }

        /// <summary>
        /// Runs on every Action change. Removing the handler before adding it leaves exactly one
        /// Click handler, however often Action changes. Elements that are not buttons just store
        /// the value.
        /// </summary>
        private static void ActionChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var button = obj as ButtonBase;
            if (button != null)
            {
                button.Click -= ToolIcon_Click;
                button.Click += ToolIcon_Click;
            }
        }

        /// <summary>
        /// Reads Action at click time, so a later change takes effect without rehooking. A null
        /// DataContext, or one that is not a CalAppContext, makes the click do nothing.
        /// </summary>
        private static void ToolIcon_Click(object sender, RoutedEventArgs e)
        {
            var button = (ButtonBase)sender;
            var context = button.DataContext as CalAppContext;
            if (context != null)
            {
                context.AddChildWindow(GetAction(button));
            }
        }
    }
}
