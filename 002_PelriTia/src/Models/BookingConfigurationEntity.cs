/*
 * Holds the booking settings: the flow to run, passenger and seat rules, capacity display, sort
 * options and trip configurations. The flow is derived from two flags, and a sort option can be
 * wrapped in a view model that adds a selection state.
 */
using PelriTia.Helpers;

namespace PelriTia.Models;

public class BookingConfigurationEntity
{
    public bool TicketsDuringFlow { get; set; }
    public bool FaresDuringFlow { get; set; }
    /// <summary>
    /// Fares take precedence over tickets. With both flags true the flow is Fare, with only
    /// TicketsDuringFlow it is Ticket, and with neither it is Default.
    /// </summary>
    public FlowType Flow => this.FaresDuringFlow ? FlowType.Fare : (this.TicketsDuringFlow ? FlowType.Ticket : FlowType.Default);
    public bool OncePerDayForServiceAndDirection { get; set; }
    public bool AllowMultiplePassengers { get; set; }
    public bool EnforceTicket { get; set; }
    public bool ChooseSeat { get; set; }
    public bool ChooseRegion { get; set; }
    public bool CanCancelBooking { get; set; }
    public int MaximumPassengersPerBooking { get; set; }
    /// <summary>
    /// Nullable, so an absent limit stays distinct from zero.
    /// </summary>
    public int? UpdateBookingLimit { get; set; }
    public BookingCapacityConfigurationEntity Capacity { get; set; }
    public BookingSortConfigurationEntity Sort { get; set; }
    public TripConfiguration TripConfiguration { get; set; }
}

public class BookingSortConfigurationEntity
{
    public List<BookingSortItemConfigurationEntity> Options { get; set; }
}
public class BookingSortItemConfigurationEntity
{
    public BookingSortOptionEntity Key { get; set; }
    public string Value { get; set; }
}
public class BookingSortItemViewModel : BookingSortItemConfigurationEntity
{
    /// <summary>
    /// Copies the key and value from the given item and always starts unselected. A null argument
    /// throws when its members are read.
    /// </summary>
    public BookingSortItemViewModel(BookingSortItemConfigurationEntity x)
    {
        this.Key = x.Key;
        this.Value = x.Value;
        this.IsSelected = false;
    }
    public bool IsSelected { get; set; }
}
public class BookingCapacityConfigurationEntity
{
    public bool ShowCapacity { get; set; }
    public int LimitedPercentage { get; set; }
    public string LimitedMessage { get; set; }
    public bool HideFullBookings { get; set; }
}

public class TripConfiguration
{
    public List<FareTripConfigurationItemModel> Objects { get; set; }
}
public class FareTripConfigurationItemModel
{
    public string Name { get; set; }
    public string DisplayName { get; set; }

    public int Trips { get; set; }
}
