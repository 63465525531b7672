using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using CalAppPlatform;
using CalBinding;

namespace CalMAN_Workflow
{
    /// <summary>
    /// An image kept in a workflow (for image windows, buttons, report logos).
    /// </summary>
    public class WorkflowImage : SimpleDependencyObject
    {
        private string name;
        private byte[] currentImageData;

        public WorkflowImage()
        {
        }

        public WorkflowImage(string id)
        {
            ID = id;
        }

        [XmlAttribute]
        public string ID { get; set; }

        [XmlAttribute]
        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// The image file's bytes.
        /// </summary>
        public byte[] CurrentImageData
        {
            get { return currentImageData; }
            set
            {
                currentImageData = value;
                OnPropertyChanged("CurrentImageData");
            }
        }

        /// <summary>
        /// Stores the image, as PNG.
        /// </summary>
        public void SetCurrentImage(System.Drawing.Image image)
        {
            using (var stream = new MemoryStream())
            {
                image.Save(stream, ImageFormat.Png);
                CurrentImageData = stream.ToArray();
            }
        }
    }

    /// <summary>
    /// A workflow's images, with those of a fixed role found by their ID.
    /// </summary>
    public class WorkflowImages : ObservableCollection<WorkflowImage>
    {
        /// <summary>
        /// The IDs of the images with a fixed role.
        /// </summary>
        internal static readonly string[] NamedIDs = { "COMPANY_LOGO" };

        /// <summary>
        /// The company logo of reports (added, empty, when missing).
        /// </summary>
        public WorkflowImage COMPANY_LOGO
        {
            get { return Named("COMPANY_LOGO"); }
        }

        private WorkflowImage Named(string id)
        {
            WorkflowImage image = this.FirstOrDefault(i => i.ID == id);
            if (image == null)
            {
                image = new WorkflowImage(id) { Name = id };
                Add(image);
            }
            return image;
        }
    }

    public static class WorkflowImageHelper
    {
        /// <summary>
        /// Removes the images no window of the workflow shows, keeping those of a fixed role.
        /// </summary>
        public static void TrimUnusedImages(WorkflowBase workflow)
        {
            var used = new HashSet<string>(workflow.GetAllChildWindows().Select(w => w.ImageInUse).Concat(WorkflowImages.NamedIDs));
            foreach (WorkflowImage image in workflow.WorkflowImages.Where(i => !used.Contains(i.ID)).ToList())
            {
                workflow.WorkflowImages.Remove(image);
            }
        }
    }

    /// <summary>
    /// The picture of a button or image window: one of its workflow's images, or, while none
    /// is chosen, the built-in default picture (if any).
    /// </summary>
    public class ButtonVisualsDescription : SimpleDependencyObject
    {
        private readonly ChildWindow owner;
        private readonly WorkflowImageTypes? defaultImage;
        private string imageID;
        private WorkflowImage shownImage;

        internal ButtonVisualsDescription(ChildWindow owner, WorkflowImageTypes? defaultImage)
        {
            this.owner = owner;
            this.defaultImage = defaultImage;
            owner.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == "WorkflowParent")
                {
                    OnPropertyChanged("ImageData");
                }
            };
        }

        public string ImageID
        {
            get { return imageID; }
            set
            {
                imageID = value;
                OnPropertyChanged("ImageID");
                OnPropertyChanged("ImageData");
            }
        }

        /// <summary>
        /// The picture file's bytes, or null when there is none.
        /// </summary>
        public byte[] ImageData
        {
            get
            {
                WorkflowBase workflow = owner.ContainingWorkflow;
                WorkflowImage image = workflow == null || imageID == null ? null : workflow.WorkflowImages.FirstOrDefault(i => i.ID == imageID);
                Follow(image);
                byte[] data = image == null ? null : image.CurrentImageData;
                string name;
                if (data == null && defaultImage.HasValue && UI_Provider.Provider != null)
                {
                    UI_Provider.Provider.GetDefaultImage(defaultImage.Value, out data, out name);
                }
                return data == null || data.Length == 0 ? null : data;
            }
        }

        /// <summary>
        /// Follows the image shown, so that its replaced data shows at once.
        /// </summary>
        private void Follow(WorkflowImage image)
        {
            if (shownImage != null)
            {
                shownImage.PropertyChanged -= ShownImage_PropertyChanged;
            }
            shownImage = image;
            if (image != null)
            {
                image.PropertyChanged += ShownImage_PropertyChanged;
            }
        }

        private void ShownImage_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CurrentImageData")
            {
                OnPropertyChanged("ImageData");
            }
        }

        /// <summary>
        /// Asks the user for a picture file, which joins the workflow's images (named after the
        /// file) and becomes this picture.
        /// </summary>
        public void PromptNewImage()
        {
            WorkflowBase workflow = owner.ContainingWorkflow;
            if (workflow == null)
            {
                return;
            }
            using (var dialog = new OpenFileDialog { Filter = Localizer.LOC("IMAGE_FILES") + "|*.png;*.jpg;*.jpeg;*.bmp;*.gif;*.tif;*.tiff" })
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    var image = new WorkflowImage(Guid.NewGuid().ToString()) { Name = Path.GetFileNameWithoutExtension(dialog.FileName), CurrentImageData = File.ReadAllBytes(dialog.FileName) };
                    workflow.WorkflowImages.Add(image);
                    ImageID = image.ID;
                }
            }
        }
    }
}
