/*
 * Dialog for managing the images stored in a WorkflowBase's WorkflowImages collection. The window
 * binds to itself, and each row button carries its WorkflowImage as DataContext, which the
 * handlers use to delete, replace or export that image. The import handler instead adds a new
 * image when its button has no image context. Trimming unused images depends on whether the source
 * is a Workflow or a ReportWorkflow, and ShowDialog is hidden so it returns a Windows Forms
 * DialogResult.
 */
namespace CalUI
{
    using CalAppPlatform;
    using CalMAN_Workflow;
    using Microsoft.Win32;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using Forms = System.Windows.Forms;

    /// <summary>
    /// Interaction logic for WorkflowImageEditor.xaml
    /// </summary>
    public partial class WorkflowImageEditor : Window, IWorkflowImageEditor
    {
        public WorkflowBase ImageSource { get; private set; }

        public WorkflowImageEditor(WorkflowBase imageSource)
        {
            this.Owner = Application.Current.MainWindow;
            this.ImageSource = imageSource;
            this.InitializeComponent();

            this.DataContext = this;
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            // The row's image is removed directly from the source's collection, with no
            // confirmation.
            this.ImageSource.WorkflowImages.Remove((sender as Button).DataContext as WorkflowImage);
        }

        private void ImportButtonClick(object sender, RoutedEventArgs e)
        {
            OpenFileDialog curMenu = new OpenFileDialog();
            curMenu.Filter = Localizer.LOC("FIND_IMAGE_FILTER");
            // Nothing changes unless the user confirms the dialog, the file still exists, and
            // Util.TryLoadImageFromPath succeeds.
            if (curMenu.ShowDialog() == true && System.IO.File.Exists(curMenu.FileName))
            {
                string fileName;
                System.Drawing.Image img;
                if (Util.TryLoadImageFromPath(curMenu.FileName, out fileName, out img))
                {
                    // A button in a row replaces that image's content in place, while a button
                    // with no WorkflowImage context creates a new image instead.
                    WorkflowImage curImage = (sender as Button).DataContext as WorkflowImage;

                    if (curImage != null)
                    {
                        curImage.SetCurrentImage(img);
                    }
                    else
                    {
                        // A new image gets a fresh GUID string as its identifier and the name
                        // returned by TryLoadImageFromPath. It is inserted at index 0, so it
                        // appears first.
                        curImage = new WorkflowImage(Guid.NewGuid().ToString()) { Name = fileName };
                        curImage.SetCurrentImage(img);
                        this.ImageSource.WorkflowImages.Insert(0, curImage);
                    }
                }
            }
        }

        private void ExportImageButton()
        {
        }

        private void TRIM_IMAGES(object sender, RoutedEventArgs e)
        {
            // Workflow is checked before ReportWorkflow, and the cast source goes to the
            // TrimUnusedImages call for that type. Any other WorkflowBase is left unchanged.
            if (this.ImageSource is Workflow)
            {
                WorkflowImageHelper.TrimUnusedImages(this.ImageSource as Workflow);
            }

            else if (this.ImageSource is ReportWorkflow)
            {
                WorkflowImageHelper.TrimUnusedImages(this.ImageSource as ReportWorkflow);
            }
        }

        /// <summary>
        /// The new keyword hides Window.ShowDialog, so the Forms result is returned only when the
        /// call is made through a WorkflowImageEditor reference.
        /// </summary>
        public new Forms.DialogResult ShowDialog()
        {
            return Util.Convert_WPF_ShowDiaglog(base.ShowDialog());
        }

        private void ExportFileBrowseButton_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog curMenu = new SaveFileDialog();
            curMenu.Filter = Localizer.LOC("PNG_IMAGE_FILTER");
            if (curMenu.ShowDialog() == true)
            {
                WorkflowImage curImage = (sender as Button).DataContext as WorkflowImage;

                if (curImage != null)
                {
                    // The image's CurrentImageData bytes are written unchanged to the chosen path,
                    // replacing any existing file. The PNG filter only limits what the dialog
                    // offers.
                    File.WriteAllBytes(curMenu.FileName, curImage.CurrentImageData);
                }
            }
        }
    }
}
