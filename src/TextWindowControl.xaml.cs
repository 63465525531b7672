/*
 * Shows and edits a TextWindow's rich text, which the TextWindow keeps as an RTF byte array. On a
 * DataContext change the box is cleared and refilled from RTF_File, and each later text change
 * writes the whole document back to RTF_File. The inLoad flag, set under loadSaveLocker, separates
 * changes caused by loading from user edits. Ctrl+E, or a double-click in design mode, toggles the
 * TextWindow's edit-mode request.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Resources;
using System.Windows.Media.Animation;
using CalMAN_Workflow;
using System.Windows.Markup;

using CalAppPlatform;

namespace CalUI
{
    /// <summary>
    /// <para>The TextWindowControl defines the user control that draws 
    /// rich text on-screen and detailed text in a report.</para>
    /// </summary>
    public partial class TextWindowControl
    {
        private object loadSaveLocker = new object();
        private Boolean inLoad;

        /// <summary>
        /// Creates a TextWindowControl.
        /// </summary>
        public TextWindowControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Handles keyboard input.  The main command here is Ctrl+E which toggles edit mode.
        /// </summary>
        private void UserControl_KeyDown_1(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Ctrl must be held and Alt must not, so Ctrl+Alt+E does not toggle edit mode.
            if (((Keyboard.Modifiers & ModifierKeys.Control) > 0) &&
                ((Keyboard.Modifiers & ModifierKeys.Alt) == 0))
            {
                if (e.Key == Key.E)
                {
                    TextWindow parentControl = this.DataContext as TextWindow;
                    if (parentControl != null)
                    {
                        parentControl.EditModeProp.IsRequested = !parentControl.EditModeProp.IsRequested;
                        e.Handled = true;
                    }
                }

            }
        }

        /// <summary>
        /// Fires when the data in the viewier changes.
        /// </summary>
        private void RichTextBox_DataContextChanged_1(object sender, DependencyPropertyChangedEventArgs e)
        {
            lock (loadSaveLocker)
            {
                // Set before clearing, because clearing and loading each raise TextChanged, which
                // would otherwise save a half-built document back to RTF_File.
                inLoad = true;

                this.displayRTB.SelectAll();
                // Replacing the whole selected document with empty text clears it, and the Load
                // below fills that now empty selection.
                displayRTB.Selection.Text = "";

                TextWindow txt = this.DataContext as TextWindow;
                if (txt != null)
                {
                    // A null or empty byte array leaves the box empty.
                    if (txt.RTF_File != null && txt.RTF_File.Length > 0)
                    {
                        try
                        {
                            using (MemoryStream memoryStream = new MemoryStream(txt.RTF_File))
                            {
                                // Load the content of the memory strearm into the rich text box.
                                this.displayRTB.Selection.Load(memoryStream, DataFormats.Rtf);
                            }
                        }
                        catch (Exception)
                        {
                            // A load that throws is reported in a warning message box instead of
                            // propagating.
                            UI_IUserInteraction.GetUserResponse(
                              string.Format("Control Text Error - Some text might be missing."),
                              "Control Text Error",
                              System.Windows.Forms.MessageBoxButtons.OK,
                              System.Windows.Forms.MessageBoxIcon.Warning);
                        }
                    }
                }

                inLoad = false;
            }
        }

        /// <summary>
        /// Fires when the user enters text into the rich text box.
        /// </summary>
        private void RichTextBox_TextChanged_1(object sender, TextChangedEventArgs e)
        {
            // Both handlers run on the UI thread and a C# lock is reentrant there, so the lock
            // does not block TextChanged raised during a load; the inner inLoad check is what
            // skips the write-back.
            if (!inLoad)
            {
                lock (loadSaveLocker)
                {
                    if (!inLoad)
                    {
                        TextWindow txt = this.DataContext as TextWindow;
                        if (txt != null)
                        {
                            using (MemoryStream fileStream = new MemoryStream())
                            {

                                TextRange range = new TextRange(displayRTB.Document.ContentStart,
                                                                   displayRTB.Document.ContentEnd);
                                // The document from ContentStart to ContentEnd is saved in the
                                // same RTF format the load reads, so after each edit RTF_File
                                // holds a full copy.
                                range.Save(fileStream, DataFormats.Rtf);

                                txt.RTF_File = fileStream.ToArray();
                            }
                        }
                    }
                }
                

                
            }
        }

        /// <summary>
        /// Handles mouse changes
        /// </summary>
        protected void DoubleClicked(object sender, MouseButtonEventArgs e)
        {
            TextWindow txt = this.DataContext as TextWindow;
            // Unlike Ctrl+E, a double-click toggles edit mode only while the TextWindow reports
            // IsInDesignMode.
            if (txt != null && txt.IsInDesignMode)
                txt.EditModeProp.IsRequested = !txt.EditModeProp.IsRequested;
        }
    }
}
