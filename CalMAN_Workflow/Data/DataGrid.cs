using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Serialization;
using Cal.CalIO;
using CalBinding;

namespace CalMAN_Workflow
{
    /// <summary>
    /// The table a data grid shows: a row per quantity (Key, its name, then its value for each
    /// measured point, one column per point), in the grid's order and without its filtered rows.
    /// </summary>
    public class DataTableManager : SimpleDependencyObject
    {
        private DataTable pivotTable = new DataTable();

        public DataTable PivotTable
        {
            get { return pivotTable; }
        }

        internal void Build(CalDataSet data, IEnumerable<DataTableRowState> rows)
        {
            var table = new DataTable();
            table.Columns.Add("Key");
            table.Columns.Add("Name");
            MeasureDataPoint[] points = data == null ? new MeasureDataPoint[0] : data.Measurements.ToArray();
            for (int i = 0; i < points.Length; i++)
            {
                string label = string.IsNullOrEmpty(points[i].Label) ? (i + 1).ToString() : points[i].Label;
                table.Columns.Add(table.Columns.Contains(label) ? label + " (" + (i + 1) + ")" : label, typeof(double));
            }
            foreach (DataTableRowState row in rows.Where(r => !r.Filtered))
                table.Rows.Add(new object[] { row.RowName, row.RowName }.Concat(points.Select(p => (object)Math.Round(p.GetField(row.RowName), 4))).ToArray());
            pivotTable = table;
            OnPropertyChanged("PivotTable");
        }
    }

    public partial class DataGridProperty
    {
        private readonly DataTableManager tableManager = new DataTableManager();
        private CalDataSet data;
        private double rowTitleMinWidth = 80;
        private bool leftAlignment;

        [XmlIgnore]
        public DataTableManager TableManager
        {
            get { return tableManager; }
        }

        public double RowTitleMinWidth
        {
            get { return rowTitleMinWidth; }
            set { Set(ref rowTitleMinWidth, value, "RowTitleMinWidth"); }
        }

        /// <summary>Values are left-aligned rather than right-aligned.</summary>
        public bool LeftAlignment
        {
            get { return leftAlignment; }
            set { Set(ref leftAlignment, value, "LeftAlignment"); }
        }

        /// <summary>The quantities picked (not filtered), in the grid's order.</summary>
        [XmlIgnore]
        public List<string> SelectedRowNames
        {
            get { return CurrentRowsAndPositions.Where(r => !r.Filtered).Select(r => r.RowName).ToList(); }
        }

        /// <summary>The position of a row of the table among the grid's rows.</summary>
        public int FindIndex(DataRowView row)
        {
            string key = (string)row["Key"];
            DataTableRowState state = CurrentRowsAndPositions.FirstOrDefault(r => r.RowName == key);
            return state == null ? -1 : CurrentRowsAndPositions.IndexOf(state);
        }

        /// <summary>Filters a row out of the grid; apply shows the change at once.</summary>
        public void DeleteRow(DataRowView row, bool apply)
        {
            int index = FindIndex(row);
            if (index >= 0)
                CurrentRowsAndPositions[index].Filtered = true;
            if (apply)
                SetFilterAndOrder();
        }

        /// <summary>Moves a row one place up or down among the grid's rows.</summary>
        public void MoveRow(DataRowView row, bool up)
        {
            int index = FindIndex(row);
            ReOrder(index, up ? index - 1 : index + 1);
        }

        /// <summary>
        /// Shows a data set: the grid gets a row for each quantity it lacks, then its table is built.
        /// </summary>
        internal void SetData(CalDataSet dataSet)
        {
            data = dataSet;
            foreach (string name in MeasureDataPoint.FieldNames.Where(n => CurrentRowsAndPositions.All(r => r.RowName != n)))
                CurrentRowsAndPositions.Add(new DataTableRowState { RowName = name });
            SetFilterAndOrder();
        }

        partial void ApplyFilterAndOrder()
        {
            tableManager.Build(data, CurrentRowsAndPositions);
        }
    }

    /// <summary>
    /// A grid of the measured data of its layout's selected history.
    /// </summary>
    public partial class DatagridWindow : DataChildWindow
    {
        private DataGridProperty dataGridProp = new DataGridProperty();

        public DatagridWindow() : base(ChildWindowTypes.DataGrid)
        {
            dataGridProp.SetData(null);
        }

        public DataGridProperty DataGridProp
        {
            get { return dataGridProp; }
            set
            {
                dataGridProp = value ?? new DataGridProperty();
                dataGridProp.SetData(CurrentDataset);
            }
        }

        protected override IEnumerable<PropertiesControlVM> GetProperties()
        {
            return base.GetProperties().Concat(new[] { dataGridProp });
        }

        protected override void OnDataChanged()
        {
            dataGridProp.SetData(CurrentDataset);
            base.OnDataChanged();
        }
    }
}
