// Placeholders, to be deleted at merge: names the hardware layer (Cal.CalIO) and the rest of
// CalAppContext (CalAppContext.cs) define. Only what the workflow model refers to.
using CalBinding;

namespace Cal.CalIO
{
    public interface IContextInfo
    {
    }

    public class CalContext : IContextInfo
    {
    }

    public class ContextManager
    {
    }

    public class ConfigurationManager
    {
    }
}

namespace CalMAN_Workflow
{
    public partial class CalAppContext : SimpleDependencyObject
    {
        public Cal.CalIO.ContextManager TheContextManager { get; set; }

        public Cal.CalIO.ConfigurationManager ConfigManager { get; set; }
    }
}
