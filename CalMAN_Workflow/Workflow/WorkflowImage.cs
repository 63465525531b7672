using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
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
        /// Removes the images no image window of the workflow shows, keeping those of a fixed
        /// role.
        /// </summary>
        public static void TrimUnusedImages(WorkflowBase workflow)
        {
            var used = new HashSet<string>(workflow.GetAllChildWindows().OfType<ImageWindow>().Select(w => w.ImageID).Concat(WorkflowImages.NamedIDs));
            foreach (WorkflowImage image in workflow.WorkflowImages.Where(i => !used.Contains(i.ID)).ToList())
            {
                workflow.WorkflowImages.Remove(image);
            }
        }
    }
}
