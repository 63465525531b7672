namespace CalUI.CalBugs
{
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="https://bugreports.example/WebServices")]
    public class TakeErrorReportRequestBody
    {

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string errorInfo;

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string subject;

        public TakeErrorReportRequestBody()
        {
        }

        public TakeErrorReportRequestBody(string errorInfo, string subject)
        {
            this.errorInfo = errorInfo;
            this.subject = subject;
        }
    }
}
