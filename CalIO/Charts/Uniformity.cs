using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace Cal.CalIO
{
    /// <summary>
    /// One cell of a uniformity (or ANSI) grid: its place and the reading taken there, compared
    /// with the reading of the centre cell.
    /// </summary>
    public class UniformityCollection : INotifyPropertyChanged
    {
        private readonly UniformityDataSet parent;

        internal UniformityCollection(UniformityDataSet parent, int row, int col)
        {
            this.parent = parent;
            Row = row;
            Col = col;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public int Row { get; }
        public int Col { get; }

        /// <summary>
        /// The last reading of the cell; null until it is measured.
        /// </summary>
        public MeasureDataPoint Reading { get; private set; }

        /// <summary>
        /// The cell's luminance (cd/m²); 0 until it is measured.
        /// </summary>
        public double Luminance
        {
            get { return Reading == null ? 0 : Reading.Y; }
        }

        /// <summary>
        /// The cell's luminance as a percentage of the centre cell's; 0 while either is unmeasured.
        /// </summary>
        public double LuminancePercent
        {
            get { return Reading == null || parent.Center.Luminance <= 0 ? 0 : 100 * Luminance / parent.Center.Luminance; }
        }

        /// <summary>
        /// The colour difference from the centre cell, with the centre's luminance as white; null
        /// while either is unmeasured.
        /// </summary>
        public DeltaEs CenterDeltaEs
        {
            get
            {
                MeasureDataPoint center = parent.Center.Reading;
                return Reading == null || center == null || center.Y <= 0 ? null : new DeltaEs(new[] { Reading.X, Reading.Y, Reading.Z }, new[] { center.X, center.Y, center.Z }, center.Y);
            }
        }

        /// <summary>
        /// Whether the cell is white in an ANSI checkerboard (the top-left cell is).
        /// </summary>
        public bool IsWhite
        {
            get { return (Row + Col) % 2 == 0; }
        }

        /// <summary>
        /// Whether the cell is the current one of its grid.
        /// </summary>
        public bool IsSelected
        {
            get { return parent.CurrentRow == Row && parent.CurrentCol == Col; }
        }

        internal void SetReading(MeasureDataPoint reading)
        {
            Reading = reading;
        }

        internal void Changed()
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
        }
    }

    /// <summary>
    /// A grid of TotalRows x TotalCols cells measured one after the other: the reading whose
    /// pattern index is n belongs to the n-th cell in row order.
    /// </summary>
    public class UniformityDataSet : INotifyPropertyChanged
    {
        private int currentRow;
        private int currentCol;

        public UniformityDataSet(int rows, int cols)
        {
            TotalRows = rows;
            TotalCols = cols;
            Collections = new ReadOnlyCollection<UniformityCollection>(Enumerable.Range(0, rows * cols).Select(i => new UniformityCollection(this, i / cols, i % cols)).ToList());
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public int TotalRows { get; }
        public int TotalCols { get; }

        /// <summary>
        /// The cells in row order.
        /// </summary>
        public ReadOnlyCollection<UniformityCollection> Collections { get; }

        /// <summary>
        /// The cell in the middle of the grid, the reference of the others.
        /// </summary>
        public UniformityCollection Center
        {
            get { return Collections[TotalRows / 2 * TotalCols + TotalCols / 2]; }
        }

        public int CurrentRow
        {
            get { return currentRow; }
            set { SetCurrent(ref currentRow, value, "CurrentRow"); }
        }

        public int CurrentCol
        {
            get { return currentCol; }
            set { SetCurrent(ref currentCol, value, "CurrentCol"); }
        }

        /// <summary>
        /// ANSI contrast: the mean luminance of the white cells over that of the black cells; 0
        /// until the black cells have light.
        /// </summary>
        public double AnsiContrast
        {
            get
            {
                double black = Collections.Where(c => !c.IsWhite).Average(c => c.Luminance);
                return black > 0 ? Collections.Where(c => c.IsWhite).Average(c => c.Luminance) / black : 0;
            }
        }

        /// <summary>
        /// Puts each reading into the cell its pattern index names (the last one counts); cells
        /// with no reading are cleared.
        /// </summary>
        public void Load(IEnumerable<MeasureDataPoint> points)
        {
            foreach (UniformityCollection cell in Collections)
            {
                cell.SetReading(null);
            }
            foreach (MeasureDataPoint point in points ?? Enumerable.Empty<MeasureDataPoint>())
            {
                if (point.PatternIndex >= 0 && point.PatternIndex < Collections.Count)
                {
                    Collections[point.PatternIndex].SetReading(point);
                }
            }
            foreach (UniformityCollection cell in Collections)
            {
                cell.Changed();
            }
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("AnsiContrast"));
        }

        private void SetCurrent(ref int field, int value, string name)
        {
            if (field != value)
            {
                field = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
                foreach (UniformityCollection cell in Collections)
                {
                    cell.Changed();
                }
            }
        }
    }
}
