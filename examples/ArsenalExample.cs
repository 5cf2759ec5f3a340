using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Arsenal.Utils.DNA;
using ArsenalCore.Reports;
using static ArsenalCore.Reports.ArseReport;
using Microsoft.Office.Interop.Excel;

namespace Examples
{
    /// <summary>004_Arsenal: a DNA tree written to an XML file and read back; a report table exported to Excel (the stand-in).</summary>
    static class ArsenalExample
    {
        public static void Run()
        {
            var room = new DNAData("Room");
            room.AddOrSetAtt("Name", "Kitchen");
            room.AddOrSetAtt("Area", 12.5);
            room.LstChildrens.Add(new DNAData("Door"));
            string file = Path.Combine(Path.GetTempPath(), "room.xml");
            DNAParserXML.WriteXML(room, file);
            var back = DNAParserXML.ReadXML(file, "Room");
            Console.WriteLine($"XML: {back.GetAtt<string>("Name")}, area {back.GetAtt<double>("Area")}, children {string.Join(",", back.LstChildrens.Select(c => c.Name))}");

            var table = new VMArseRepTable("Material");
            table.LstQuantColumn.Add(new VMArseRepColumn("Item", 155));
            table.LstQuantColumn.Add(new VMArseRepColumn("Qty", 155));
            table.AddValue("Steel", "Qty", 2.5, "kg");
            table.AddValue("Steel", "Qty", 1.0, "kg");
            ExcelPlugin.ExportToExcel("Report", Color.Blue, new List<VMArseRepTable> { table });
            var sheet = (Worksheet)Microsoft.Office.Interop.Excel.Application.Started.Last().Workbooks.Last().Worksheets.Item["Sheet1"];
            object Cell(int row, int column) => ((Range)sheet.Cells[row, column]).Value;
            Console.WriteLine($"Excel: {Cell(1, 1)} / {Cell(3, 1)}: {Cell(6, 1)} = {Cell(6, 2)}");
        }
    }
}
