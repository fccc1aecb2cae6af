/*
 * Defines message types passed between parts of the app. Empty classes signal an event by their
 * type alone. ValueChangedMessage subclasses carry a single payload in Value. The remaining
 * classes carry several read-only values for navigation, notification scheduling and data-update
 * progress. TicketUpdatedMessage sits outside the container class and is reached directly through
 * the namespace.
 */
using System;
using System.Collections.Generic;
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace PelriTia.Models;

public class WeakReferenceMessages
{
    public class LifecycleOnStartMessage { }
    public class LifecycleActivatedMessage { }
    public class HideKeyboardMessage { }
    public class CelebrateMessage { }
    public class CloseMessage { }
    public class BookingCompletedMessage { }
    public class PaymentSuccessMessage { }
    public class PaymentCancelledMessage { }
    public class ClearMyTicketsAndBookingsCache { }
    /// <summary>
    /// Carries the exception itself as Value.
    /// </summary>
    public class ExceptionMessage : ValueChangedMessage<Exception>
    {
        public ExceptionMessage(Exception v) : base(v)
        {
        }
    }
    /// <summary>
    /// Carries the updated cart session as Value.
    /// </summary>
    public class BookingCartUpdatedMessage : ValueChangedMessage<CartSessionEntity>
    {
        public BookingCartUpdatedMessage(CartSessionEntity v) : base(v)
        {
        }
    }

    public class ScrollToMessage : ValueChangedMessage<int?>
    {
        /// <summary>
        /// The origin argument is accepted but not stored; only the index, which may be null,
        /// reaches Value.
        /// </summary>
        public ScrollToMessage(string origin, int? v) : base(v)
        {
        }
    }

    public class ScrollToItemMessage : ValueChangedMessage<object>
    {
        public ScrollToItemMessage(object v) : base(v)
        {
        }
    }
    public class BusStopSelectedMessage : ValueChangedMessage<string>
    {
        public BusStopSelectedMessage(string v) : base(v)
        {
        }
    }
 
    public class VehicleSelectedMessage : ValueChangedMessage<string>
    {
        public VehicleSelectedMessage(string v) : base(v)
        {
        }
    }
    public class MapBusStopTappedMessage : ValueChangedMessage<string>
    {
        public MapBusStopTappedMessage(string v) : base(v)
        {
        }
    }
    public class MapVehicleTappedMessage : ValueChangedMessage<string>
    {
        public MapVehicleTappedMessage(string v) : base(v)
        {
        }
    }
    public class NavigationMessage
    {
        public string Route { get; }
        public bool Animate { get; }
        public IDictionary<string, object> Parameters { get; }

        /// <summary>
        /// Parameters defaults to null, so receivers must handle a route with no parameters;
        /// animation is on unless turned off.
        /// </summary>
        public NavigationMessage(string route, IDictionary<string, object> parameters = null, bool animate = true)
        {
            Route = route;
            Animate = animate;
            Parameters = parameters;
        }
    }
    public class NotificationNeedsSchedulingMessage
    {
        public string Type { get; }
        public int Id { get; }
        public string Title { get; }
        public string Body { get; }
        public IDictionary<string, string> Data { get; }
        public DateTime NotifyTime { get; }

        /// <summary>
        /// Stores the data dictionary by reference, so later changes the sender makes to it show
        /// through the message.
        /// </summary>
        public NotificationNeedsSchedulingMessage(string type, int id, string title, string body, IDictionary<string, string> data, DateTime notifyTime)
        {
            Type = type;
            Id = id;
            Title = title;
            Body = body;
            Data = data;
            NotifyTime = notifyTime;
        }
    }
    public class DMSDataUpdatingMessage
    {
        /// <summary>
        /// Settable after construction, unlike the other multi-value messages.
        /// </summary>
        public bool IsUpdating { get; set; }
        public string Message { get; set; }

        public DMSDataUpdatingMessage(bool status, string message = "")
        {
            IsUpdating = status;
            // An empty or null message becomes null, so receivers need only test for null; e.g.
            // new DMSDataUpdatingMessage(true) has IsUpdating true and Message null.
            Message = string.IsNullOrEmpty(message) ? null : message;
        }
    }
    public class DMSDataUpdatedMessage { }
    public class RichServicesUpdatedMessage { }
}

public class TicketUpdatedMessage { }
