using System.Xml.Serialization;
using Cal.CalIO;
using CalBinding;

namespace CalMAN_Workflow
{
    /// <summary>
    /// A workflow's colour-space and measurement options, which its IO contexts measure with;
    /// saved with the workflow. Each part of the program adds the options it uses.
    /// </summary>
    public partial class ColorspaceOptions : SimpleDependencyObject, IOptions
    {
    }

    public partial class Workflow
    {
        private ColorspaceOptions colorspaceOptions = new ColorspaceOptions();

        /// <summary>
        /// The options this workflow's measurements use.
        /// </summary>
        [XmlElement("ColorspaceOptions")]
        public ColorspaceOptions ColorspaceOptions
        {
            get { return colorspaceOptions; }
            set { colorspaceOptions = value ?? new ColorspaceOptions(); }
        }
    }
}
