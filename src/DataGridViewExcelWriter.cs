/*
 * Exports a WinForms DataGridView to a new .xlsx file in the temp folder and returns the file's
 * path. Write builds a fresh workbook and writes any title, subtitle and filter rows. It then
 * builds one style per visible column, writes a header row and writes one row per grid row, taking
 * most row positions from sheet.LastRowNum. Visible columns map in order to consecutive sheet
 * columns and to the same position in the style list, which is why the header and value loops
 * advance colIndex and styleIndex together.
 */
using NPOI.SS.UserModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Infra.TypeExtension;
using NPOI.XSSF.UserModel;
using HorizontalAlignment = NPOI.SS.UserModel.HorizontalAlignment;
using BorderStyle = NPOI.SS.UserModel.BorderStyle;

namespace ExcelUtility
{
    public class DataGridViewExcelWriter : BasicExcelWriter
    {
        public string Write(DataGridView grid, string title, string subtitle1, string subtitle2, string subtitle3
            , List<string> filters, bool removeLastRow)
        {
            workbook = new XSSFWorkbook();
            // The cached bold font belongs to the previous workbook, so it is cleared before any
            // title asks for it.
            boldFont = null;
            sheet = workbook.CreateSheet("Plan1");

            // Remover linhas do Grid
            sheet.DisplayGridlines = false;

            int visibleColCount = grid.Columns.Cast<DataGridViewColumn>()
                .Where(c => c.Visible)
                .Count();

            if (title != null)
                WriteTitle(title, 1, visibleColCount);

            if (subtitle1 != null)
                WriteTitle(subtitle1, sheet.LastRowNum + 1, visibleColCount);
            if (subtitle2 != null)
                WriteTitle(subtitle2, sheet.LastRowNum + 1, visibleColCount);
            if (subtitle3 != null)
                WriteTitle(subtitle3, sheet.LastRowNum + 1, visibleColCount);

            // LastRowNum + 2 leaves one blank row: with a title on row 1 and one subtitle on row
            // 2, the filters start on row 4.
            if (filters != null && filters.Any())
                WriteFilters(filters, sheet.LastRowNum + 2, visibleColCount);

            List<ICellStyle> styles = createCellStyles(grid);
            // Titles begin at row 1, so a LastRowNum of 0 means nothing was written above and the
            // headers take row 0; otherwise they go just below the last heading or filter row.
            int rowIndex = sheet.LastRowNum == 0 ? 0 : sheet.LastRowNum + 1;
            int colIndex = removeLastRow ? 0 : 1;
            writeColumnHeaders(grid, styles, rowIndex, colIndex);
            writeCellValues(grid, styles, sheet.LastRowNum + 1, colIndex);

            if (removeLastRow)
            {
                // Drops the last sheet row that writeCellValues created; with an empty grid, this
                // is the header row.
                IRow lastRow = sheet.GetRow(sheet.LastRowNum);
                sheet.RemoveRow(lastRow);
            }

            string fileName = new ExcelFileNameGenerator().Name();
            // FileMode.Create replaces any file already at that path, such as one from an export
            // in the same second.
            FileStream file = new FileStream(fileName, FileMode.Create);

            workbook.Write(file, false);

            return fileName;
        }

        /// <summary>
        /// Returns one style per visible column, in column order. The number format comes from the
        /// ValueType of that column's cell in grid row 0, so every row of the column shares it, and
        /// a grid with no rows gets General everywhere. For example, a decimal column gets
        /// "#,##0.00######", which shows 3.5 as 3.50 and keeps up to eight decimals.
        /// </summary>
        private List<ICellStyle> createCellStyles(DataGridView grid)
        {
            List<ICellStyle> styles = new List<ICellStyle>();

            foreach (DataGridViewColumn gridColumn in grid.Columns)
            {
                if (gridColumn.Visible)
                {
                    HorizontalAlignment hAlign = getHorizontalAlignment(gridColumn);

                    string dataFormat = null;
                    if (grid.RowCount > 0)
                    {
                        DataGridViewCell cell = grid.Rows[0].Cells[gridColumn.Index];

                        if (DataTypeAnalyzer.IsIntegerType(cell.ValueType))
                        {
                            dataFormat = "#,##0";
                        }
                        else if (DataTypeAnalyzer.IsDecimalType(cell.ValueType))
                        {
                            dataFormat = "#,##0.00######";
                        }
                        else if (DataTypeAnalyzer.IsDateTimeType(cell.ValueType))
                        {
                            dataFormat = "dd/MM/yyyy";
                        }
                    }

                    styles.Add(CreateCellStyle(hAlign, BorderStyle.Thin
                        , IndexedColors.Grey25Percent.Index
                        , dataFormat));
                }
            }

            return styles;
        }

