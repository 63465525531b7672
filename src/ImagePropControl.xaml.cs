using System;
using System.Windows.Controls;
using CalMAN_Workflow;

namespace CalUI
{
    /// <summary>
    /// Picks the image an image window shows among its workflow's images.
    /// </summary>
    public partial class ImagePropControl : UserControl, IPropertyControl
    {
        public ImagePropControl()
        {
            InitializeComponent();
        }

        public Type ViewModelType
        {
            get { return typeof(ImageProperty); }
        }
    }
}
