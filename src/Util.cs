/*
 * Provides one-call entry points that export a WPF DataGrid or a WinForms DataGridView to a temp
 * .xlsx file and pass the returned path to Process.Start. Each overload sets the headings it does
 * not take to null. The dictionary overloads turn each filter pair into one line of text before
 * exporting. Each call builds a new writer, so no workbook state carries over from one export to
 * the next.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Windows.Forms;
using Infra.TypeExtension;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using NPOI.SS.Util;
using System.Diagnostics;
using DataGrid = System.Windows.Controls.DataGrid;

namespace ExcelUtility
{
    public class WpfXlsViewer
    {
        public static void View(DataGrid grid, string reportTitle, string reportSubTitle1
            , string reportSubTitle2, string reportSubTitle3, List<string> reportFilters)
        {
            Process.Start(new WpfDataGridExcelWriter()
                .Write(grid, reportTitle, reportSubTitle1, reportSubTitle2
                , reportSubTitle3, reportFilters));
        }

        public static void View(DataGrid grid, string reportTitle, string reportSubTitle1
            , string reportSubTitle2, string reportSubTitle3)
        {
            Process.Start(new WpfDataGridExcelWriter()
                .Write(grid, reportTitle, reportSubTitle1, reportSubTitle2
                , reportSubTitle3, null));
        }

        /// <summary>
        /// Subtitles 2 and 3 and the filters stay null, so the writer skips them.
        /// </summary>
        public static void View(DataGrid grid, string reportTitle, string reportSubTitle)
        {
            Process.Start(new WpfDataGridExcelWriter()
                .Write(grid, reportTitle, reportSubTitle, null, null, null));
        }

        public static void View(DataGrid grid, string reportTitle, string reportSubTitle
            , List<string> reportFilters)
        {
            Process.Start(new WpfDataGridExcelWriter()
                .Write(grid, reportTitle, reportSubTitle, null, null, reportFilters));
        }

        /// <summary>
        /// A null dictionary falls back to the title-and-subtitle overload. Otherwise each entry
        /// becomes its key, a space and its value, so the pair Status/Open becomes the filter line
        /// "Status Open". The lines follow the dictionary's enumeration order.
        /// </summary>
        public static void View(DataGrid grid, string reportTitle, string reportSubTitle
            , Dictionary<string, string> reportFilters)
        {
            if (reportFilters == null)
            {
                View(grid, reportTitle, reportSubTitle);
                return;
            }

            var filters = reportFilters.Select(f => f.Key + " " + f.Value).ToList();

            Process.Start(new WpfDataGridExcelWriter()
                .Write(grid, reportTitle, reportSubTitle, null, null, filters));
        }
    }

    /// <summary>
    /// WinForms counterpart of WpfXlsViewer; every overload except the last passes removeLastRow as
    /// false.
    /// </summary>
    public class XlsViewer
    {
        public static void View(DataGridView grid, string reportTitle, string reportSubTitle1
            , string reportSubTitle2, string reportSubTitle3, List<string> reportFilters)
        {
            Process.Start(new DataGridViewExcelWriter()
                .Write(grid, reportTitle, reportSubTitle1, reportSubTitle2
                , reportSubTitle3, reportFilters, false));
        }

        public static void View(DataGridView grid, string reportTitle, string reportSubTitle1
            , string reportSubTitle2, string reportSubTitle3)
        {
            Process.Start(new DataGridViewExcelWriter()
                .Write(grid, reportTitle, reportSubTitle1, reportSubTitle2
                , reportSubTitle3, null, false));
        }

        public static void View(DataGridView grid, string reportTitle, string reportSubTitle)
        {
            Process.Start(new DataGridViewExcelWriter()
                .Write(grid, reportTitle, reportSubTitle, null, null, null, false));
        }

        public static void View(DataGridView grid, string reportTitle, string reportSubTitle
            , List<string> reportFilters)
        {
            Process.Start(new DataGridViewExcelWriter()
                .Write(grid, reportTitle, reportSubTitle, null, null, reportFilters, false));
        }

        /// <summary>
        /// Uses the same null fallback and key-space-value joining as the WPF dictionary overload.
        /// </summary>
        public static void View(DataGridView grid, string reportTitle, string reportSubTitle
            , Dictionary<string, string> reportFilters)
        {
            if (reportFilters == null)
            {
                View(grid, reportTitle, reportSubTitle);
                return;
            }

            var filters = reportFilters.Select(f => f.Key + " " + f.Value).ToList();

            Process.Start(new DataGridViewExcelWriter()
                .Write(grid, reportTitle, reportSubTitle, null, null, filters, false));
        }

        /// <summary>
        /// Exports with no title, subtitles or filters, so the header lands on sheet row 0. With
        /// removeLastRow, the table starts at column 0 and the last grid row is left out.
        /// </summary>
        public static void View(DataGridView grid, bool removeLastRow)
        {
            Process.Start(new DataGridViewExcelWriter()
                .Write(grid, null, null, null, null
                , null, removeLastRow));
        }
    }
}
