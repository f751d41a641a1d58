/*
 * Holds one workbook and one sheet that a subclass sets up, and offers helpers to build bordered
 * cell styles, write centered title rows and left-aligned filter rows merged across the data
 * width, write typed cell values and auto-size columns. Titles and filters span sheet columns 1 to
 * colCount, so column 0 stays empty unless a subclass writes there. A subclass must assign
 * workbook and sheet before calling any helper, because every helper creates styles, fonts, rows
 * or merged regions on them.
 */
using System;
using NPOI.SS.UserModel;
using System.Linq;
using System.Collections.Generic;
using NPOI.SS.Util;
using Infra.TypeExtension;

namespace ExcelUtility
{
    public class BasicExcelWriter
    {
        protected IWorkbook workbook;
        protected ISheet sheet;
        /// <summary>
        /// Cache behind BoldFont; a subclass resets it to null whenever it creates a new workbook,
        /// because a font belongs to the workbook that made it.
        /// </summary>
        protected IFont boldFont;

        /// <summary>
        /// Creates the 11-point bold Calibri font on first use and returns that same instance
        /// afterwards, so all titles in one workbook share one font.
        /// </summary>
        public IFont BoldFont
        {
            get
            {
                if (boldFont != null)
                    return boldFont;

                boldFont = workbook.CreateFont();

                boldFont.FontHeightInPoints = 11;
                boldFont.FontName = "Calibri";
                boldFont.IsBold = true;

                return boldFont;
            }
        }

        /// <summary>
        /// Builds a new style on each call, with the same line style and color on all four borders.
        /// A null dataFormat keeps format index 0, Excel's built-in General. Otherwise the format
        /// string is looked up in the workbook's format table, or added to it; for example, "#,##0"
        /// shows 1234567 as 1,234,567.
        /// </summary>
        protected ICellStyle CreateCellStyle(HorizontalAlignment horizontalAlignment
            , BorderStyle borderStyle, short borderColor, string dataFormat)
        {
            ICellStyle cellStyle = workbook.CreateCellStyle();

            cellStyle.Alignment = horizontalAlignment;
            cellStyle.BorderLeft = borderStyle;
            cellStyle.BorderTop = borderStyle; 
            cellStyle.BorderRight = borderStyle;
            cellStyle.BorderBottom = borderStyle;
            cellStyle.LeftBorderColor = borderColor;
            cellStyle.TopBorderColor = borderColor;
            cellStyle.RightBorderColor = borderColor;
            cellStyle.BottomBorderColor = borderColor;
            cellStyle.DataFormat = dataFormat == null ? (short)0 : workbook.CreateDataFormat().GetFormat(dataFormat);

            return cellStyle;
        }

        /// <summary>
        /// Puts the title in column 1 of a new row and creates empty cells for columns 2 to
        /// colCount, so the merged region spans real cells and the centered text sits in its first
        /// cell.
        /// </summary>
        protected void WriteTitle(string title, int rowIndex, int colCount)
        {
            ICellStyle titleStyle = workbook.CreateCellStyle();
            titleStyle.Alignment = HorizontalAlignment.Center;
            titleStyle.SetFont(BoldFont);

            IRow row = sheet.CreateRow(rowIndex);
            for (int colIndex = 1; colIndex <= colCount; colIndex++)
            {
                ICell cell = row.CreateCell(colIndex);
                if (colIndex == 1)
                {
                    cell.SetCellValue(title);
                    cell.CellStyle = titleStyle;
                }
            }

            mergeColumns(rowIndex, colCount);
        }

        /// <summary>
        /// Merges sheet columns 1 to colCount on the row; a merged region needs two or more cells,
        /// so one column is left unmerged.
        /// </summary>
        private void mergeColumns(int rowIndex, int colCount)
        {
            if (colCount > 1)
            {
                CellRangeAddress region = new CellRangeAddress(rowIndex, rowIndex, 1, colCount);
                sheet.AddMergedRegion(region);
            }
        }


