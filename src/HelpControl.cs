using CalAppPlatform;
using CalMAN_Workflow;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace CalUI
{
	/// <summary>
	/// Interaction logic for HelpControl.xaml
	/// </summary>
	public partial class HelpControl : UserControl, INotifyPropertyChanged
    {

        public HelpControl()
        {
            this.InitializeComponent();
            // Setting the DataContext on HelpStack rather than on the control lets bindings like
            // ActiveHelp.HelpTopics resolve against this control. The DataContext the control
            // inherits from its parent is left untouched.
            HelpStack.DataContext = this;
        }

        //RichTB Helpers
        private object loadSaveLocker = new object();
        private bool inLoad = false;
        private bool inSave = false;

        #region IActivate ActiveElement

        #region ActiveElement Property
        /// <summary>
        /// ActiveElement Dependency Property
        /// </summary>
        public static readonly DependencyProperty ActiveElementProperty =
            DependencyProperty.Register("ActiveElement", typeof(IActivate), typeof(HelpControl));

        /// <summary>
        /// Gets or sets the ActiveElement property.
        /// </summary>
        public IActivate ActiveElement
        {
            get { return (IActivate)GetValue(ActiveElementProperty); }
            set { SetValue(ActiveElementProperty, value); }
        }
        #endregion ActiveElement Property

        #endregion IActivate ActiveElement

        #region IHelpContent ActiveHelp

        #region ActiveHelp Property
        /// <summary>
        /// ActiveHelp Dependency Property
        /// </summary>
        public static readonly DependencyProperty ActiveHelpProperty =
            DependencyProperty.Register("ActiveHelp", typeof(IHelpContent), typeof(HelpControl),
                new FrameworkPropertyMetadata((IHelpContent)(new BasicHelpContent(new HelpContent_ElementBase_XML() { ContentType = HelpContentType.Invalid })),
                    FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(ActiveElementPropertyChanged)));

        /// <summary>
        /// Gets or sets the ActiveHelp property.
        /// </summary>
        public IHelpContent ActiveHelp
        {
            get { return (IHelpContent)GetValue(ActiveHelpProperty); }
            set { 
                SetValue(ActiveHelpProperty, value); }
        }

        /// <summary>
        /// Handles changes to the ActiveHelp property.
        /// </summary>
        protected static void ActiveElementPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is HelpControl)
                (d as HelpControl).ActiveElementChanged(e);
        }

        /// <summary>
        /// Provides derived classes an opportunity to handle changes to the ActiveHelp property.
        /// </summary>
        protected void ActiveElementChanged(DependencyPropertyChangedEventArgs e)
        {
            // The old help item is unhooked before the new one is hooked, so a replaced item can
            // no longer trigger reloads of this editor.
            IHelpContent oldValue = e.OldValue as IHelpContent;
            IHelpContent newValue = e.NewValue as IHelpContent;
            if (oldValue != null)
            {
                oldValue.PropertyChanged -= UpdateFlowDoc;
            }
            if (newValue != null)
            {
                newValue.PropertyChanged += UpdateFlowDoc;
                // The editor loads the new item at once. A null new value skips this, so the
                // previous text stays shown.
                RichTextBox_DataContextChanged_1(newValue);
            }
        }
        /// <summary>
        /// Reloads the help text when the RTF content changes.
        /// </summary>
        protected void UpdateFlowDoc(object sender, PropertyChangedEventArgs e)
        {
            // Only a change to RTF_File from outside reloads the editor. Changes to other
            // properties, and the editor's own saves, leave the current text and caret alone.
            if(e.PropertyName == "RTF_File" && !inSave)
                RichTextBox_DataContextChanged_1(ActiveHelp);

        }

        #endregion IHelpContent ActiveHelp


        #endregion IHelpContent ActiveHelp

        #region misc INPC

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region RTB

        private void DoCustomPaste(object sender, ExecutedRoutedEventArgs e)
        {
            e.Command.CanExecute(e.Parameter);
        }
        /// <summary>
        /// This replaces the whole editor content with data.RTF_File. Null or empty bytes leave the
        /// editor blank. Null data returns before clearing, so the old text is kept.
        /// </summary>
        private void RichTextBox_DataContextChanged_1(IHelpContent data)
        {
            if (data == null)
                return;
            lock (loadSaveLocker) {
                // set loading mode so not to write saves back during load
                inLoad = true;
                // clear out all old text
                flowDocHelp.SelectAll();
                flowDocHelp.Selection.Text = "";
                // if file exists, try to load it
                if (data != null && data.RTF_File != null && data.RTF_File.Length > 0) {
                    using (MemoryStream stream = new MemoryStream(data.RTF_File)) {
                        // After the clear, the selection spans the empty document, so loading into
                        // it fills the whole document.
                        flowDocHelp.Selection.Load(stream, DataFormats.Rtf);
                    }
                }
                inLoad = false;
            }
        }

        private void RichTextBox_TextChanged_1(object sender, TextChangedEventArgs e)
        {
            // This check happens before and again inside the lock. A save never runs while a load
            // holds the lock and has inLoad set.
            if (inLoad)
                return;
            lock (loadSaveLocker) {
                if (inLoad)
                    return;
                if (ActiveHelp == null)
                    return;
                using (var ms = new MemoryStream()) {
                    // The whole document is saved, not the current selection, so RTF_File always
                    // holds the complete text.
                    TextRange range = new TextRange(flowDocHelp.Document.ContentStart, flowDocHelp.Document.ContentEnd);
                    range.Save(ms, DataFormats.Rtf);
                    inSave = true;
                    ActiveHelp.RTF_File = ms.ToArray();
                    inSave = false;
                }
            }
        }
        #endregion RTB

        #region HelpTopics

        private void ShowHelpTopic(object sender, MouseButtonEventArgs e) {
            var sndr = sender as FrameworkElement;
            if (sndr != null) {
                var topic = sndr.DataContext as HelpTopic;
                // Clicks on items whose DataContext is not a HelpTopic are ignored.
                if(topic != null )
                    CalAppContext.RoboHelp.OpenHelpTopic(topic.TopicID);
            }
        }


        #endregion HelpTopics

    }

}
