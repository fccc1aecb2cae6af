/*
 * Builds a display copy of a notification item, keeping its date, event, type, details and
 * content, and turning its message text into an HTML web view source for rendering.
 */
using PelriTia.Converters;
using PelriTia.Helpers;
using PelriTia.Models;

namespace PelriTia.Views.Notifications;

public class NotificationModel
{
    public NotificationModel(NotificationItem x)
    {
        Date = x.Date;
        Event = x.Event;
        Type = x.Type;
        Details = x.Details;
        Content = x.Content;
        object? style = null;

        // style stays null when there is no current application or no BaseHTMLStyle resource, and
        // the converter then receives null as its parameter.
        Microsoft.Maui.Controls.Application.Current?.Resources.TryGetValue("BaseHTMLStyle", out style);

        Message = (HtmlWebViewSource)new HtmlWebViewSourceConverter().Convert(x.Content.Message.RemoveTarget_Blank(), typeof(HtmlWebViewSource), style, System.Globalization.CultureInfo.CurrentCulture);
    }
    public DateTime Date { get; set; }
    public NotificationEvent Event { get; set; }
    public NotificationType Type { get; set; }
    public NotificationItemMetaData Details { get; set; }
    public NotificationMessage Content { get; set; }

    public HtmlWebViewSource Message { get; set; }
}
