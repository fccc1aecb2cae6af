/*
 * Chooses a notification's template first by its Type and then by its Event. Branches whose
 * template needs a Details member check it first and return GeneralTemplate when it is null,
 * logging a debug message for bookings, tickets and manual updates. Account notifications and any
 * unlisted type get UnknownTemplate. The BusScan, Booking, Ticket and Manual branches read Details
 * directly, so Details itself must not be null for those types.
 */
using Microsoft.Maui.Controls;
using PelriTia.Models;

namespace PelriTia.TemplateSelectors;

public class NotificationTemplateSelector : DataTemplateSelector
{
    public DataTemplate BookingTemplate { get; set; }
    public DataTemplate JourneyStartedTemplate { get; set; }
    public DataTemplate BusScanOnTemplate { get; set; }
    public DataTemplate BusScanOffTemplate { get; set; }
    public DataTemplate GenericContactTemplate { get; set; }
    public DataTemplate BookACoachContactTemplate { get; set; }
    public DataTemplate TicketTemplate { get; set; }
    public DataTemplate RegionTemplate { get; set; }
    public DataTemplate ServiceUpdateTemplate { get; set; }
    public DataTemplate UnknownTemplate { get; set; }
    public DataTemplate GeneralTemplate { get; set; }


    protected override DataTemplate OnSelectTemplate(object i, BindableObject container)
    {
        // A direct cast, so any item that is not a NotificationItem throws here instead of getting
        // a template.
        var notification = (NotificationItem)i;

        if (notification.Type == NotificationType.BusScan)
        {
            // Both scan templates need User and Stop; if either is missing, GeneralTemplate is
            // shown instead.
            if (notification.Details.User == null || notification.Details.Stop == null)
            {
                return GeneralTemplate;
            }

            if (notification.Event == NotificationEvent.ScanOnBus)
            {
                return BusScanOnTemplate;
            }
            else
            {
                // Every bus-scan event other than ScanOnBus lands here, not only scan-off events.
                return BusScanOffTemplate;
            }
        }
        else if (notification.Type == NotificationType.Contact)
        {
            // Contact notifications are not checked for Details members, so they never fall back
            // to GeneralTemplate.
            if (notification.Event == NotificationEvent.BookACoach)
            {
                return BookACoachContactTemplate;
            }
            return GenericContactTemplate;
        }
        else if (notification.Type == NotificationType.Booking)
        {
            // The null check comes before the event check, so a JourneyStarted notification
            // without a booking still gets GeneralTemplate.
            if (notification.Details.Booking == null)
            {
                System.Diagnostics.Debug.WriteLine("No booking object, template selection ignored");
                return GeneralTemplate;
            }

            if (notification.Event == NotificationEvent.JourneyStarted)
            {
                return JourneyStartedTemplate;
            }

            return BookingTemplate;
        }
        else if (notification.Type == NotificationType.Ticket)
        {
            if (notification.Details.Ticket == null)
            {
                System.Diagnostics.Debug.WriteLine("No ticket object, template selection ignored");
                return GeneralTemplate;
            }

            return TicketTemplate;
        }
        else if (notification.Type == NotificationType.Manual)
        {
            if (notification.Details.ServiceUpdate == null)
            {
                System.Diagnostics.Debug.WriteLine("No service update object, template selection ignored");
                return GeneralTemplate;
            }

            if (notification.Event == NotificationEvent.Service)
            {
                return ServiceUpdateTemplate;
            }
            if (notification.Event == NotificationEvent.Region)
            {
                return RegionTemplate;
            }

            // A manual update whose Event is neither Service nor Region still shows as a service
            // update.
            return ServiceUpdateTemplate;
        }
        else if (notification.Type == NotificationType.Account)
        {
            return UnknownTemplate;
        }

        return UnknownTemplate;
    }
}
