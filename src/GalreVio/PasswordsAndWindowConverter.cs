/*
 * Packs three bound values into a Tuple<object, object, object>, the shape that ViewModel's OK and
 * Next commands unpack as central PasswordBox, destination PasswordBox and Window. ConvertBack
 * turns that tuple back into a three-item array.
 */
using System;
using System.Windows.Data;

namespace RenteZo
{
    public class PasswordsAndWindowConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return new Tuple<object, object, object>(values[0], values[1], values[2]);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            Tuple<object, object,object> tuple = (Tuple<object, object, object>)value;
            return new object[] { tuple.Item1, tuple.Item2, tuple.Item3 };
        }
    }
}
