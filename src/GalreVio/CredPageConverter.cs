/*
 * Combines two bound values into a Tuple<object, object> and splits that tuple back into an array.
 * Convert needs at least two entries in values, and ConvertBack expects exactly that tuple type.
 */
using System;
using System.Windows.Data;

namespace RenteZo
{
    public class CredPageConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return new Tuple<object, object>(values[0], values[1]);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            Tuple<object, object> tuple = (Tuple<object, object>)value;
            return new object[] { tuple.Item1, tuple.Item2 };
        }
    }
}
