using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Cal.CalIO;
using CalAppPlatform;

namespace CalMAN_Workflow
{
    /// <summary>
    /// CALMAN: a block per run type, each with its own headers; CSV: one table whose first
    /// column is the run type.
    /// </summary>
    public enum DataExportFormat
    {
        CALMAN,
        CSV
    }

    /// <summary>ROWS: a measured point per row; COLUMNS: a point per column.</summary>
    public enum DataOrientations
    {
        ROWS,
        COLUMNS
    }

    /// <summary>
    /// Something offered for export, and whether it is picked.
    /// </summary>
    public class ExportChoice
    {
        public string Name { get; set; }
        public bool IsSelected { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// Exports the measured data of a history as delimited text: the picked run types and
    /// quantities, with the workflow's user fields on top.
    /// </summary>
    public partial class DataExportToolVM : IDataExportLogic
    {
        private readonly CalAppContext context;
        private readonly DataHistory history;

        public DataExportToolVM(CalAppContext context, DataHistory history)
        {
            this.context = context;
            this.history = history;
            ShowDataHeaders = true;
            ShowRunTypeHeaders = true;
            Delimiter = "Comma";
            CustomDelimiter = string.Empty;
            IEnumerable<RunType> measured = Data == null ? Enumerable.Empty<RunType>() : Data.DataSets.Select(d => d.RunType);
            RunTypes = measured.Union(new[] { RunType.NONE, RunType.BASE }).Distinct()
                .Select(r => new ExportChoice { Name = r.ToString(), IsSelected = r == RunType.NONE || r == RunType.BASE }).ToList();
            FieldsProp = new DataGridProperty();
            FieldsProp.SetData(Data == null ? null : Data.CurrentDataset);
        }

        public DataExportFormat ExportFormat { get; set; }
        public DataOrientations ExportOrientation { get; set; }

        /// <summary>Comma, Tab, SemiColon, or Other (CustomDelimiter).</summary>
        public string Delimiter { get; set; }

        public string CustomDelimiter { get; set; }
        public bool ShowDataHeaders { get; set; }
        public bool ShowRunTypeHeaders { get; set; }

        public List<ExportChoice> RunTypes { get; private set; }

        /// <summary>The quantities to export, in their order (a row each).</summary>
        public DataGridProperty FieldsProp { get; private set; }

        private CalContext Data
        {
            get { return history == null ? null : history.calContext; }
        }

        /// <summary>
        /// Writes the data of exportHistory. Empty arguments take the choices made in the tool;
        /// exportOpts holds "Key=Value" pairs separated by ';' (File, Format, Orientation,
        /// Delimiter); listRunTypes and listFields are ','-separated names; userFields names the
        /// user fields written on top (null: all). Without a File the user is asked for one,
        /// unless unattended (then nothing is written). False when nothing was written.
        /// </summary>
        public bool DataSave(DataHistory exportHistory, bool unattended, string exportOpts, string listRunTypes, string listFields, List<string> userFields)
        {
            string path = null;
            foreach (string[] pair in (exportOpts ?? string.Empty).Split(';').Select(o => o.Split(new[] { '=' }, 2)).Where(p => p.Length == 2))
            {
                string key = pair[0].Trim().ToUpperInvariant(), value = pair[1].Trim();
                DataExportFormat format;
                DataOrientations orientation;
                if (key == "FILE")
                    path = value;
                else if (key == "FORMAT" && AppUtility.EnumTryParse(value, out format))
                    ExportFormat = format;
                else if (key == "ORIENTATION" && AppUtility.EnumTryParse(value, out orientation))
                    ExportOrientation = orientation;
                else if (key == "DELIMITER")
                    Delimiter = value;
            }
            List<string> runTypes = Names(listRunTypes) ?? RunTypes.Where(r => r.IsSelected).Select(r => r.Name).ToList();
            List<string> fields = Names(listFields) ?? FieldsProp.SelectedRowNames;
            CalContext data = exportHistory == null ? null : exportHistory.calContext;
            if (data == null || (path == null && (unattended || !PromptFileName(out path))))
                return false;
            try
            {
                File.WriteAllLines(path, Lines(data, runTypes, fields, userFields));
                return true;
            }
            catch (Exception ex)
            {
                AppLogger.WriteExceptionMessage(ex);
                if (!unattended)
                    UI_IUserInteraction.ShowUserMessage(ex.Message, Localizer.LOC("EXPORT_DATA"), MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>The text of the export, line by line.</summary>
        private IEnumerable<string> Lines(CalContext data, List<string> runTypes, List<string> fields, List<string> userFields)
        {
            string delimiter = Delimiter == "Tab" ? "\t" : Delimiter == "SemiColon" ? ";" : Delimiter == "Other" ? CustomDelimiter : ",";
            var lines = new List<string>();
            Workflow workflow = history.ParentWorkflow as Workflow;
            if (workflow != null)
            {
                foreach (IUserFields field in workflow.UserFieldSource.UserFields.Where(f => userFields == null || userFields.Contains(f.Name)))
                    lines.Add(field.Name + delimiter + field.Value);
                if (lines.Count > 0)
                    lines.Add(string.Empty);
            }
            fields = fields.Where(MeasureDataPoint.FieldNames.Contains).ToList();
            CalDataSet[] sets = data.DataSets.Where(d => runTypes.Contains(d.RunType.ToString(), StringComparer.OrdinalIgnoreCase)).ToArray();
            bool csv = ExportFormat == DataExportFormat.CSV;
            var header = (csv ? new[] { "RunType" } : new string[0]).Concat(new[] { "Label" }).Concat(fields).ToArray();
            var table = new List<string[]>();
            foreach (CalDataSet set in sets)
            {
                if (!csv)
                {
                    table = new List<string[]>();
                    if (ShowRunTypeHeaders)
                        lines.Add(set.RunType.ToString());
                }
                if (ShowDataHeaders && (!csv || table.Count == 0))
                    table.Add(header);
                table.AddRange(set.Measurements.Select(p => (csv ? new[] { set.RunType.ToString() } : new string[0]).Concat(new[] { p.Label })
                    .Concat(fields.Select(f => p.GetField(f).ToString(CultureInfo.InvariantCulture))).ToArray()));
                if (!csv)
                {
                    lines.AddRange(Rows(table, delimiter));
                    lines.Add(string.Empty);
                }
            }
            if (csv)
                lines.AddRange(Rows(table, delimiter));
            return lines;
        }

        /// <summary>The table as lines, turned a quarter for COLUMNS.</summary>
        private IEnumerable<string> Rows(List<string[]> table, string delimiter)
        {
            if (ExportOrientation == DataOrientations.COLUMNS && table.Count > 0)
                table = Enumerable.Range(0, table[0].Length).Select(c => table.Select(row => row[c]).ToArray()).ToList();
            return table.Select(row => string.Join(delimiter, row));
        }

        private static List<string> Names(string list)
        {
            return string.IsNullOrWhiteSpace(list) ? null : list.Split(',').Select(n => n.Trim()).Where(n => n.Length > 0).ToList();
        }

        private static bool PromptFileName(out string path)
        {
            using (var dialog = new SaveFileDialog { Filter = "CSV (*.csv)|*.csv|Text (*.txt)|*.txt", DefaultExt = "csv" })
            {
                path = dialog.ShowDialog() == DialogResult.OK ? dialog.FileName : null;
            }
            return path != null;
        }
    }
}
