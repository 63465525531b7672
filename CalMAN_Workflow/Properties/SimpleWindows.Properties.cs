using System.Collections.Generic;
using System.Linq;

namespace CalMAN_Workflow
{
    public partial class ActionButtonWindow
    {
        protected override IEnumerable<PropertiesControlVM> GetProperties()
        {
            return base.GetProperties().Concat(new[] { new ButtonProperty(this) });
        }
    }

    public partial class ImageWindow
    {
        protected override IEnumerable<PropertiesControlVM> GetProperties()
        {
            return base.GetProperties().Concat(new[] { new ImageProperty(this) });
        }
    }
}
