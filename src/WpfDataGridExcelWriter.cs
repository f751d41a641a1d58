/*
 * Exports a WPF DataGrid to a new .xlsx file in the temp folder and returns the file's path. Write
 * builds a fresh workbook and always writes the title row, then any subtitles and filters. It then
 * builds one style per visible column, writes a header row and writes one row per item in
 * ItemsSource, placing each block after sheet.LastRowNum. Formats, alignment and values are all
 * read from each column's Binding and ElementStyle, so every visible column must be a bound text
 * column whose binding path names a public property of the item type.
 */
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Infra.TypeExtension;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System;
using NPOI.SS.Util;
using System.Reflection;
using System.Collections.Generic;
using HorizontalAlignment = NPOI.SS.UserModel.HorizontalAlignment;

namespace ExcelUtility
{
    public class WpfDataGridExcelWriter : BasicExcelWriter
    {
        public string Write(DataGrid grid, string title, string subtitle1, string subtitle2
            , string subtitle3, List<string> filters)
        {
            workbook = new XSSFWorkbook();
            boldFont = null;
            sheet = workbook.CreateSheet("Plan1");

            // Remover linhas do Grid
            sheet.DisplayGridlines = false;

            int visibleColCount = grid.Columns
                .Cast<DataGridColumn>()
                .Where(c => c.Visibility == Visibility.Visible)
                .Count();
            // The title row is written at row 1 with no null check, so the headers start on row 2
            // or later.
            WriteTitle(title, 1, visibleColCount);

            if (subtitle1 != null)
                WriteTitle(subtitle1, sheet.LastRowNum + 1, visibleColCount);
            if (subtitle2 != null)
                WriteTitle(subtitle2, sheet.LastRowNum + 1, visibleColCount);
            if (subtitle3 != null)
                WriteTitle(subtitle3, sheet.LastRowNum + 1, visibleColCount);

            // Filters start two rows below the last heading, leaving one blank row between them.
            if (filters != null && filters.Any())
                WriteFilters(filters, sheet.LastRowNum + 2, visibleColCount);

            List<ICellStyle> styles = createCellStyles(grid);
            writeColumnHeaders(grid, styles, sheet.LastRowNum + 1);
            writeCellValues(grid, styles, sheet.LastRowNum + 1);

            // Runs after every value is written, so the widths fit all the data; it covers sheet
            // columns 0 to visibleColCount.
            AutoSizeColumns(visibleColCount);

            string fileName = new ExcelFileNameGenerator().Name();
            // Write closes the stream, as leaveOpen is false.
            FileStream file = new FileStream(fileName, FileMode.Create);

            workbook.Write(file, false);

            return fileName;
        }

        /// <summary>
        /// Builds one style per visible column, in column order. The binding's StringFormat text is
        /// used unchanged as the Excel data format, and a binding without one gives General.
        /// </summary>
        private List<ICellStyle> createCellStyles(DataGrid grid)
        {
            List<ICellStyle> styles = new List<ICellStyle>();

            foreach (DataGridColumn gridColumn in grid.Columns)
            {
                if (gridColumn.Visibility == Visibility.Visible)
                {
                    HorizontalAlignment hAlign = getHorizontalAlignment(gridColumn);

                    string format = extraiStringFormat(gridColumn);
                    
                    styles.Add(CreateCellStyle(hAlign, BorderStyle.Thin
                        , IndexedColors.Grey25Percent.Index, format));
                }
            }

            return styles;
        }

        /// <summary>
        /// Precondition: the column is a DataGridBoundColumn whose Binding is a Binding; any other
        /// column makes these casts throw InvalidCastException.
        /// </summary>
        private string extraiStringFormat(DataGridColumn gridColumn)
        {
            DataGridBoundColumn dgbc = (DataGridBoundColumn)gridColumn;
            Binding bd = (Binding)dgbc.Binding;

            return bd.StringFormat;
        }

        /// <summary>
        /// Returns only the path text, which writeCellValues then looks up as a single property
        /// name on each item.
        /// </summary>
        private string extraiPathName(DataGridColumn gridColumn)
        {
            DataGridBoundColumn dgbc = (DataGridBoundColumn)gridColumn;
            Binding bd = (Binding)dgbc.Binding;

            return bd.Path.Path;
        }

