/*
 * Turns a report request into printing, PDF export or a modal print preview. The preview goes
 * through FixedDoc, which is filled before the preview window opens and cleared once it closes.
 */
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using CalMAN_Workflow;

namespace CalUI
{
    public partial class Window1VM
    {
        private FixedDocument fixedDoc;

        /// <summary>
        /// The document of the report being printed, previewed or saved as PDF.
        /// </summary>
        public FixedDocument FixedDoc
        {
            get { return fixedDoc; }
            set
            {
                fixedDoc = value;
                // Raised on every set, even when the value is unchanged.
                OnPropertyChanged("FixedDoc");
            }
        }

        /// <summary>
        /// Prints the report, saves it as PDF, or shows its print preview.
        /// </summary>
        protected override void OnReportRequest(Report report, ReportRequestType requestType)
        {
            switch (requestType)
            {
                case ReportRequestType.Print:
                    CalPrintEX.PrintReport(report, this, false);
                    break;
                case ReportRequestType.SaveToPDF:
                    CalPrintEX.SaveReportAsPDF(report, this);
                    break;
                // Any request type other than Print or SaveToPDF ends here. The report's page size
                // is passed as both size arguments of BuildReportDoc.
                default:
                    var size = new Size(report.PageSizeProp.PageWidth, report.PageSizeProp.PageHeight);
                    FixedDoc = CalPrintEX.BuildReportDoc(report.History.ToList(), this, size, size, report.PageSizeProp.IsLandscape);
                    new CalPrintPreviewWindow { DataContext = this, Owner = Application.Current.MainWindow }.ShowDialog();
                    // The modal preview has returned by now, so clearing the document here also
                    // tells bindings that it is gone.
                    FixedDoc = null;
                    break;
            }
        }

        protected override void ChooseReport()
        {
            new LoadReportTemplateWindow(this).ShowDialog();
        }
    }
}
