// The client half of the error-report service's generated proxy; its endpoint
// ("CalBugs.ErrorReportingSoap") is set in App.config.
namespace CalUI.CalBugs
{
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class ErrorReportingSoapClient : System.ServiceModel.ClientBase<CalUI.CalBugs.ErrorReportingSoap>, CalUI.CalBugs.ErrorReportingSoap
    {

        public ErrorReportingSoapClient()
        {
        }

        public ErrorReportingSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) :
                base(binding, remoteAddress)
        {
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CalUI.CalBugs.TakeErrorReportResponse CalUI.CalBugs.ErrorReportingSoap.TakeErrorReport(CalUI.CalBugs.TakeErrorReportRequest request)
        {
            return base.Channel.TakeErrorReport(request);
        }

        public void TakeErrorReport(string errorInfo, string subject)
        {
            CalUI.CalBugs.TakeErrorReportRequest inValue = new CalUI.CalBugs.TakeErrorReportRequest();
            inValue.Body = new CalUI.CalBugs.TakeErrorReportRequestBody();
            inValue.Body.errorInfo = errorInfo;
            inValue.Body.subject = subject;
            ((CalUI.CalBugs.ErrorReportingSoap)(this)).TakeErrorReport(inValue);
        }
    }
}
