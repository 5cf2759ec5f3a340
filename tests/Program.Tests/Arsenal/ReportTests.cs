using System.Collections.Generic;
using System.Drawing;
using System.Dynamic;
using System.IO;
using System.Linq;
using ArsenalCore.Reports;
using Microsoft.Office.Interop.Excel;
using Xunit;
using static ArsenalCore.Reports.ArseReport;

namespace Program.Tests.Arsenal
{
    public class ReportTests
    {
        static object Cell(Worksheet sheet, int row, int column) => ((Range)sheet.Cells[row, column]).Value;

        static Worksheet LastSheet(string name) => (Worksheet)Application.Started.Last().Workbooks.Last().Worksheets.Item[name];

        static VMArseRepTable Table(string name, params string[] columns)
        {
            var table = new VMArseRepTable(name);
            foreach (var column in columns)
                table.LstQuantColumn.Add(new VMArseRepColumn(column, 155));
            return table;
        }

        [Fact]
        public void TablesExportToExcelSideBySide()
        {
            var mass = Table("Mass", "Item", "Qty");
            mass.AddValue("Steel", "Qty", 2.5, "kg");
            mass.AddValue("Steel", "Qty", 1.0, "kg");
            mass.AddValue("Wood", "Qty", "7");
            var other = Table("Other", "Name");
            other.AddQuantiLine("x");

            ExcelPlugin.ExportToExcel("Report", Color.Blue, new List<VMArseRepTable> { mass, other });

            var sheet = LastSheet("Sheet1");
            var title = (Range)sheet.Cells[1, 1];
            Assert.Equal("Report", title.Value);
            Assert.Equal(true, title.Font.Bold);
            Assert.Equal(ColorTranslator.ToOle(Color.Blue), title.Font.Color);
            Assert.Equal(new object[] { "Mass", "Item", "Qty", "Steel", 3.5 + "(kg)", "Wood", "7" },
                new[] { Cell(sheet, 3, 1), Cell(sheet, 5, 1), Cell(sheet, 5, 2), Cell(sheet, 6, 1), Cell(sheet, 6, 2), Cell(sheet, 7, 1), Cell(sheet, 7, 2) });
            Assert.Equal(ColorTranslator.ToOle(Color.Blue), ((Range)sheet.Cells[5, 2]).Interior.Color);
            Assert.Equal(15, sheet.ColumnWidths[2]);
            Assert.Contains("A3:B3", sheet.MergedAreas);
            // The next table starts after one spacer column.
            Assert.Equal(new object[] { "Other", "Name", "x" }, new[] { Cell(sheet, 3, 4), Cell(sheet, 5, 4), Cell(sheet, 6, 4) });
            Assert.Null(Cell(sheet, 3, 3));
        }

        [Fact]
        public void ModelSheetIsFilledAndSaved()
        {
            string template = Path.GetTempFileName();
            var data = Enumerable.Range(0, 20).Select(i => (object)("v" + i)).ToList();
            var students = new List<object>();
            foreach (var n in new[] { "1", "2" })
            {
                dynamic s = new ExpandoObject();
                s.aluno = "a" + n; s.ra = "r" + n; s.nome = "n" + n; s.msnnotafalta = "m" + n;
                students.Add(s);
            }
            data.Add(students);

            ExcelPlugin.ExportToExcelModel(template, data);

            var book = Application.Started.Last().Workbooks.Single();
            var sheet = (Worksheet)book.Worksheets[1];
            Assert.True(book.Saved);
            Assert.Equal(template, book.FullName);
            Assert.Equal(new object[] { "v0", "v1", "v2", "v17", "v7", "v8", "v13" },
                new[] { Cell(sheet, 3, 3), Cell(sheet, 3, 10), Cell(sheet, 4, 3), Cell(sheet, 3, 7), Cell(sheet, 6, 3), Cell(sheet, 6, 4), Cell(sheet, 9, 3) });
            // The second recovery and the final average each keep their mark and its markup.
            Assert.Equal(new object[] { "v14", "v15", "v16" }, new[] { Cell(sheet, 9, 4), Cell(sheet, 10, 3), Cell(sheet, 10, 4) });
            Assert.Equal(new object[] { "a1", "r1", "n1", "m1", "a2", "m2" },
                new[] { Cell(sheet, 18, 3), Cell(sheet, 18, 4), Cell(sheet, 18, 5), Cell(sheet, 18, 6), Cell(sheet, 19, 3), Cell(sheet, 19, 6) });
        }

        [Fact]
        public void ModelExportNeedsEveryStudentField()
        {
            dynamic student = new ExpandoObject();
            student.aluno = "a";
            var data = Enumerable.Range(0, 20).Select(i => (object)i).ToList();
            data.Add(new List<object> { student });
            Assert.ThrowsAny<Microsoft.CSharp.RuntimeBinder.RuntimeBinderException>(() => ExcelPlugin.ExportToExcelModel("unused", data));
        }

        [Fact]
        public void LinesKeepTheirCellsByColumn()
        {
            var table = Table("T", "Item", "Qty");
            var line = table.AddQuantiLine("a");
            Assert.Same(line, table.AddQuantiLine("a"));
            table.AddValue("a", "Unknown", "1");
            table.AddValue("a", "Qty", "n/a", "kg");
            Assert.Equal("n/a(kg)", line.GetValueToShow("Qty"));
            Assert.Equal(0, line.GetValueAsDouble("Qty"));
            Assert.Equal("", line.GetValue("Unknown"));
            // A column added after the line has no cell in it, so its values are dropped.
            table.LstQuantColumn.Add(new VMArseRepColumn("Late", 10));
            table.AddValue("a", "Late", 4.0);
            Assert.Equal(0, line.GetValueAsDouble("Late"));
            Assert.Equal(2, line.LstCells.Count);
        }
    }
}
