/*
 * Formats a raw byte count for WPF bindings by dividing it by 1024 until it fits a unit, and works
 * only one way.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace MOD.Converters
{
    /// <summary>
    /// Turns a byte count into text in the largest unit it fills: 8589934592 gives "8 GB".
    /// </summary>
    public class ByteConverter : IValueConverter
    {
        private static readonly string[] units = { "B", "KB", "MB", "GB", "TB" };

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double size = System.Convert.ToDouble(value);
            int unit = 0;
            // The loop stops at TB, so 2^50 bytes gives "1024 TB", and values below 1024, negative
            // ones included, stay in B.
            while (size >= 1024 && unit < units.Length - 1)
            {
                size /= 1024;
                unit++;
            }
            // Up to two decimals are kept and trailing zeros are dropped: 1536 gives "1.5 KB".
            return string.Format("{0:0.##} {1}", size, units[unit]);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
