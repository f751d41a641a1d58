/*
 * Exercises DataGridViewExcelWriter end to end: each test builds a typed grid with createGrid,
 * exports it through export, and asserts on the first sheet read back from the written workbook.
 * export calls Write, opens the returned file with XSSFWorkbook and deletes it afterwards, so
 * tests leave no files behind. The assertions pin the layout: title, subtitles and filters from
 * row 1 in column 1, merged across the data columns, then a header row and one row per grid row,
 * with number formats chosen by each column's ValueType. One test switches the thread culture and
 * restores it before returning.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using ExcelUtility;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Xunit;
using HorizontalAlignment = NPOI.SS.UserModel.HorizontalAlignment;

namespace ExcelUtility.Tests
{
    public class DataGridViewExcelWriterTests
    {
        [Fact]
        public void WritesTitlesFiltersHeadersAndTypedValuesOfVisibleColumns()
        {
            DataGridView grid = createGrid(typeof(string), typeof(int), typeof(decimal), typeof(DateTime)
                , typeof(string));
            // Only this column gets right alignment, so the Right asserted on its data cell must
            // come from the column's DefaultCellStyle.
            grid.Columns[1].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            // The hidden fifth column must appear in neither the header nor the data rows, which
            // is why cell 5 of those rows is asserted null and merges end at column 4.
            grid.Columns[4].Visible = false;
            grid.Rows.Add("Ana", 12345, 3.5m, new DateTime(2024, 1, 31), "hidden");
            // A null string value is expected back as an empty string cell rather than a missing
            // one.
            grid.Rows.Add(null, 7, 1.25m, new DateTime(2024, 2, 1), "hidden");

            ISheet sheet = export(grid, "Sales", "January", "North", null
                , new List<string> { "Region: North", "Year: 2024" }, false);

            Assert.Equal("Plan1", sheet.SheetName);
            Assert.False(sheet.DisplayGridlines);
            Assert.Equal("Sales", sheet.GetRow(1).GetCell(1).StringCellValue);
            Assert.Equal("January", sheet.GetRow(2).GetCell(1).StringCellValue);
            Assert.Equal("North", sheet.GetRow(3).GetCell(1).StringCellValue);
            // With subtitle3 null, row 4 is never created, while the filters still start on row 5.
            Assert.Null(sheet.GetRow(4));
            Assert.Equal("Region: North", sheet.GetRow(5).GetCell(1).StringCellValue);
            Assert.Equal(HorizontalAlignment.Left, sheet.GetRow(5).GetCell(1).CellStyle.Alignment);
            Assert.Equal("Year: 2024", sheet.GetRow(6).GetCell(1).StringCellValue);
            // Every title, subtitle and filter row is merged from column 1 to column 4, the last
            // of the four visible columns; row 4 is skipped because it does not exist.
            for (int r = 1; r <= 6; r++)
            {
                if (r != 4)
                    Assert.Contains(sheet.MergedRegions, m => m.FirstRow == r && m.FirstColumn == 1
                        && m.LastColumn == 4);
            }

            // Rows 1 to 6 hold titles and filters, so the headers land on row 7 and the data
            // starts on row 8.
            IRow header = sheet.GetRow(7);
            Assert.Equal(new[] { "c0", "c1", "c2", "c3" }, new[] { header.GetCell(1).StringCellValue
                , header.GetCell(2).StringCellValue, header.GetCell(3).StringCellValue
                , header.GetCell(4).StringCellValue });
            Assert.Null(header.GetCell(5));

            IRow first = sheet.GetRow(8);
            Assert.Equal("Ana", first.GetCell(1).StringCellValue);
            Assert.Equal(12345, first.GetCell(2).NumericCellValue);
            // Integer columns get a thousands-grouped format without decimals, decimal columns
            // show two to eight decimals, and dates a day-month-year format.
            Assert.Equal("#,##0", first.GetCell(2).CellStyle.GetDataFormatString());
            Assert.Equal(HorizontalAlignment.Right, first.GetCell(2).CellStyle.Alignment);
            Assert.Equal(3.5, first.GetCell(3).NumericCellValue);
            Assert.Equal("#,##0.00######", first.GetCell(3).CellStyle.GetDataFormatString());
            Assert.Equal(new DateTime(2024, 1, 31), first.GetCell(4).DateCellValue);
            Assert.Equal("dd/MM/yyyy", first.GetCell(4).CellStyle.GetDataFormatString());
            Assert.Null(first.GetCell(5));

            IRow second = sheet.GetRow(9);
            Assert.Equal(string.Empty, second.GetCell(1).StringCellValue);
            Assert.Equal(1.25, second.GetCell(3).NumericCellValue);
        }

        [Fact]
        public void RemoveLastRowWritesFromColumnZeroAndDropsTheLastGridRow()
        {
            DataGridView grid = createGrid(typeof(string), typeof(int));
            grid.Rows.Add("first", 1);
            grid.Rows.Add("second", 2);
            grid.Rows.Add("total", 3);

            // With no titles or filters and removeLastRow true, the header is on row 0 starting at
            // column 0; of the three grid rows only two are written, so row 3 is absent.
            ISheet sheet = export(grid, null, null, null, null, null, true);

            Assert.Equal("c0", sheet.GetRow(0).GetCell(0).StringCellValue);
            Assert.Equal("c1", sheet.GetRow(0).GetCell(1).StringCellValue);
            Assert.Equal("first", sheet.GetRow(1).GetCell(0).StringCellValue);
            Assert.Equal(2, sheet.GetRow(2).GetCell(1).NumericCellValue);
            Assert.Null(sheet.GetRow(3));
        }

        [Fact]
        public void DecimalsKeepTheirValueUnderADecimalCommaCulture()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // Under pt-BR the comma is the decimal separator and the dot groups thousands, so
            // 1234.56 must come out unchanged and not as 123456.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("pt-BR");
            try
            {
                DataGridView grid = createGrid(typeof(decimal));
                grid.Rows.Add(1234.56m);

                ISheet sheet = export(grid, null, null, null, null, null, false);

                // Without titles the header takes row 0 and the value lands on row 1, still in
                // column 1 because removeLastRow is false.
                Assert.Equal(1234.56, sheet.GetRow(1).GetCell(1).NumericCellValue);
            }
            finally
            {
                // Restored in finally so later tests on this thread do not run under pt-BR.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void OneColumnGridWithTitleAndFilterExportsUnmerged()
        {
            DataGridView grid = createGrid(typeof(string));
            grid.Rows.Add("only");

            ISheet sheet = export(grid, "Title", null, null, null, new List<string> { "Filter" }, false);

            Assert.Equal("Title", sheet.GetRow(1).GetCell(1).StringCellValue);
            Assert.Equal("Filter", sheet.GetRow(3).GetCell(1).StringCellValue);
            // With one data column the title and filter would span a single cell, so no merged
            // region is expected; with no subtitles the filter sits on row 3.
            Assert.Empty(sheet.MergedRegions);
        }

        [Fact]
        public void LastDataColumnIsSizedOnGridsOfMoreThanTenRows()
        {
            DataGridView grid = createGrid(typeof(string), typeof(string));
            // Twelve rows puts the grid past the ten rows named by the test, where the last column
            // must still be sized.
            for (int r = 0; r < 12; r++)
                grid.Rows.Add("a", "a rather long piece of text for the last column");

            ISheet sheet = export(grid, null, null, null, null, null, false);

            // Unsized, a column keeps the default width of eight characters.
            Assert.True(sheet.GetColumnWidth(2) > 30 * 256);
        }

        [Fact]
        public void WholeNumbersBeyondInt32AreWrittenAsTheirValue()
        {
            DataGridView grid = createGrid(typeof(long));
            // 3,000,000,000 is above Int32.MaxValue, so the value must reach the cell as a number
            // without being narrowed.
            grid.Rows.Add(3000000000L);

            ISheet sheet = export(grid, null, null, null, null, null, false);

            Assert.Equal(3000000000d, sheet.GetRow(1).GetCell(1).NumericCellValue);
        }

        [Fact]
        public void NullableColumnsAreWrittenByTheirTypeAndBoundNullsAsEmpty()
        {
            DataGridView grid = createGrid(typeof(double?), typeof(long?));
            grid.Rows.Add(2.5, 3000000000L);
            // DBNull.Value stands for a missing value in these nullable columns; both cells are
            // expected back as empty strings.
            grid.Rows.Add(DBNull.Value, DBNull.Value);

            ISheet sheet = export(grid, null, null, null, null, null, false);

            Assert.Equal(2.5, sheet.GetRow(1).GetCell(1).NumericCellValue);
            // A double? column takes the same format as the decimal columns, so the nullable
            // wrapper is seen through to double.
            Assert.Equal("#,##0.00######", sheet.GetRow(1).GetCell(1).CellStyle.GetDataFormatString());
            Assert.Equal(3000000000d, sheet.GetRow(1).GetCell(2).NumericCellValue);
            Assert.Equal(string.Empty, sheet.GetRow(2).GetCell(1).StringCellValue);
            Assert.Equal(string.Empty, sheet.GetRow(2).GetCell(2).StringCellValue);
        }

        /// <summary>
        /// Mono's cells keep ValueType Object unless the cell template's type is set, so it is set
        /// here as .NET Framework would take it from the column.
        /// </summary>
        private static DataGridView createGrid(params Type[] types)
        {
            // With AllowUserToAddRows false the grid holds no trailing new-row placeholder, so
            // Rows has only the rows a test adds and removeLastRow drops a real one.
            DataGridView grid = new DataGridView { AllowUserToAddRows = false };
            for (int c = 0; c < types.Length; c++)
            {
                DataGridViewTextBoxColumn column = new DataGridViewTextBoxColumn
                {
                    HeaderText = "c" + c,
                    ValueType = types[c]
                };
                column.CellTemplate.ValueType = types[c];
                grid.Columns.Add(column);
            }

            return grid;
        }

        private static ISheet export(DataGridView grid, string title, string subtitle1, string subtitle2
            , string subtitle3, List<string> filters, bool removeLastRow)
        {
            string fileName = new DataGridViewExcelWriter().Write(grid, title, subtitle1, subtitle2
                , subtitle3, filters, removeLastRow);
            // The file is deleted in finally even when reading fails; the sheet is used after the
            // stream is closed and the file is gone, so the assertions read the workbook already
            // loaded in memory.
            try
            {
                using (FileStream file = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                {
                    return new XSSFWorkbook(file).GetSheetAt(0);
                }
            }
            finally
            {
                File.Delete(fileName);
            }
        }
    }
}
