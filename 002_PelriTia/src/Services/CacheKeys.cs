/*
 * Fixed key names for ICache's CacheKeys overloads; the two CacheCollection members name
 * collections of string keys.
 */
namespace PelriTia.Services
{

    public enum CacheKeys
    {
        Documents,
        ServiceUpdates,
        Notifications,
        Subscriptions,
        DMSDataLineIdUpdates,
        BookingPassengerOptions,
        BookingFareZones,
        BookingConfiguration,
        BookingsCacheCollection,
        MyTickets,
        MyTicketsCacheCollection,
        Friends
    }
}
