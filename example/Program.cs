using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ExcelUtility;

namespace Example
{
    /// <summary>
    /// Fills a grid with a few rows, exports it with a title, a subtitle and two filters, and
    /// prints the path of the workbook.
    /// </summary>
    public class Program
    {
        public static void Main()
        {
            DataGridView grid = new DataGridView { AllowUserToAddRows = false };
            addColumn(grid, "Product", typeof(string));
            addColumn(grid, "Quantity", typeof(int));
            addColumn(grid, "Price", typeof(decimal));
            addColumn(grid, "Sold on", typeof(DateTime));

            grid.Rows.Add("Pencil", 1200, 0.75m, new DateTime(2026, 1, 5));
            grid.Rows.Add("Notebook", 340, 4.9m, new DateTime(2026, 1, 12));
            grid.Rows.Add("Stapler", 25, 12.5m, new DateTime(2026, 1, 20));

            string fileName = new DataGridViewExcelWriter().Write(grid, "Sales", "January 2026", null
                , null, new List<string> { "Store: Downtown", "Seller: all" }, false);

            Console.WriteLine(fileName);
        }

        // On Mono a column's ValueType does not reach its cells, so the cell template gets it too.
        private static void addColumn(DataGridView grid, string name, Type valueType)
        {
            DataGridViewTextBoxColumn column = new DataGridViewTextBoxColumn
            {
                HeaderText = name,
                ValueType = valueType
            };
            column.CellTemplate.ValueType = valueType;
            grid.Columns.Add(column);
        }
    }
}
