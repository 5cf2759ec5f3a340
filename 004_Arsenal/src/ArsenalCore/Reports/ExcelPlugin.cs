/*
 * Exports report data to Excel through Office interop in two ways. ExportToExcel starts a visible
 * Excel instance and writes a bold title into a new workbook's first sheet. It then lays each
 * report table out side by side, feeding the next free column returned by one
 * ExportTableToWorksheet call into the next. ExportToExcelModel opens an existing workbook, reads
 * header values and a list of rows from a positional object list, writes them into fixed cells of
 * the sheet named Sheet1, and saves the file in place.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Windows;
using static ArsenalCore.Reports.ArseReport;

namespace ArsenalCore.Reports
{
    public static class ExcelPlugin
    {
        /// <summary>
        /// Builds a fresh workbook and leaves the Excel window open and visible, because the
        /// application is never quit or closed here.
        /// </summary>
        public static void ExportToExcel(string title, System.Drawing.Color color, List<VMArseRepTable> lstTable)
        {
            var app = new Microsoft.Office.Interop.Excel.Application
            {
                Visible = true
            };
            Microsoft.Office.Interop.Excel.Workbook workbook = app.Workbooks.Add(Type.Missing);
            // Worksheet indexes in the interop collection start at 1, so this is the first sheet
            // of the new workbook.
            Microsoft.Office.Interop.Excel.Worksheet worksheet = (Microsoft.Office.Interop.Excel.Worksheet)workbook.Worksheets[1];

            worksheet.Cells[1, 1] = title;
            // Only A1 holds the title, but the font styling spans A1 to C1.
            Microsoft.Office.Interop.Excel.Range range = worksheet.Range[worksheet.Cells[1, 1], worksheet.Cells[1, 3]];
            range.Font.Bold = true;
            // Excel ranges expect an OLE color number, so the System.Drawing color is converted
            // with ColorTranslator first.
            range.Font.Color = System.Drawing.ColorTranslator.ToOle(color);
            range.Font.Size = 22;

            int maxColumnIndex = 1;
            foreach (var table in lstTable)
            {
                // Each call returns the column where the next table should start, so tables run
                // left to right without overlapping.
                maxColumnIndex = ExportTableToWorksheet(worksheet, maxColumnIndex, table, color);
            }
        }

        /// <summary>
        /// Row 3 holds the merged table name, row 5 the column headers and row 6 onward one row per
        /// line; it returns the last used column plus 2, which leaves one blank column before the
        /// next table.
        /// </summary>
        private static int ExportTableToWorksheet(Microsoft.Office.Interop.Excel.Worksheet worksheet, int startColumnIndex, VMArseRepTable table, System.Drawing.Color color)
        {
            // For example, a start column of 6 and 3 columns gives a last column of 8.
            int lastColumnIndexForTableName = startColumnIndex + table.LstQuantColumn.Count() - 1;
            // Data starts at row 6, so 4 lines end at row 9.
            int lastRowIndexForHead = 6 + table.LstQuantLine.Count() - 1;

            Microsoft.Office.Interop.Excel.Range currentRange = worksheet.Range[worksheet.Cells[3, startColumnIndex], worksheet.Cells[3, lastColumnIndexForTableName]];
            currentRange.Merge(Type.Missing);
            // The name goes into the top-left cell, which is the cell a merged range displays.
            worksheet.Cells[3, startColumnIndex] = table.Name;
            currentRange.Font.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.DarkGray);
            currentRange.Font.Bold = true;
            currentRange.Font.Size = 18;

            for (int i = 0; i < table.LstQuantColumn.Count(); i++)
            {
                worksheet.Cells[5, startColumnIndex + i] = table.LstQuantColumn[i].Name;
                // The cast applies to Width before the integer division, so a width of 155 becomes
                // a column width of 15.
                worksheet.Columns[startColumnIndex + i, Type.Missing].ColumnWidth = (int)table.LstQuantColumn[i].Width / 10;
            }
            currentRange = worksheet.Range[worksheet.Cells[5, startColumnIndex], worksheet.Cells[5, lastColumnIndexForTableName]];
            currentRange.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
            currentRange.Font.Bold = true;
            currentRange.Font.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.White);
            currentRange.Interior.Color = System.Drawing.ColorTranslator.ToOle(color);
            // The header row gets white bold text on the caller's color, with a thin border around
            // the whole row.
            currentRange.BorderAround(Microsoft.Office.Interop.Excel.XlLineStyle.xlContinuous, Microsoft.Office.Interop.Excel.XlBorderWeight.xlThin, Microsoft.Office.Interop.Excel.XlColorIndex.xlColorIndexAutomatic, Microsoft.Office.Interop.Excel.XlColorIndex.xlColorIndexAutomatic);

            for (int i = 0; i < table.LstQuantLine.Count; i++)
            {
                for (int j = 0; j < table.LstQuantColumn.Count(); j++)
                {
                    // The column's Name is also the key passed to GetValueToShow, so header text
                    // and value lookup must stay in step.
                    worksheet.Cells[6 + i, startColumnIndex + j] = table.LstQuantLine[i].GetValueToShow(table.LstQuantColumn[j].Name);
                }
            }

            currentRange = worksheet.Range[worksheet.Cells[6, startColumnIndex], worksheet.Cells[lastRowIndexForHead, lastColumnIndexForTableName]];
            currentRange.Font.Color = System.Drawing.ColorTranslator.ToOle(color);
            currentRange.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
            currentRange.BorderAround(Microsoft.Office.Interop.Excel.XlLineStyle.xlContinuous, Microsoft.Office.Interop.Excel.XlBorderWeight.xlThin, Microsoft.Office.Interop.Excel.XlColorIndex.xlColorIndexAutomatic, Microsoft.Office.Interop.Excel.XlColorIndex.xlColorIndexAutomatic);

            // first column stuff
            currentRange = worksheet.Range[worksheet.Cells[6, startColumnIndex], worksheet.Cells[lastRowIndexForHead, startColumnIndex]];
            // The first column is left-aligned after the whole block was centered above, so this
            // step must come after that one.
            currentRange.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignLeft;

            // body
            currentRange = worksheet.Range[worksheet.Cells[6, startColumnIndex + 1], worksheet.Cells[lastRowIndexForHead, lastColumnIndexForTableName - 1]];
            // Bordering only the inner columns, from the second to the next-to-last, draws
            // vertical lines that set the first and last columns apart from the body.
            currentRange.BorderAround(Microsoft.Office.Interop.Excel.XlLineStyle.xlContinuous, Microsoft.Office.Interop.Excel.XlBorderWeight.xlThin, Microsoft.Office.Interop.Excel.XlColorIndex.xlColorIndexAutomatic, Microsoft.Office.Interop.Excel.XlColorIndex.xlColorIndexAutomatic);
            // For example, a table ending at column 8 makes the next one start at column 10.
            return lastColumnIndexForTableName + 2;
        }

        /// <summary>
        /// ListDate is read by position: entries 0 to 19 are single header values and entry 20 is a
        /// sequence of rows, each with aluno, ra, nome and msnnotafalta members, so the list needs
        /// at least 21 entries.
        /// </summary>
        public static void ExportToExcelModel(string sheetPath, List<object> ListDate)
        {
            var dataset = (dynamic)ListDate[0];
            var rn = (dynamic)ListDate[1];
            var id = (dynamic)ListDate[2];
            var trm = (dynamic)ListDate[3];
            var disciplina = (dynamic)ListDate[4];
            var codfilial = (dynamic)ListDate[5];
            var turma = (dynamic)ListDate[6];
            var nota1 = (dynamic)ListDate[7];
            var nota1mkp = (dynamic)ListDate[8];
            var nota2 = (dynamic)ListDate[9];
            var nota2mkp = (dynamic)ListDate[10];
            var recmod1 = (dynamic)ListDate[11];
            var recmod1mkp = (dynamic)ListDate[12];
            var recmod2 = (dynamic)ListDate[13];
            var recmod2mkp = (dynamic)ListDate[14];
            var mediafinal = (dynamic)ListDate[15];
            var mediafinalmkp = (dynamic)ListDate[16];
            var nomedisc = (dynamic)ListDate[17];
            var cargahoraria = (dynamic)ListDate[18];
            var ch_cumprida = (dynamic)ListDate[19];
            List<object> lstObject = new List<object>() { };
            // Each row's four members are copied into ExpandoObjects before Excel is opened; the
            // row loop further down reads these copies.
            foreach (dynamic item in (dynamic)ListDate[20])
            {
                dynamic ex = new ExpandoObject();
                ex.aluno = item.aluno;
                ex.ra = item.ra;
                ex.nome = item.nome;
                ex.msnnotafalta = item.msnnotafalta;
                lstObject.Add(ex);
            }
            Microsoft.Office.Interop.Excel.Application app = new Microsoft.Office.Interop.Excel.Application
            {
                Visible = true
            };
            // The third argument (ReadOnly) is false and the tenth (Editable) is true, so the file
            // opens writable and the Save at the end writes back to sheetPath.
            Microsoft.Office.Interop.Excel.Workbook workbook = app.Workbooks.Open(sheetPath, Type.Missing, false, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, true, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            Microsoft.Office.Interop.Excel.Worksheet worksheet = (Microsoft.Office.Interop.Excel.Worksheet)workbook.Worksheets.Item["Sheet1"];

            if (worksheet == null)
            {
                return;
            }

            Microsoft.Office.Interop.Excel.Range excelRange;
            // Header values go into a fixed template grid, spread over columns C, G and J in rows
            // 2 to 6, so changing the template's layout means changing these addresses.
            excelRange = worksheet.Range["C3", Type.Missing];
            excelRange.Value = dataset;

            excelRange = worksheet.Range["J3", Type.Missing];
            excelRange.Value = rn;

            excelRange = worksheet.Range["G2", Type.Missing];
            // G2 gets the current local time as text in day/month/year hours:minutes form, for
            // example 05/03/2024 14:07.
            excelRange.Value = DateTime.Now.ToString("dd/MM/yyyy HH:mm");

            excelRange = worksheet.Range["C4", Type.Missing];
            excelRange.Value = id;

            excelRange = worksheet.Range["J4", Type.Missing];
            excelRange.Value = trm;

            excelRange = worksheet.Range["G3", Type.Missing];
            excelRange.Value = nomedisc;

            excelRange = worksheet.Range["C5", Type.Missing];
            excelRange.Value = disciplina;

            excelRange = worksheet.Range["J5", Type.Missing];
            excelRange.Value = cargahoraria;

            excelRange = worksheet.Range["G4", Type.Missing];
            excelRange.Value = codfilial;

            excelRange = worksheet.Range["J6", Type.Missing];
            excelRange.Value = ch_cumprida;

            excelRange = worksheet.Range["G5", Type.Missing];
            excelRange.Value = turma;

            excelRange = worksheet.Range["C6", Type.Missing];
            excelRange.Value = nota1;

            excelRange = worksheet.Range["D6", Type.Missing];
            excelRange.Value = nota1mkp;

            excelRange = worksheet.Range["C7", Type.Missing];
            excelRange.Value = nota2;

            excelRange = worksheet.Range["D7", Type.Missing];
            excelRange.Value = nota2mkp;

            excelRange = worksheet.Range["C8", Type.Missing];
            excelRange.Value = recmod1;

            excelRange = worksheet.Range["D8", Type.Missing];
            excelRange.Value = recmod1mkp;

            excelRange = worksheet.Range["C9", Type.Missing];
            excelRange.Value = recmod2;

            excelRange = worksheet.Range["D9", Type.Missing];
            excelRange.Value = recmod2mkp;

            excelRange = worksheet.Range["C10", Type.Missing];
            excelRange.Value = mediafinal;

            excelRange = worksheet.Range["D10", Type.Missing];
            // Rows 6–10 pair a value in column C with a value in column D.
            excelRange.Value = mediafinalmkp;
            // The row counter is increased before each write, so the first student lands on row
            // 18; with three students rows 18 to 20 are filled.
            int row = 17;
            foreach (dynamic item in lstObject)
            {
                row += 1;
                // Columns 3 to 6 (C to F) take aluno, ra, nome and msnnotafalta in that order.
                for (int column = 3; column <= 6; column++)
                {
                    excelRange = worksheet.Cells[row, column];
                    if (column == 3)
                    {
                        excelRange.Value = item.aluno;
                    }
                    else if (column == 4)
                    {
                        excelRange.Value = item.ra;
                    }
                    else if (column == 5)
                    {
                        excelRange.Value = item.nome;
                    }
                    else if (column == 6)
                    {
                        excelRange.Value = item.msnnotafalta;
                    }
                }
            }
            // This saves the opened file in place; Excel stays open with the workbook showing.
            workbook.Save();
        }
    }
}
