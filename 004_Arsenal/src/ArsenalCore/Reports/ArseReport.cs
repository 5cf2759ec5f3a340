using Arsenal.Core.Utils;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;

namespace ArsenalCore.Reports
{
    public class ArseReport
    {
        /// <summary>
        /// Report Table containing all quantitative, its columns and its Lines.
        /// </summary>
        public class VMArseRepTable : NotifyPropertyChangedBase
        {
            public VMArseRepTable(string name) 
            {
                LstQuantColumn = new List<VMArseRepColumn>();
                LstQuantLine = new List<VMArseRepLine>();
                Name = name;

            }
            public string Name { get; set; }
            public List<VMArseRepColumn> LstQuantColumn { get; set; }
            public List<VMArseRepLine> LstQuantLine { get; set; }


            /// <summary>
            /// Adds a new tab on every call. Each column binds to the cell at its index, so the
            /// third column binds "LstCells[2].ValueToShow", resolved against each line item.
            /// </summary>
            public void GenerateTabStructure(TabControl ViewTabControl)
            {
                //Creating the Stract of the Table
                //It can't Create a structure for every single quant.
                TabItem NewTab = new TabItem();
                ListView NewListView = new ListView();
                GridView NewGridView = new GridView();

                NewTab.Header = Name;
                ViewTabControl.Items.Add(NewTab);
                NewTab.Content = NewListView;

                NewListView.View = NewGridView;

                //Creating the Colums
                foreach (VMArseRepColumn c in LstQuantColumn)
                {
                    GridViewColumn NewCol = new GridViewColumn();
                    NewCol.Header = c.Name;
                    NewCol.Width = c.Width;
                    //Create a new linked Propery
                    NewCol.DisplayMemberBinding = new Binding("LstCells[" + LstQuantColumn.IndexOf(c).ToString() + "].ValueToShow");
                    NewGridView.Columns.Add(NewCol);
                }

                //Linking the final content
                NewListView.ItemsSource = LstQuantLine;
            }
            /// <summary>
            /// Get: if the line element exists return, other wise, create and return.
            /// </summary>
            /// <param name="quantName">current row</param>
            /// <returns>Line of given name</returns>
            public VMArseRepLine AddQuantiLine(string quantName)
            {
                //look if there is a earlier quantifiaction for the current material
                VMArseRepLine line = null;
                // Lines are matched by Name, which is the value of their first cell. With
                // duplicates, the first one is returned.
                var lstLine = LstQuantLine.Where(a => a.Name.Equals(quantName)).ToList();
                if (lstLine.Count > 0)
                {
                    line = lstLine.First();
                }
                else
                {
                    // The constructor registers the line in this table, so a later lookup with the
                    // same name finds it.
                    line = new VMArseRepLine(quantName, this);
                }
                return (line);
            }
            public void AddValue(string lineName, string columnName, string value, string unit = null)
            {
                VMArseRepLine line = AddQuantiLine(lineName);
                line.AddValue(columnName, value, unit);
            }
            /// <summary>
            /// The numeric overload adds to the cell's current number instead of replacing it.
            /// </summary>
            public void AddValue(string lineName, string columnName, double value, string unit = null)
            {
                VMArseRepLine line = AddQuantiLine(lineName);
                line.AddValue(columnName, value, unit);
            }
        }

        /// <summary>
        /// Report Column containing name;
        /// </summary>
        public class VMArseRepColumn : NotifyPropertyChangedBase
        {
            public VMArseRepColumn(string name, double width)
            {
                Name = name;
                Width = width;
            }
            public string Name { get; set; }
            public double Width { get; set; }

        }

