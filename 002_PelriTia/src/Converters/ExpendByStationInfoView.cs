using System;
using System.Globalization;
using Microsoft.Maui.Controls;
using PelriTia.Models;

namespace PelriTia.Converters;

/// <summary>
/// Converter для того чтобы изменить вид боттомшита и развернуть или свернуть информацию о выбранной остановке, а также скрыть или отобразить данные по маршрутам
/// </summary>
public class ExpendByStationInfoView : IValueConverter
{
    /// <summary>
    /// Метод конвертации
    /// </summary>
    /// <returns></returns>
    public object Convert(object value, Type targetType, object? parameter, CultureInfo culture)
    {
        // A bool passes through unchanged, and an int maps to true only when it equals 3.
        if (value is bool state)
        {
            return state ? true : false;
        }
        else if (value is int bottomsheetState)
        {
            return bottomsheetState == 3;
        }
        else
        {
            // Null and any other type throw here rather than returning a default.
            throw new ArgumentException("Ожидался объект типа bool или int", nameof(value));
        }
    }

    /// <summary>
    /// Метод обратного преобразования
    /// </summary>
    /// <returns></returns>
    public object ConvertBack(object value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException("ConvertBack не определен для данного конвертера.");
    }
}
