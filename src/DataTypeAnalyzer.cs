/*
 * Sorts a CLR Type into value categories by checking whether it appears in fixed lists. The grid
 * writers use these checks to pick each column's number format and the overload that writes each
 * cell.
 */
using NPOI.SS.UserModel;
using System;
using System.Linq;

namespace ExcelUtility
{
    /// <summary>
    /// Type lists matched by exact Type, so a nullable form counts only where it is listed.
    /// </summary>
    public class DataTypeAnalyzer
    {
        /// <summary>
        /// Byte is listed under LogicalTypes, not here, so a byte column is not treated as an
        /// integer.
        /// </summary>
        public static Type[] IntegerTypes = new Type[]
        {
            typeof(Int32),
            typeof(Int64),
            typeof(Int16),
            typeof(Int32?),
            typeof(Int64?),
            typeof(Int16?)
        };

        public static Type[] StringTypes = new Type[]
        {
            typeof(string)
        };

        public static Type[] DatetimeTypes = new Type[]
        {
            typeof(DateTime),
            typeof(DateTime?)
        };

        public static Type[] TimeTypes = new Type[]
        {
            typeof(TimeSpan)
        };

        /// <summary>
        /// float and double count as decimal, so they get the decimal number format and the decimal
        /// conversion.
        /// </summary>
        public static Type[] DecimalTypes = new Type[]
        {
            typeof(Decimal),
            typeof(float),
            typeof(double),
            typeof(decimal?),
            typeof(float?),
            typeof(double?)
        };

        public static Type[] LogicalTypes = new Type[]
        {
            typeof(Boolean),
            typeof(Byte)
        };

        public static Type[] ByteArrayTypes = new Type[]
        {
            typeof(byte[])
        };

        /// <summary>
        /// A subclass such as Bitmap is its own Type, so IsImageType returns false for it.
        /// </summary>
        public static Type[] ImageTypes = new Type[]
        {
            typeof(System.Drawing.Image)
        };

        /// <summary>
        /// Each check is a linear search of a small array; a null type matches nothing.
        /// </summary>
        public static bool IsIntegerType(Type type)
        {
            return IntegerTypes.Contains(type);
        }

        public static bool IsStringType(Type type)
        {
            return StringTypes.Contains(type);
        }

        public static bool IsDateTimeType(Type type)
        {
            return DatetimeTypes.Contains(type);
        }

        public static bool IsTimeType(Type type)
        {
            return TimeTypes.Contains(type);
        }

        public static bool IsDecimalType(Type type)
        {
            return DecimalTypes.Contains(type);
        }

        public static bool IsImageType(Type type)
        {
            return ImageTypes.Contains(type);
        }
    }
}
