/*
 * Chooses between two Font Awesome icon specs by a boolean and hands the chosen spec to
 * FontAwesomeConverter for rendering. The parameter is split on '+' into the spec for true, the
 * spec for false and an optional colour that defaults to white.
 */
using System;
using System.Globalization;
using Microsoft.Maui.Controls.Xaml;
using IValueConverter = Microsoft.Maui.Controls.IValueConverter;

namespace PelriTia.Converters;

[AcceptEmptyServiceProvider]
public class BoolToFontAwesomeConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is bool)
        {
            bool displayCondition = (bool)value;

            if (parameter is string parameters)
            {
                var splitParameters = parameters.Split('+');

                // For example, "fas check+fas times+red" with false renders "fas times" in red. A
                // parameter without '+', a non-string parameter or a non-bool value falls through
                // to the exception below.
                if (splitParameters.Length > 1)
                {
                    FontAwesomeConverter converter = new();
                    var colour = splitParameters.Length > 2 ? splitParameters[2] : "white";

                    if (!displayCondition)
                    {
                        return converter.Convert(splitParameters[1], targetType, colour, culture);
                    }
                    else
                    {
                        return converter.Convert(splitParameters[0], targetType, colour, culture);
                    }
                    
                }
            }
        }

        throw new Exception("Please specify the string to return");
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new System.NotImplementedException();
}
