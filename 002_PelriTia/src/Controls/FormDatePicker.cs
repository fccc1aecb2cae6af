/*
 * Reimplements the platform-facing IDatePicker.Date so that assigning the current date first
 * shifts it back a day, which forces Date to change and notify.
 */
using System;

namespace PelriTia.Controls;

public class FormDatePicker : Microsoft.Maui.Controls.DatePicker, Microsoft.Maui.IDatePicker
{
    DateTime? Microsoft.Maui.IDatePicker.Date
    {
        get => base.Date;
        set
        {
            if (value.Equals(Date))
            {
                Date = value?.AddDays(-1);
            }
            Date = value;
            OnPropertyChanged(nameof(Date));
        }
    }
}