        private void writeColumnHeaders(DataGrid grid, List<ICellStyle> styles, int rowIndex)
        {
            int colIndex = 1;
            IRow row = sheet.CreateRow(rowIndex);

            foreach (DataGridColumn gridColumn in grid.Columns)
            {
                if (gridColumn.Visibility == Visibility.Visible)
                {
                    // colIndex starts at 1, so styles[colIndex - 1] is the style built for this
                    // same visible column.
                    WriteCellValue(extractText(gridColumn.Header), row, colIndex
                        , styles[colIndex - 1]);
                    colIndex++;
                }
            }

            // Gives a string header as is, a TextBlock's Text, or the Text of each TextBlock child
            // of a StackPanel, joined by spaces. Any other header gives an empty string. Children
            // are matched by exact type, so a subclass of TextBlock is skipped.
            string extractText(object header)
            {
                if (header is string)
                    return header as string;

                if (header is TextBlock)
                    return (header as TextBlock).Text;

                if (header is StackPanel)
                {
                    var stackPanel = header as StackPanel;

                    return stackPanel.Children.Cast<FrameworkElement>()
                        .Where(ch => ch.GetType() == typeof(TextBlock))
                        .Cast<TextBlock>()
                        .Select(tb => tb.Text)
                        .ToSeparatedString(" ");
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Writes each item of ItemsSource, in enumeration order, to the next sheet row, reading
        /// each visible column's bound property by reflection.
        /// </summary>
        private void writeCellValues(DataGrid grid, List<ICellStyle> styles, int rowIndex)
        {
            foreach (object dataItem in grid.ItemsSource)
            {
                IRow row = sheet.CreateRow(rowIndex);

                int colIndex = 1;
                foreach (DataGridColumn gridColumn in grid.Columns)
                {
                    if (gridColumn.Visibility == Visibility.Visible)
                    {
                        string pathName = extraiPathName(gridColumn);

                        // A path such as "Customer.Name" is not a property name, so GetProperty
                        // returns null and the GetValue call throws; only direct public properties
                        // work.
                        PropertyInfo property = dataItem.GetType().GetProperty(pathName);
                        object val = property.GetValue(dataItem);

                        if (val == null)
                        { 
                            WriteCellValue(string.Empty, row, colIndex, styles[colIndex-1]);
                        }
                        else
                        {
                            // The branch follows the declared property type, not the runtime
                            // value. Types outside the integer, decimal, date and string groups,
                            // such as bool or enums, are written as empty cells.
                            Type valueType = property.PropertyType;

                            if (DataTypeAnalyzer.IsIntegerType(valueType))
                            {
                                WriteCellValue(Convert.ToInt64(val), row, colIndex, styles[colIndex - 1]);
                            }
                            else if (DataTypeAnalyzer.IsDecimalType(valueType))
                            {
                                WriteCellValue(Convert.ToDecimal(val), row, colIndex, styles[colIndex - 1]);
                            }
                            else if (DataTypeAnalyzer.IsDateTimeType(valueType))
                            {
                                WriteCellValue((DateTime)val, row, colIndex, styles[colIndex - 1]);
                            }
                            else if (DataTypeAnalyzer.IsStringType(valueType))
                            {
                                WriteCellValue((string)val, row, colIndex, styles[colIndex - 1]);
                            }
                            else
                            {
                                WriteCellValue(string.Empty, row, colIndex, styles[colIndex - 1]);
                            }
                        }

                        colIndex++;
                    }
                }

                rowIndex++;
            }
        }

        /// <summary>
        /// Precondition: the column is a DataGridTextColumn. Takes the first HorizontalAlignment
        /// setter in its ElementStyle, and Stretch maps to Left. No such setter, or a value that is
        /// not a HorizontalAlignment, gives General.
        /// </summary>
        private HorizontalAlignment getHorizontalAlignment(DataGridColumn gridColumn)
        {
            object val = ((DataGridTextColumn)gridColumn).ElementStyle.Setters.Cast<Setter>()
                .Where(s => s.Property.Name == "HorizontalAlignment")
                .Select(s => s.Value)
                .FirstOrDefault();

            if (val is System.Windows.HorizontalAlignment)
            {
                switch ((System.Windows.HorizontalAlignment)val)
                {
                    case System.Windows.HorizontalAlignment.Center:
                        return HorizontalAlignment.Center;
                    case System.Windows.HorizontalAlignment.Left:
                    case System.Windows.HorizontalAlignment.Stretch:
                        return HorizontalAlignment.Left;
                    case System.Windows.HorizontalAlignment.Right:
                        return HorizontalAlignment.Right;
                }
            }

            return HorizontalAlignment.General;
        }
    }
}