        /// <summary>
        /// Lines represents rows of data of every laboratory procedure.
        /// </summary>
        public class VMArseRepLine : NotifyPropertyChangedBase
        {
            /// <summary>
            /// Cells are created only for the columns that exist now. Columns must be added before
            /// lines, because later columns get no cell here and values for them are ignored.
            /// </summary>
            public VMArseRepLine(string name, VMArseRepTable tableHost)
            {
                TableHost = tableHost;
                TableHost.LstQuantLine.Add(this);
                LstCells = new List<VMArseRepCell>();

                //Instanciate the cells in they respective columns!
                foreach (VMArseRepColumn c in tableHost.LstQuantColumn)
                {
                    // The first column's cell holds the line name, and the other cells start
                    // empty.
                    if (LstCells.Count == 0)
                        LstCells.Add(new VMArseRepCell(name, c.Name, ""));
                    else
                        LstCells.Add(new VMArseRepCell("", c.Name, ""));

                }
            }
            public VMArseRepTable TableHost { get; set; }
            /// <summary>
            /// Cell containing all data of a specific column and line.
            /// </summary>
            public List<VMArseRepCell> LstCells { get; set; }

            /// <summary>
            /// Get the cell of a specific column.
            /// </summary>
            /// <param name="columnName">column to be search</param>
            /// <returns>The Current Cell of given column</returns>
            public VMArseRepCell GetCell(string columnName)
            {
                foreach (VMArseRepCell cell in LstCells)
                {
                    if (cell.ColumnName == columnName) return cell;
                }
                return (null);
            }

            public string GetValue(string columnName)
            {
                VMArseRepCell cell = GetCell(columnName);

                if (cell != null)
                {
                    return cell.Value;
                }
                else
                {
                    return "";
                }
            }

            public string GetValueToShow(string columnName)
            {
                VMArseRepCell cell = GetCell(columnName);
                if (cell != null)
                {
                    return cell.ValueToShow;
                }
                else
                {
                    return "";
                }
            }

            /// <summary>
            /// An empty or unparsable value, or a missing column, gives 0.
            /// </summary>
            public double GetValueAsDouble(string columnName)
            {
                VMArseRepCell cell = GetCell(columnName);
                if (cell != null)
                {
                    double number = 0.0;
                    double.TryParse(cell.Value, out number);
                    return number;
                }
                else
                {
                    return 0.0;
                }
            }
            /// <summary>
            /// An unknown column is ignored silently. A null unit overwrites any earlier unit.
            /// </summary>
            public void AddValue(string columnName, string value, string unit = null)
            {
                VMArseRepCell cell = GetCell(columnName);
                if (cell != null)
                {
                    cell.Value = value;
                    cell.Unit = unit;
                }
            }

            public void AddValue(string columnName, double value, string unit)
            {
                VMArseRepCell cell = GetCell(columnName);
                if (cell != null)
                {
                    double current = 0.0;
                    double.TryParse(cell.Value, out current);
                    // Accumulates: an existing "2.5" plus 1 gives "3.5", and an empty cell counts
                    // as 0. Parsing and formatting use the current culture.
                    cell.Value = (current + value).ToString();
                    cell.Unit = unit;
                }
            }
            /// <summary>
            /// Get or set the Value of a Line
            /// </summary>
            public string Name { get { return LstCells.First().Value; } set { LstCells.First().Value = value;} }
        }

        /// <summary>
        /// Cells of every Line of any column.
        /// </summary>
        public class VMArseRepCell : NotifyPropertyChangedBase
        {
            public VMArseRepCell(string value, string columnName, string unit)
            {
                Value = value;
                ColumnName = columnName;
                Unit= unit;
            }
            public string Value { get; set; }
            /// <summary>
            /// Column which cell belongs to
            /// </summary>
            public string ColumnName { get; set; }
            /// <summary>
            /// Unit of the value contained in te cell.
            /// </summary>
            public string Unit { get; set; }
            /// <summary>
            /// value + unit
            /// </summary>
            public string ValueToShow { get { return !string.IsNullOrEmpty(Unit) ? Value + "(" + Unit + ")" : Value; } }

        }
    }
}
