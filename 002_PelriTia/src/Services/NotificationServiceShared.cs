/*
 * Reacts to app-wide messenger traffic for push notifications. A token message is forwarded to the
 * data management service. A notification payload is parsed into an action and turned into Shell
 * navigation. Cached data for the target screen is cleared or expired before each navigation.
 * Derived platform classes get GenerateUniqueId to build numeric ids from a type name and an
 * entity id.
 */
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Messaging.Messages;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Graphics;
using PelriTia.Helpers;
using PelriTia.Models;
using System;
using System.Collections.Generic;

namespace PelriTia.Services
{
    public abstract class NotificationServiceShared
    {
        private INavigationService _navigationService;
        private ICache _memoryCache;
        private IDataManagementService _dataManagementService;

        public NotificationServiceShared(IServiceProvider serviceProvider)
        {
            _navigationService = serviceProvider.GetRequiredService<INavigationService>();
            _memoryCache = serviceProvider.GetRequiredService<ICache>();
            _dataManagementService = serviceProvider.GetRequiredService<IDataManagementService>();


            // Both registrations hold this service only weakly, and the handlers run in whatever
            // thread sends the message.
            WeakReferenceMessenger.Default.Register<FirebaseNotificationToken>(this, (r, m) =>
            {
                _dataManagementService.UpdateNotificationTokenAsync(m.Value.ToString());
            });

            // The payload is a list of string pairs that NotificationModels.Parse turns into a
            // typed action. Only results that are an ActionViewModel cause navigation. Any
            // exception raised while parsing or navigating is caught and ignored, so a bad payload
            // simply does nothing.
            WeakReferenceMessenger.Default.Register<NotificationData>(this, (r, m) =>
            {
                try
                {
                    var parsed = NotificationModels.Parse(m.Value);

                    if (parsed is ActionViewModel)
                    {
                        if (parsed is BookingsNotificationAction bookingsNotificationAction)
                        {
                            GoToMyBookings();
                        }
                        else if (parsed is BookingNotificationAction bookingNotificationAction)
                        {
                            var title = bookingNotificationAction.Subject;
                            var message = bookingNotificationAction.Message;
                            var bookingId = bookingNotificationAction.Id;

                            // A booking action without an Id falls back to the full bookings list
                            // instead of a single booking.
                            if (bookingId == null)
                            {
                                GoToMyBookings();
                            }
                            else
                            {
                                // Expires the bookings collection before opening one booking, the
                                // same way GoToMyBookings does before opening the list.
                                _memoryCache.ExpireCollection(CacheKeys.BookingsCacheCollection);
                                _navigationService.GoToAsync("Booking", new Dictionary<string, object>() { { "Id", bookingId } });
                            }
                        }
                        else if (parsed is RateBookingNotificationAction rateBookingNotificationAction)
                        {
                            // A rating action is passed to the navigation service with only the
                            // booking id.
                            _navigationService.RateBooking(rateBookingNotificationAction.BookingId);
                        }
                        else if (parsed is NotificationsAction)
                        {
                            // An explicit notifications action and any unrecognised
                            // ActionViewModel subtype both end up on the notifications screen.
                            GoToNotifications();
                        }
                        else
                        {
                            GoToNotifications();
                        }
                    }
                }
                catch (Exception)
                {
                }
            });
        }

        private void GoToNotifications()
        {
            // Clears the cached notifications so the screen does not show stale entries.
            _memoryCache.ClearCache(CacheKeys.Notifications);

            _navigationService.GoToAsync("Notifications");
        }

        private void GoToMyBookings()
        {
            _memoryCache.ExpireCollection(CacheKeys.BookingsCacheCollection);

            // The "///" prefix makes this an absolute Shell route, so the navigation stack is
            // replaced rather than pushed onto.
            _navigationService.GoToAsync("///Bookings_MyBookings");
        }

        /// <summary>
        /// Offsets the id by a per-type base. For example, ("booking", 42) gives 100000042,
        /// ("ticket", 42) gives 200000042, and any other type with 42 gives 900000042. The ranges
        /// stay apart only while 0 &lt;= id &lt; 100000000.
        /// </summary>
        protected static int GenerateUniqueId(string idType, int id)
        {
            // Add a large number to differentiate the fields for handling

            var prefix = idType switch
            {
                "booking" => 100000000,
                "ticket" => 200000000,
                _ => 900000000,
            };

            return prefix + id;
        }
    }

    /// <summary>
    /// Messenger payload that carries a push-notification token string.
    /// </summary>
    public class FirebaseNotificationToken : ValueChangedMessage<string>
    {
        public FirebaseNotificationToken(string token) : base(token)
        {
        }
    }

    /// <summary>
    /// Messenger payload that carries the raw key/value pairs of a received notification.
    /// </summary>
    public class NotificationData : ValueChangedMessage<List<Tuple<string, string>>>
    {
        public NotificationData(List<Tuple<string, string>> items) : base(items)
        {
        }
    }
}