        /// <summary>
        /// Writes one left-aligned row per filter, starting at rowIndex, and merges each row across
        /// columns 1 to colCount. rowIndex is a local copy, so callers find the next free row
        /// through sheet.LastRowNum. A null or empty list writes nothing.
        /// </summary>
        protected void WriteFilters(List<string> filters, int rowIndex, int colCount)
        {
            if (filters == null || !filters.Any())
                return;

            ICellStyle filterStyle = workbook.CreateCellStyle();
            filterStyle.Alignment = HorizontalAlignment.Left;

            foreach (string filter in filters)
            {
                IRow row = sheet.CreateRow(rowIndex);
                ICell cell = row.CreateCell(1);

                cell.SetCellValue(filter);
                cell.CellStyle = filterStyle;

                mergeColumns(rowIndex, colCount);

                rowIndex++;
            }
        }

        protected void WriteCellValue(string value, IRow row, int colIndex, ICellStyle style)
        {
            // Newlines become spaces so the value stays on one line in the cell; a null value
            // passes through unchanged.
            value = value?.Replace('\n', ' ');
            ICell cell = row.CreateCell(colIndex);
            cell.CellStyle = style;
            cell.SetCellValue(value);
        }

        protected void WriteCellValue(long value, IRow row, int colIndex, ICellStyle style)
        {
            ICell cell = row.CreateCell(colIndex);
            cell.CellStyle = style;
            cell.SetCellValue(value);
        }

        /// <summary>
        /// The nullable overloads create and style the cell before checking for null, then store an
        /// empty string, so a missing value still shows the column's borders.
        /// </summary>
        protected void WriteCellValue(int? value, IRow row, int colIndex, ICellStyle style)
        {
            ICell cell = row.CreateCell(colIndex);
            cell.CellStyle = style;

            if (value == null)
            {
                cell.SetCellValue(string.Empty);
                return;
            }

            cell.SetCellValue(value.Value);
        }

        /// <summary>
        /// Excel numbers are doubles, so the decimal is converted; a value with more significant
        /// digits than a double holds, about 15 to 17, is rounded.
        /// </summary>
        protected void WriteCellValue(decimal value, IRow row, int colIndex, ICellStyle style)
        {
            ICell cell = row.CreateCell(colIndex);
            cell.CellStyle = style;
            cell.SetCellValue((double)value);
        }

        protected void WriteCellValue(decimal? value, IRow row, int colIndex, ICellStyle style)
        {
            ICell cell = row.CreateCell(colIndex);
            cell.CellStyle = style;

            if (value == null)
            {
                cell.SetCellValue(string.Empty);
                return;
            }

            cell.SetCellValue((double)value.Value);
        }

        protected void WriteCellValue(double value, IRow row, int colIndex, ICellStyle style)
        {
            ICell cell = row.CreateCell(colIndex);
            cell.CellStyle = style;
            cell.SetCellValue(value);
        }

        protected void WriteCellValue(double? value, IRow row, int colIndex, ICellStyle style)
        {
            ICell cell = row.CreateCell(colIndex);
            cell.CellStyle = style;

            if (value == null)
            {
                cell.SetCellValue(string.Empty);
                return;
            }

            cell.SetCellValue(value.Value);
        }

        protected void WriteCellValue(DateTime value, IRow row, int colIndex, ICellStyle style)
        {
            ICell cell = row.CreateCell(colIndex);
            cell.CellStyle = style;
            cell.SetCellValue(value);
        }

        protected void WriteCellValue(DateTime? value, IRow row, int colIndex, ICellStyle style)
        {
            ICell cell = row.CreateCell(colIndex);
            cell.CellStyle = style;

            if (value == null)
            {
                cell.SetCellValue(string.Empty);
                return;
            }

            cell.SetCellValue(value.Value);
        }

        /// <summary>
        /// Sizes sheet columns 0 through colCount inclusive, which covers the empty column 0 and
        /// the data columns 1 to colCount, and forces a full garbage collection after each column.
        /// </summary>
        protected void AutoSizeColumns(int colCount)
        {
            for (int c = 0; c <= colCount; c++)
            {
                sheet.AutoSizeColumn(c);
                GC.Collect();
            }
        }
    }
}
