using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace CalMAN_Workflow
{
    /// <summary>
    /// The properties of a layout: the actions run on entering and leaving it (saved with it),
    /// its windows, its workflow's colour-space options and its help topics.
    /// </summary>
    public partial class Layout
    {
        private PreActionProperty preActionProp = new PreActionProperty();
        private PostActionProperty postActionProp = new PostActionProperty();
        private ColorspaceOptionsProperty colorspaceOptionsProp;

        public PreActionProperty PreActionProp
        {
            get { return preActionProp; }
            set { preActionProp = value ?? new PreActionProperty(); }
        }

        public PostActionProperty PostActionProp
        {
            get { return postActionProp; }
            set { postActionProp = value ?? new PostActionProperty(); }
        }

        [XmlIgnore]
        public ColorspaceOptionsProperty ColorspaceOptionsProp
        {
            get { return colorspaceOptionsProp ?? (colorspaceOptionsProp = new ColorspaceOptionsProperty(this)); }
        }

        protected override IEnumerable<PropertiesControlVM> GetProperties()
        {
            return base.GetProperties().Concat(new PropertiesControlVM[] { preActionProp, postActionProp, new LayoutItemsProperty(this), ColorspaceOptionsProp, new LayoutHelpSelectorProperty(HelpContent) });
        }
    }
}
