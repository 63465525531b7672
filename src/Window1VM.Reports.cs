using System.Windows.Documents;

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
                OnPropertyChanged("FixedDoc");
            }
        }

        protected override void ChooseReport()
        {
            new LoadReportTemplateWindow(this).ShowDialog();
        }
    }
}
