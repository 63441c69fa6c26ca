// Stand-in for Microsoft.Office.Interop.Excel, Excel's COM interop, which the NuGet registry does not serve.
// Excel itself is a host program that is not rebuilt here: this keeps what MainWindow.bnExportComExcel_Click
// writes (cell values, fonts) in memory and shows nothing. Only the members that the program calls are here.
using System;
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Excel
{
    public class Application
    {
        private Workbook activeWorkbook;

        public Application()
        {
            this.Workbooks = new Workbooks(this);
        }

        public Workbooks Workbooks { get; private set; }
        public Range ActiveCell { get; internal set; }
        public bool Visible { get; set; }

        public Range Cells
        {
            get { return ((Worksheet)this.activeWorkbook.ActiveSheet).Cells; }
        }

        internal void activate(Workbook workbook)
        {
            this.activeWorkbook = workbook;
        }
    }

    public class Workbooks
    {
        private readonly Application application;

        internal Workbooks(Application application)
        {
            this.application = application;
        }

        /// <summary>
        /// This stub ignores the template argument; Excel bases the new workbook on it when one is
        /// given.
        /// </summary>
        public Workbook Add(object template)
        {
            Workbook workbook = new Workbook(this.application);
            this.application.activate(workbook);
            return workbook;
        }
    }

    public class Workbook
    {
        internal Workbook(Application application)
        {
            this.ActiveSheet = new Worksheet(application);
        }

        public object ActiveSheet { get; private set; }
    }

    public class Worksheet
    {
        internal readonly Application application;
        internal readonly Dictionary<Tuple<int, int>, object> values = new Dictionary<Tuple<int, int>, object>();

        internal Worksheet(Application application)
        {
            this.application = application;
            this.Cells = new Range(this, 1, 1, int.MaxValue, int.MaxValue);
        }

        internal Range Cells { get; private set; }

        public Range Range
        {
            get { return this.Cells; }
        }
    }

    /// <summary>
    /// a block of cells, from (row, column) on, rows x columns in size
    /// </summary>
    public class Range
    {
        private readonly Worksheet sheet;
        private readonly int row, column, rows, columns;

        internal Range(Worksheet sheet, int row, int column, int rows, int columns)
        {
            this.sheet = sheet;
            this.row = row;
            this.column = column;
            this.rows = rows;
            this.columns = columns;
            this.Font = new Font();
        }

        public Font Font { get; private set; }

        // Cells[row, column], counted from 1
        public dynamic this[int row, int column]
        {
            get { return new Range(this.sheet, this.row + row - 1, this.column + column - 1, 1, 1); }
            set { this.sheet.values[Tuple.Create(this.row + row - 1, this.column + column - 1)] = value; }
        }

        // Range["A2"]
        public Range this[string address]
        {
            get
            {
                int i = 0, col = 0;
                while (i < address.Length && char.IsLetter(address[i]))
                    col = col * 26 + char.ToUpperInvariant(address[i++]) - 'A' + 1;
                return new Range(this.sheet, this.row + int.Parse(address.Substring(i)) - 1, this.column + col - 1, 1, 1);
            }
        }

        // Offset[rows, columns]: the same size, moved
        public Indexer Offset
        {
            get { return new Indexer((r, c) => new Range(this.sheet, this.row + r, this.column + c, this.rows, this.columns)); }
        }

        // Resize[rows, columns]: the same start, another size
        public Indexer Resize
        {
            get { return new Indexer((r, c) => new Range(this.sheet, this.row, this.column, r, c)); }
        }

        // an array is written from the range's start, as far as the range reaches
        public object Value
        {
            // This stub only takes a two-dimensional array, so a single value fails the cast;
            // Excel writes a single value into every cell of the range.
            set
            {
                object[,] array = (object[,])value;
                for (int r = 0; r < Math.Min(this.rows, array.GetLength(0)); r++)
                    for (int c = 0; c < Math.Min(this.columns, array.GetLength(1)); c++)
                        this.sheet.values[Tuple.Create(this.row + r, this.column + c)] = array[r, c];
            }
        }

        public void Select()
        {
            this.sheet.application.ActiveCell = this;
        }
    }

    public class Indexer
    {
        private readonly Func<int, int, Range> range;

        internal Indexer(Func<int, int, Range> range)
        {
            this.range = range;
        }

        public Range this[int rows, int columns]
        {
            get { return this.range(rows, columns); }
        }
    }

    public class Font
    {
        public object Size { get; set; }
        public object Bold { get; set; }
    }
}
