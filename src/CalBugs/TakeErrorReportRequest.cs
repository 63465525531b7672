namespace CalUI.CalBugs
{
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class TakeErrorReportRequest
    {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="TakeErrorReport", Namespace="https://errorreports.example/WebServices", Order=0)]
        public CalUI.CalBugs.TakeErrorReportRequestBody Body;

        public TakeErrorReportRequest()
        {
        }

        public TakeErrorReportRequest(CalUI.CalBugs.TakeErrorReportRequestBody Body)
        {
            this.Body = Body;
        }
    }
}
