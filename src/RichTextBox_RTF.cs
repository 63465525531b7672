/*
 * A RichTextBox whose content is replaced whenever a Stream is assigned to its RTF dependency
 * property. The static change callback passes the change to RTF_Doc_Changed, which loads the new
 * stream as RTF over everything currently in the box.
 */
namespace CalUI
{
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;

    public class RichTextBox_RTF : RichTextBox
    {
        /// <summary>
        /// There is no default value, so nothing is loaded until a stream is assigned.
        /// </summary>
        public static DependencyProperty RTF_Property = DependencyProperty.Register("RTF", typeof(Stream), typeof(RichTextBox_RTF), new PropertyMetadata(new PropertyChangedCallback(RichTextBox_RTF.ActiveElementPropertyChanged)));

        public Stream RTF
        {
            get
            {
                return (Stream)base.GetValue(RTF_Property);
            }
            set
            {
                base.SetValue(RTF_Property, value);
            }
        }

        protected static void ActiveElementPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is RichTextBox_RTF)
            {
                (d as RichTextBox_RTF).RTF_Doc_Changed(e);
            }
        }

        protected void RTF_Doc_Changed(DependencyPropertyChangedEventArgs e)
        {
            // SelectAll runs first so the load replaces the whole document instead of inserting at
            // the caret. When the new value is null, the content stays selected but is not
            // changed.
            base.SelectAll();
            Stream stream = e.NewValue as Stream;
            if (stream != null)
            {
                // If the load fails, for example because the stream is not RTF, the selected
                // content is emptied instead of being kept.
                try
                {
                    base.Selection.Load(stream, DataFormats.Rtf);
                }

                catch
                {
                    base.Selection.Text = "";
                }
            }
        }
    }
}
