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
        internal NotificationsPage root;
        internal object[] parentValues;
    }

    private sealed class kf : TemplateLoader { internal object LoadDataTemplate() => root.CreateScannedOnTemplate().CreateContent(); }
    private sealed class kg : TemplateLoader { internal object LoadDataTemplate() => root._dropOffTemplate.CreateContent(); }
    private sealed class kh : TemplateLoader { internal object LoadDataTemplate() => root.CreateBookingNotificationTemplate().CreateContent(); }
    private sealed partial class ki : TemplateLoader { }
    private sealed class kj : TemplateLoader { internal object LoadDataTemplate() => new NotificationItemTemplate { root = root }.LoadDataTemplate(); }
    private sealed class kk : TemplateLoader { internal object LoadDataTemplate() => root.CreateCoachBookingRequestedTemplate().CreateContent(); }
    private sealed class kl : TemplateLoader { internal object LoadDataTemplate() => root.LoadServiceUpdateTemplate(); }
    // Region updates and unknown kinds have no template of their own: they show the general one.
    private sealed class km : TemplateLoader { internal object LoadDataTemplate() => root.CreateNotificationTemplate().CreateContent(); }
    private sealed class kn : TemplateLoader { internal object LoadDataTemplate() => new NotificationTemplate().LoadDataTemplate(); }
    private sealed class ko : TemplateLoader { internal object LoadDataTemplate() => root.CreateNotificationTemplate().CreateContent(); }
    private sealed class kp : TemplateLoader { internal object LoadDataTemplate() => root.CreateNotificationTemplate().CreateContent(); }
    private sealed class kq : TemplateLoader { internal object LoadDataTemplate() => NotificationsPage.LoadDataTemplate(); }
}
