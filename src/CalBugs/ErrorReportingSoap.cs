using System;

namespace CalUI.CalBugs {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="https://errorreports.example/WebServices", ConfigurationName="CalBugs.ErrorReportingSoap")]
    public interface ErrorReportingSoap {

        [System.ServiceModel.OperationContractAttribute(Action="https://errorreports.example/WebServices/TakeErrorReport", ReplyAction="*")]
        TakeErrorReportResponse TakeErrorReport(TakeErrorReportRequest request);
    }
}
