/*
 * Converts a boolean to Visibility for bindings, with an optional string parameter that inverts
 * the result.
 */
namespace FinancialCalculators.Helpers.ProgressBar
{
    using System;
    using System.Windows;
    using System.Windows.Data;

    public sealed class BooleanToVisibilityConverter: IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Anything that is not a bool, including null or a null bool?, counts as false and
            // gives Collapsed.
            bool visible = false;
            if (value is bool)
                visible = (bool)value;
            else if (value is bool?)
            {
                bool? nullable = (bool?)value;
                visible = nullable.GetValueOrDefault();
            }
           
            if (parameter != null)
            {
                // The parameter must parse as a boolean; "True" inverts, so value true with
                // parameter "True" yields Collapsed.
                if (bool.Parse((string)parameter))
                    visible = !visible;
            }
           
            if (visible)
                return Visibility.Visible;
            else
                return Visibility.Collapsed;
        }
       
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only Visibility.Visible maps to true; Collapsed or a non-Visibility value gives
            // false.
            bool result = (value is Visibility) && (((Visibility)value) == Visibility.Visible) ? true : false;
            if (parameter != null)
            {
                if (bool.Parse(parameter.ToString()))
                    result = !result;
            }
            return result;
        }
    }
}
