// Stand-in for Excel (Microsoft.Office.Interop.Excel): sheets and ranges of the in-memory host.
// Each cell keeps its value and format as written; nothing is drawn.
using System;
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlHAlign { xlHAlignCenter, xlHAlignLeft }
    public enum XlLineStyle { xlContinuous }
    public enum XlBorderWeight { xlThin }
    public enum XlColorIndex { xlColorIndexAutomatic }

    public class Worksheet
    {
        const int MaxRows = 1048576, MaxColumns = 16384;
        readonly Dictionary<(int, int), Cell> mCells = new Dictionary<(int, int), Cell>();

        public Worksheet(string name)
        {
            Name = name;
            Cells = new Range(this, 1, 1, MaxRows, MaxColumns, false);
            Columns = new Range(this, 1, 1, MaxRows, MaxColumns, true);
        }

        public string Name { get; }
        public Range Cells { get; }
        public Range Columns { get; }
        /// <summary>
        /// Excel's indexed property Range: Range[cell1, cell2] or Range["C3", missing].
        /// </summary>
        public Range Range => Cells;

        public Dictionary<int, object> ColumnWidths { get; } = new Dictionary<int, object>();
        public List<string> MergedAreas { get; } = new List<string>();
        public List<string> BorderedAreas { get; } = new List<string>();

        internal Cell CellAt(int row, int column)
        {
            if (!mCells.TryGetValue((row, column), out Cell cell))
                mCells[(row, column)] = cell = new Cell();
            return cell;
        }
    }

    internal class Cell
    {
        public object Value, Bold, FontColor, FontSize, InteriorColor, HorizontalAlignment;
    }

    public class Range
    {
        readonly Worksheet mSheet;
        readonly int mRow1, mCol1, mRow2, mCol2;
        readonly bool mByColumns;

        internal Range(Worksheet sheet, int row1, int col1, int row2, int col2, bool byColumns)
        {
            mSheet = sheet;
            mRow1 = row1;
            mCol1 = col1;
            mRow2 = row2;
            mCol2 = col2;
            mByColumns = byColumns;
        }

        /// <summary>
        /// [row, column] within this range (1-based), [column, missing] on Columns, [range1, range2]
        /// for the area that spans both, or an address such as ["C3", missing].
        /// </summary>
        public dynamic this[object index1, object index2]
        {
            get => At(index1, index2);
            set => At(index1, index2).Value = value;
        }

        Range At(object index1, object index2)
        {
            if (index1 is Range r1)
            {
                var r2 = (Range)index2;
                return new Range(mSheet, Math.Min(r1.mRow1, r2.mRow1), Math.Min(r1.mCol1, r2.mCol1),
                    Math.Max(r1.mRow2, r2.mRow2), Math.Max(r1.mCol2, r2.mCol2), false);
            }
            if (index1 is string address)
            {
                int i = 0, column = 0;
                while (char.IsLetter(address[i]))
                    column = column * 26 + char.ToUpperInvariant(address[i++]) - 'A' + 1;
                int row = int.Parse(address.Substring(i));
                return new Range(mSheet, row, column, row, column, false);
            }
            if (mByColumns)
            {
                int column = mCol1 + Convert.ToInt32(index1) - 1;
                return new Range(mSheet, mRow1, column, mRow2, column, false);
            }
            int r = mRow1 + Convert.ToInt32(index1) - 1, c = mCol1 + Convert.ToInt32(index2) - 1;
            return new Range(mSheet, r, c, r, c, false);
        }

        public string Address => Letters(mCol1) + mRow1 + (mRow1 == mRow2 && mCol1 == mCol2 ? "" : ":" + Letters(mCol2) + mRow2);

        static string Letters(int column) => column == 0 ? "" : Letters((column - 1) / 26) + (char)('A' + (column - 1) % 26);

        internal Cell First => mSheet.CellAt(mRow1, mCol1);

        internal void Each(Action<Cell> act)
        {
            for (int r = mRow1; r <= mRow2; r++)
                for (int c = mCol1; c <= mCol2; c++)
                    act(mSheet.CellAt(r, c));
        }

        /// <summary>
        /// Reads the first cell; writing fills every cell of the range.
        /// </summary>
        public object Value
        {
            get => First.Value;
            set => Each(c => c.Value = value);
        }

        public object HorizontalAlignment
        {
            get => First.HorizontalAlignment;
            set => Each(c => c.HorizontalAlignment = value);
        }

        public object ColumnWidth
        {
            get => mSheet.ColumnWidths.TryGetValue(mCol1, out object width) ? width : null;
            set
            {
                for (int c = mCol1; c <= mCol2; c++)
                    mSheet.ColumnWidths[c] = value;
            }
        }

        public Font Font => new Font(this);
        public Interior Interior => new Interior(this);

        public void Merge(object across)
        {
            mSheet.MergedAreas.Add(Address);
        }

        public void BorderAround(XlLineStyle lineStyle, XlBorderWeight weight, XlColorIndex colorIndex, XlColorIndex color)
        {
            mSheet.BorderedAreas.Add(Address);
        }
    }

    public class Font
    {
        readonly Range mRange;

        internal Font(Range range)
        {
            mRange = range;
        }

        public object Bold
        {
            get => mRange.First.Bold;
            set => mRange.Each(c => c.Bold = value);
        }

        public object Color
        {
            get => mRange.First.FontColor;
            set => mRange.Each(c => c.FontColor = value);
        }

        public object Size
        {
            get => mRange.First.FontSize;
            set => mRange.Each(c => c.FontSize = value);
        }
    }

    public class Interior
    {
        readonly Range mRange;

        internal Interior(Range range)
        {
            mRange = range;
        }

        public object Color
        {
            get => mRange.First.InteriorColor;
            set => mRange.Each(c => c.InteriorColor = value);
        }
    }
}
