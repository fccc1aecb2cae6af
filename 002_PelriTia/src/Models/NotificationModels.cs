/*
 * Turns a notification's key/value pairs into a typed action object, chosen by the value of the
 * first actionView key. Parse returns null when no actionView key exists, when its value matches
 * none of the four known names, or when anything inside the matching block throws, since the catch
 * swallows it. Callers get object back and must check the concrete type.
 */
namespace PelriTia.Models
{
    public class NotificationModels
    {
        public static object Parse(List<Tuple<string, string>> items)
        {
            // Only the keys are tested here; each branch below compares the value of the first
            // actionView pair.
            var actionView = items.Select(x => x.Item1).Contains("actionView");
            if (actionView)
            {
                try
                {
                    //{ actionView = rateBooking, bookingId = HFR4SQ2Y & action = actionView }

                    if (items.FirstOrDefault(x => x.Item1 == "actionView")?.Item2 == "rateBooking")
                    {
                        // Example: pairs (actionView, rateBooking) and (bookingId, HFR4SQ2Y) give
                        // Name rateBooking and BookingId HFR4SQ2Y; a missing bookingId leaves it
                        // null.
                        return new RateBookingNotificationAction
                        {
                            Name = items.FirstOrDefault(x => x.Item1 == "actionView")?.Item2,
                            BookingId = items.FirstOrDefault(x => x.Item1 == "bookingId")?.Item2,
                        };
                    }
                    if (items.FirstOrDefault(x => x.Item1 == "actionView")?.Item2 == "notifications")
                    {
                        return new NotificationsAction
                        {
                            Name = items.FirstOrDefault(x => x.Item1 == "actionView")?.Item2,
                        };
                    }
                    // Matching is case-sensitive and exact, so bookings and booking are distinct
                    // values, each with its own fields.
                    if (items.FirstOrDefault(x => x.Item1 == "actionView")?.Item2 == "bookings")
                    {
                        return new BookingsNotificationAction
                        {
                            Name = items.FirstOrDefault(x => x.Item1 == "actionView")?.Item2,
                            UserId = items.FirstOrDefault(x => x.Item1 == "userId")?.Item2,
                        };
                    }
                    if (items.FirstOrDefault(x => x.Item1 == "actionView")?.Item2 == "booking")
                    {

                        int? id = null;
                        int i;
                        // TryParse returns false for a missing (null) or non-numeric id, so Id
                        // stays null rather than becoming 0.
                        if (int.TryParse(items.FirstOrDefault(x => x.Item1 == "id")?.Item2, out i))
                        {
                            id = i;
                        }

                        return new BookingNotificationAction
                        {
                            Subject = items.FirstOrDefault(x => x.Item1 == "subject")?.Item2,
                            Message = items.FirstOrDefault(x => x.Item1 == "message")?.Item2,
                            Id = id,
                            UserId = items.FirstOrDefault(x => x.Item1 == "userId")?.Item2,
                            Event = items.FirstOrDefault(x => x.Item1 == "event")?.Item2,
                        };
                    }

                }
                catch (Exception)
                {
                }
            }

            return null;
        }
    }
}
