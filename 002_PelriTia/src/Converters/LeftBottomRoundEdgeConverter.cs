using System;
using System.Globalization;
using Microsoft.Maui.Controls;

namespace PelriTia.Converters;

/// <summary>
/// Конвертер определения параметра для закругления угла
/// </summary>
public class LeftBottomRoundEdgeConverter : IValueConverter
{
    /// <summary>
    /// Метод конвертации
    /// </summary>
    /// <returns></returns>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Any value that is not a TicketVM, including null, falls through to false.
        if (value is TicketVM tickervm && value != null)
        {
            // A corner is rounded only for an electronic ticket that is not in the annulment
            // state.
            return tickervm.IsElectronicTicket && !tickervm.IsWithAnnulmentState;
        }

        return false;
    }

    /// <summary>
    /// Метод обратного преобразования
    /// </summary>
    /// <returns></returns>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
