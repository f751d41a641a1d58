/*
 * Builds a path in the user's temp folder, named from the current local time as
 * yyyyMMddHHmmss.xlsx, to the second.
 */
using System.IO;

namespace ExcelUtility
{
    public class ExcelFileNameGenerator
    {
        public string Name()
        {
            string path = Path.GetTempPath();
            var now = System.DateTime.Now;
            string year = now.Year.ToString("0000");
            string month = now.Month.ToString("00");
            string day = now.Day.ToString("00");
            string hour = now.Hour.ToString("00");
            string min = now.Minute.ToString("00");
            string sec = now.Second.ToString("00");

            // Two calls within the same second return the same path.
            return $"{path}{year}{month}{day}{hour}{min}{sec}.xlsx";
        }
    }
}