        private void writeColumnHeaders(DataGridView grid, List<ICellStyle> styles, int rowIndex
            , int firstColIndex)
        {
            int colIndex = firstColIndex;
            int styleIndex = 0;
            IRow row = sheet.CreateRow(rowIndex);

            foreach (DataGridViewColumn gridColumn in grid.Columns)
            {
                if (gridColumn.Visible)
                {
                    WriteCellValue(gridColumn.HeaderText, row, colIndex, styles[styleIndex]);
                    colIndex++;
                    styleIndex++;
                }
            }

        }

        /// <summary>
        /// Writes each grid row to the next sheet row. Hidden columns are skipped without advancing
        /// colIndex or styleIndex, so each value lines up with its header. The write branch is
        /// chosen per cell from that cell's ValueType, while the number format was chosen from row
        /// 0.
        /// </summary>
        private void writeCellValues(DataGridView grid, List<ICellStyle> styles, int rowIndex
            , int firstColIndex)
        {
            foreach (DataGridViewRow dataGridViewRow in grid.Rows)
            {
                IRow row = sheet.CreateRow(rowIndex);

                int colIndex = firstColIndex;
                int styleIndex = 0;
                foreach (DataGridViewCell cell in dataGridViewRow.Cells)
                {
                    // Auto-sizes columns once, on sheet row 10, or for grids with fewer than ten
                    // rows on the grid row equal to RowCount minus 4, sizing the sheet column that
                    // the value goes to.
                    if (rowIndex == 10 || grid.RowCount < 10 && dataGridViewRow.Index == grid.RowCount-4)
                    {
                        sheet.AutoSizeColumn(colIndex);
                    }

                    if (grid.Columns[cell.ColumnIndex].Visible)
                    {
                        // A bound data source gives DBNull for its nulls.
                        if (cell.Value == null || cell.Value == DBNull.Value)
                        {
                            WriteCellValue(string.Empty, row, colIndex, styles[styleIndex]);
                        }
                        else
                        {
                            if (DataTypeAnalyzer.IsIntegerType(cell.ValueType))
                            {
                                WriteCellValue(Convert.ToInt64(cell.Value), row, colIndex, styles[styleIndex]);
                            }
                            else if (DataTypeAnalyzer.IsDecimalType(cell.ValueType))
                            {
                                // Decimal-group values, which include float and double, go through
                                // their string form and the ToDecimal extension before reaching
                                // the decimal overload.
                                WriteCellValue(cell.Value.ToString().ToDecimal(), row, colIndex, styles[styleIndex]);
                            }
                            else if (DataTypeAnalyzer.IsDateTimeType(cell.ValueType))
                            {
                                WriteCellValue((DateTime)cell.Value, row, colIndex, styles[styleIndex]);
                            }
                            else if (DataTypeAnalyzer.IsImageType(cell.ValueType))
                            {
                                // Image cells are written as empty styled cells; no picture is
                                // embedded.
                                WriteCellValue(string.Empty, row, colIndex, styles[styleIndex]);
                            }
                            else
                            {
                                WriteCellValue(cell.Value.ToString(), row, colIndex, styles[styleIndex]);
                            }
                        }

                        colIndex++;
                        styleIndex++;
                    }
                }

                rowIndex++;
            }
        }

        /// <summary>
        /// Maps only the horizontal part of the column's default alignment; NotSet and any other
        /// value give General.
        /// </summary>
        private HorizontalAlignment getHorizontalAlignment(DataGridViewColumn gridColumn)
        {
            switch (gridColumn.DefaultCellStyle.Alignment)
            {
                case DataGridViewContentAlignment.BottomCenter:
                case DataGridViewContentAlignment.MiddleCenter:
                case DataGridViewContentAlignment.TopCenter:
                    return HorizontalAlignment.Center;
                case DataGridViewContentAlignment.BottomLeft:
                case DataGridViewContentAlignment.MiddleLeft:
                case DataGridViewContentAlignment.TopLeft:
                    return HorizontalAlignment.Left;
                case DataGridViewContentAlignment.BottomRight:
                case DataGridViewContentAlignment.MiddleRight:
                case DataGridViewContentAlignment.TopRight:
                    return HorizontalAlignment.Right;
            }

            return HorizontalAlignment.General;
        }
    }
}
