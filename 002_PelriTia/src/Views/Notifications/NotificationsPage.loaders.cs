/*
 * Each loader keeps the page in root. Its LoadDataTemplate builds the view for one notification
 * kind, mostly by asking the page for that kind's DataTemplate and calling CreateContent, so every
 * call gives a new view. The generic-contact and journey-started loaders create template objects
 * directly. The affected-services loader calls a static page method that needs no root.
 */
namespace PelriTia.Views.Notifications;

/// <summary>
/// The template loaders InitializeComponent (NotificationsPage.Layout) creates, one per template
/// selector slot, each handing on to the page's template builder for that kind.
/// </summary>
public partial class NotificationsPage : ContentPage
{
    NotificationsPage CurrentPage;

    private abstract class TemplateLoader
    {
        /// <summary>
        /// Must be set before LoadDataTemplate runs; the loaders that go through the page call its
        /// members on it.
        /// </summary>
        internal NotificationsPage root;
        internal object[] parentValues;
    }

    private sealed class BusScanOnTemplateLoader : TemplateLoader { internal object LoadDataTemplate() => root.CreateScannedOnTemplate().CreateContent(); }
    /// <summary>
    /// Drop-off uses a template the page keeps rather than builds, though CreateContent still makes
    /// a new view each time.
    /// </summary>
    private sealed class BusScanOffTemplateLoader : TemplateLoader { internal object LoadDataTemplate() => root._dropOffTemplate.CreateContent(); }
    private sealed class BookingTemplateLoader : TemplateLoader { internal object LoadDataTemplate() => root.CreateBookingNotificationTemplate().CreateContent(); }
    private sealed partial class TicketTemplateLoader : TemplateLoader { }
    /// <summary>
    /// The page is handed on so the item template can reach the page's members.
    /// </summary>
    private sealed class GenericContactTemplateLoader : TemplateLoader { internal object LoadDataTemplate() => new NotificationItemTemplate { root = root }.LoadDataTemplate(); }
    private sealed class BookACoachContactTemplateLoader : TemplateLoader { internal object LoadDataTemplate() => root.CreateCoachBookingRequestedTemplate().CreateContent(); }
    private sealed class ServiceUpdateTemplateLoader : TemplateLoader { internal object LoadDataTemplate() => root.LoadServiceUpdateTemplate(); }
    // Region updates and unknown kinds have no template of their own: they show the general one.
    private sealed class RegionUpdateTemplateLoader : TemplateLoader { internal object LoadDataTemplate() => root.CreateNotificationTemplate().CreateContent(); }
    /// <summary>
    /// Built without the page, unlike the generic-contact template above.
    /// </summary>
    private sealed class JourneyStartedTemplateLoader : TemplateLoader { internal object LoadDataTemplate() => new NotificationTemplate().LoadDataTemplate(); }
    private sealed class GeneralTemplateLoader : TemplateLoader { internal object LoadDataTemplate() => root.CreateNotificationTemplate().CreateContent(); }
    private sealed class UnknownTemplateLoader : TemplateLoader { internal object LoadDataTemplate() => root.CreateNotificationTemplate().CreateContent(); }
    /// <summary>
    /// Static, so this loader works whether or not root is set.
    /// </summary>
    private sealed class AffectedServicesTemplateLoader : TemplateLoader { internal object LoadDataTemplate() => NotificationsPage.LoadAffectedServicesTemplate(); }
}
