/*
 * Creates an image of a fixed icon, loaded by relative path, pinned to the top-left and capped at
 * 40 units high. Its visibility follows the EffectiveCheck property of the given checkbox: true
 * shows it, and false collapses it through BooleanToVisibilityConverter.
 */
using System.Windows.Media.Imaging;

using System.Windows.Controls;
using System.Windows.Data;
using System.Windows;

namespace CalUI
{
    /// <summary>
    /// shows this pic in
    /// </summary>
    public static class InteractiveIcon
    {
        /// <summary>
        /// usage: used anywhere, bound to the checkbox being shown
        /// </summary>
        /// <param name="CheckBoxForBinding"></param>
        /// <returns></returns>
        public static System.Windows.Controls.Image GetIcon(CalMAN_Workflow.CheckBoxProperty CheckBoxForBinding)
        {
            Image ret = new Image()
            {
                Source = new BitmapImage(new System.Uri("../images/interactive.png", System.UriKind.Relative)),
                VerticalAlignment = VerticalAlignment.Top,
                HorizontalAlignment = HorizontalAlignment.Left,
                MaxHeight = 40,
                Margin = new Thickness(1),
            };

            // The binding reads EffectiveCheck from the passed checkbox object, not from the
            // image's data context.
            Binding MB = new Binding("EffectiveCheck")
            {
                Source = CheckBoxForBinding,
                Converter = new BooleanToVisibilityConverter(),
            };
            ret.SetBinding(Image.VisibilityProperty, MB);

            return ret;
        }
    }
}
