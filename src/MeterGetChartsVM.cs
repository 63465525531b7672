using Cal.CalIO;
using CalAppPlatform;
using CalMAN_Workflow;
using System.Xml.XPath;
using System.Windows.Controls;
using System.Windows.Threading;

namespace CalUI
{
}
