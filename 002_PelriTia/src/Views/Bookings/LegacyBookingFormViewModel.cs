/*
 * Holds a booking form's inputs as observable properties, with the date and the three picker
 * selections marked required. The constructor sets the direction and then validates all
 * properties. MinReturnDate is derived from Date, and Reset restores the defaults.
 */
using System.ComponentModel.DataAnnotations;
using System.Runtime.CompilerServices;
using CommunityToolkit.Maui.Core.Extensions;
using CommunityToolkit.Mvvm.ComponentModel;
using MibeNo;
using Microsoft.Maui.Platform;
using PelriTia.Models;
using PelriTia.Services;
using PelriTia.Views._Controls;
using PelriTia.Helpers;

#nullable enable

namespace PelriTia.Views.Bookings;

public partial class LegacyBookingFormViewModel : FormValidation
{
    [ObservableProperty]
    private Direction direction;

    [ObservableProperty]
    [Required]
    [NotifyPropertyChangedFor(nameof(MinReturnDate))]
    public DateTime? date;

    [ObservableProperty]
    private int passengers = 1;

    [ObservableProperty]
    [Required] public PickerSearchModel service;

    [ObservableProperty]
    [Required] public PickerSearchModel origin;

    [ObservableProperty]
    [Required] public PickerSearchModel destination;

    [ObservableProperty]
    public DateTime minDate = DateTime.Now.Date;

    public LegacyBookingFormViewModel(Direction dir)
    {
        Direction = dir;
        // Validation runs after Direction is set, so the required fields are checked before any
        // edit.
        ValidateAllProperties();
    }

    public DateTime MinReturnDate
    {
        get
        {
            // With no date chosen, the lower bound falls back to today.
            return Date ?? DateTime.Now.Date;
        }

    }
    internal void Reset()
    {
        Passengers = 1;
        // Date goes back to today rather than null.
        Date = DateTime.Now.Date;
        Service = null;
        Origin = null;
        Destination = null;
    }
}
