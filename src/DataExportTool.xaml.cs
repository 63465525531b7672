/*
 * A WPF window for exporting saved data history, plus the XML-serializable settings for such an
 * export. The window hands every save to a view model that is also its DataContext and is exposed
 * through ExportLogic. XML_DataExportSettings pairs each enum field with a string attribute
 * property, so the serializer writes enum names and ignores unrecognized names when reading.
 */
using Cal.CalIO;
using Microsoft.Win32;
using CalMAN_Workflow;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Forms;
using System.Xml.Serialization;
using CalAppPlatform;
using Application = System.Windows.Application;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for DataExportTool.xaml
    /// </summary>
    public partial class DataExportTool : Window, IDataExportTool
    {
        #region Fields and Properties

        DataExportToolVM exportVM;
        public DataHistory ExportHistory { get; private set; }
        /// <summary>
        /// The same view model instance, exposed through its logic interface.
        /// </summary>
        public IDataExportLogic ExportLogic { get { return exportVM; } }

        #endregion

        #region Constructors and Events

        public DataExportTool(DataHistory exportHistory, CalAppContext context)
        {
            this.ExportHistory = exportHistory;
            this.exportVM = new DataExportToolVM(context, exportHistory);
            InitializeComponent();

            // Runs after InitializeComponent, because the named panel only exists once the XAML
            // has loaded; it hides precision settings and fixes the grid scroller at 185 units
            // high.
            propNamePanel.PrecisionPanel.Visibility = Visibility.Collapsed;
            propNamePanel.GridItemScroller.Height = 185;

            DataContext = exportVM;
        }

        private void SaveData(object sender, RoutedEventArgs e)
        {
            var saved = false;

            // Interactive save with empty options and no user fields; the window closes only when
            // DataSave reports success, so a failed or cancelled save leaves it open.
            saved = exportVM.DataSave(ExportHistory, false,string.Empty,string.Empty,string.Empty,null);
            if (saved)
                Close();
        }

        /// <summary>
        /// Export data from the saved data tool to CSV. This will be called by the main window/controller, CalMANWindow.
        /// </summary>
        public void SaveData(bool unattended, string ExportOpts, string ListRunTypes, string ListFields ,List<string> userfields )
        {
            // Unattended path used by the main window: the result is discarded and the window is
            // not closed.
            exportVM.DataSave(ExportHistory, unattended, ExportOpts, ListRunTypes, ListFields, userfields);
        }

        public System.Windows.Forms.DialogResult ShowDialog()
        {
            // Runs the modal WPF dialog and converts its nullable bool result into a Windows Forms
            // DialogResult for callers typed against this class.
            return Util.Convert_WPF_ShowDiaglog(base.ShowDialog());
        }
        #endregion


    }

    public class XML_DataExportSettings
    {
        #region Fields and Properties

        /// <summary>
        /// The enum is skipped by the serializer and round-trips through the string property below;
        /// an unparseable attribute leaves the CALMAN default in place.
        /// </summary>
        [XmlIgnore]
        public DataExportFormat CurrentExportFormat = DataExportFormat.CALMAN;
        [XmlAttribute("CurrentExportFormat")] 
        public string CurrentExportFormat_XML { get { return CurrentExportFormat.ToString(); } set { DataExportFormat format; if (AppUtility.EnumTryParse<DataExportFormat>(value, out format)) CurrentExportFormat = format; } }

        [XmlIgnore]
        public DataOrientations ExportOrientation = DataOrientations.ROWS;
        [XmlAttribute("ExportOrientation")]
        public string ExportOrientation_XML { get { return this.ExportOrientation.ToString(); } set { DataOrientations orientation; if (AppUtility.EnumTryParse<DataOrientations>(value, out orientation)) this.ExportOrientation = orientation; } }
  
        [XmlIgnore]
        public CSV_DelimeterOptions Delimeter = CSV_DelimeterOptions.Comma;
        [XmlAttribute("Delimeter")]
        public string Delimeter_XML { get { return this.Delimeter.ToString(); } set { CSV_DelimeterOptions delimiter; if (AppUtility.EnumTryParse<CSV_DelimeterOptions>(value, out delimiter)) this.Delimeter = delimiter; } }

        [XmlAttribute]
        public string CustomDelimeter = "";

        /// <summary>
        /// Defaults to NONE and BASE, which serialize as "NONE,BASE".
        /// </summary>
        [XmlIgnore]
        public RunType[] SelectedDataTypes = new RunType[] { RunType.NONE, RunType.BASE};
        [XmlAttribute("SelectedDataTypes")]
        public string SelectedDataTypes_XML {

            get 
            {
                return string.Join(",", SelectedDataTypes.Select(runType => runType.ToString()).ToArray());
            }
            set
            {
                // A missing attribute keeps the defaults; each comma-separated name is parsed on
                // its own and names that fail are dropped, so only valid run types survive.
                if (value != null)
                {
                    var selectedDataTypes = value.Split(',');
                    if (selectedDataTypes.Length > 0)
                    {
                        var runTypeList = new List<RunType>();

                        foreach (var selected in selectedDataTypes)
                        {
                            RunType thisRunType;
                            if(AppUtility.EnumTryParse<RunType>(selected, out thisRunType))
                            {
                                runTypeList.Add(thisRunType);
                            }
                        }

                        this.SelectedDataTypes = runTypeList.ToArray();
                    }
                }
            }
        
        }

        [XmlAttribute]
        public bool IncludeSpectralData = true;

        [XmlAttribute]
        public bool IncludeAdditivityData = true;

        [XmlAttribute]
        public bool ShowDataHeaders = true;

        [XmlAttribute]
        public bool ShowRunTypeHeaders = true;

        /// <summary>
        /// Written as a child element rather than an attribute, since it is an object, not a single
        /// value.
        /// </summary>
        [XmlElement]
        public ChildWindowSaved SelectedData;

        #endregion
    }
}
