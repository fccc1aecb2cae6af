/*
 * Creates a ServiceNameTemplate whose Name is bound to the binding context itself, that is, each
 * list item.
 */
using PelriTia.Views._Templates;

namespace PelriTia.Views.Notifications;

public partial class NotificationsPage : ContentPage
{
    static object LoadAffectedServicesTemplate()
    {
        var template = new ServiceNameTemplate();
        template.SetBinding(ServiceNameTemplate.NameProperty, new Binding("."));
        return template;
    }
}
