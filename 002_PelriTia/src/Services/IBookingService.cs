using PelriTia.Models;
using PelriTia.Views.Bookings;
using PelriTia.Models.BookingLegacy;

namespace PelriTia.Services;

/// <summary>
/// Holds booking flow state across pages; the Reset and Clear calls empty it.
/// </summary>
public interface IBookingService : IFareChartService
{
    /// <summary>
    /// The results from an enquiry in the legacy way.
    /// </summary>
    BookingTimesResp SearchLegacyResults { get; set; }

    /// <summary>
    /// The recent form that was submitted for an enquiry.
    /// </summary>
    LegacyBookingFormViewModel SubmittedLegacyForm { get; set; }

    /// <summary>
    /// The recent form that was submitted for an enquiry.
    /// </summary>
    LegacyBookingFormViewModel SubmittedLegacyReturnForm { get; set; }

    /// <summary>
    /// The looked up bookings from the enquiry results.
    /// </summary>
    List<BookingInputModel> LegacyBookings { get; }

    /// <summary>
    /// Chosen departures; ReturnDeparture stays empty on a single trip.
    /// </summary>
    BusStopDepartureBookingItemModel OutboundDeparture { get; set; }
    BusStopDepartureBookingItemModel ReturnDeparture { get; set; }
    /// <summary>
    /// Cart kept from the last session call.
    /// </summary>
    CartSessionEntity Cart { get; set; }
    PaymentOptionEntity PaymentOptions { get; set; }
    /// <summary>
    /// Time left to finish the session.
    /// </summary>
    CountdownViewModel Countdown { get; set; }
    BookingConfigurationEntity Config { get; set; }

    /// <summary>
    /// Fetches the config and stores it in Config.
    /// </summary>
    Task<BookingConfigurationEntity> GetAndSetConfig();
    /// <summary>
    /// No arguments, so it uses the departures held above.
    /// </summary>
    Task<CartSessionEntity> BookingSessionStartAsync();
    Task<CartSessionEntity> BookingSessionGetAsync();
    Task<CartSessionEntity> BookingSessionApplyPromoCodeAsync(string promoCode);
    Task<CartSessionEntity> BookingSessionRemovePromoCodeAsync();
    /// <summary>
    /// Sends the held Cart.
    /// </summary>
    Task<CartSessionEntity> BookingSessionUpdateAsync();
    /// <summary>
    /// Confirms the held cart; payment comes next.
    /// </summary>
    Task<PaymentIntentResponse> BookingSessionConfirmAsync();
    Task<PaymentIntentResponse> BookingSessionCompleteAsync();
    Task<BookingResponseModel> EditBookingAsync(int bookingId, string departureId);
    /// <summary>
    /// Resets all flow state.
    /// </summary>
    Task ResetAllAsync();
    /// <summary>
    /// Clears only the search results.
    /// </summary>
    Task ClearResultsAsync();
    Task PayWithCardAsync();
    Task PayWithWalletAsync();

    /// <summary>
    /// Fetches booking times for a specific line ID.
    /// </summary>
    /// <param name="form">The form to search with.</param>
    /// <param name="returnForm">The return form to search with.</param>
    /// <returns>BookingTimesResp containing the bus stop departures.</returns>
    Task<BookingTimesResp> GetBookingTimesForLineIdAsync(LegacyBookingFormViewModel form, LegacyBookingFormViewModel returnForm);

    // Tickets
    Task<BookingTicketResponseModel> GetBookingTicketsAsync(BookingsInputModel bookings);
    Task<BookingsResponseModel> CreateBookingTimesAsync(BookingsInputModel bookingsInputModel);
}
