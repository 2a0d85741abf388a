/*
 * Formats an int or double count of thousandths as units with three decimals and a dot; for
 * example, 12345 becomes "12.345" and 5 becomes "0.005".
 */
using System.Globalization;

namespace MiriLor
{
    static class StringExtensions
    {
        public static string numberFormat(this double _value)
        {
            _value /= 1000;
            return _value.ToString("#0.000", CultureInfo.InvariantCulture);
        }

        public static string numberFormat(this int _value)
        {
            return (((double)_value) / 1000).ToString("#0.000", CultureInfo.InvariantCulture);
        }
    }
}
