namespace CalUI.CalBugs
{
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class TakeErrorReportResponse
    {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="TakeErrorReportResponse", Namespace="https://errorreports.example/WebServices", Order=0)]
        public CalUI.CalBugs.TakeErrorReportResponseBody Body;

        public TakeErrorReportResponse()
        {
        }

        public TakeErrorReportResponse(CalUI.CalBugs.TakeErrorReportResponseBody Body)
        {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute()]
    public partial class TakeErrorReportResponseBody
    {

        public TakeErrorReportResponseBody()
        {
        }
    }
}
