/*
 * Lets a RichTextBox's document be bound as a XAML string through the attached DocumentXaml
 * property, which binds two-way by default. When the string changes, a new FlowDocument is built
 * from it and installed in the box, and edits to that document are serialized back to XAML and
 * written into the same property. The static writingBack flag is shared by every box that uses the
 * helper and stops a write-back from rebuilding the document it came from.
 */
namespace CalUI
{
    using System;
    using System.IO;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;

    public class RichTextBoxHelper : DependencyObject
    {
        /// <summary>
        /// Two-way binding is declared as the default, so a plain binding in XAML both feeds the
        /// document text and receives edits.
        /// </summary>
        public static readonly DependencyProperty DocumentXamlProperty = DependencyProperty.RegisterAttached("DocumentXaml", typeof(string), typeof(RichTextBoxHelper), new FrameworkPropertyMetadata
        {
            BindsTwoWayByDefault = true,
            PropertyChangedCallback = new PropertyChangedCallback(RichTextBoxHelper.docChanged)
        });

        /// <summary>
        /// Static, so it is shared by all boxes. It guards only the synchronous re-entry from
        /// SetDocumentXaml into docChanged.
        /// </summary>
        private static bool writingBack;

        public static string GetDocumentXaml(DependencyObject obj)
        {
            return (string)obj.GetValue(DocumentXamlProperty);
        }

        public static void SetDocumentXaml(DependencyObject obj, string value)
        {
            obj.SetValue(DocumentXamlProperty, value);
        }

        /// <summary>
        /// Each change from the bound source builds a fresh FlowDocument from the XAML string and swaps it in.
        /// </summary>
        protected static void docChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (writingBack)
            {
                return;
            }
            // The direct cast means the property can only be attached to a RichTextBox; any other
            // element throws InvalidCastException.
            RichTextBox richTextBox = (RichTextBox)obj;
            string documentXaml = RichTextBoxHelper.GetDocumentXaml(richTextBox);
            FlowDocument flowDocument = new FlowDocument();
            TextRange textRange = new TextRange(flowDocument.ContentStart, flowDocument.ContentEnd);
            // The string is encoded as UTF-8 and loaded as XAML into the whole range of the empty
            // document. Encoding.UTF8.GetBytes throws on null, so the bound value must be a
            // string.
            textRange.Load(new MemoryStream(Encoding.UTF8.GetBytes(documentXaml)), DataFormats.Xaml);
            richTextBox.Document = flowDocument;
            // A new handler is added on every rebuild. The document check inside makes handlers
            // for documents that have since been replaced do nothing.
            textRange.Changed += delegate (object obj2, EventArgs e2)
            {
                if (richTextBox.Document == flowDocument)
                {
                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        textRange.Save(memoryStream, DataFormats.Xaml);
                        // Writing back re-enters docChanged, which skips the rebuild so the caret stays.
                        writingBack = true;
                        // The finally block clears the flag even if the setter or the binding
                        // throws, so later changes from the source still rebuild the document.
                        try
                        {
                            RichTextBoxHelper.SetDocumentXaml(richTextBox, Encoding.UTF8.GetString(memoryStream.ToArray()));
                        }
                        finally
                        {
                            writingBack = false;
                        }
                    }
                }
            };
        }
    }
}
