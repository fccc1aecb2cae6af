/*
 * Holds one subscription choice for binding; Name and Key are trimmed on construction, and the
 * nullable subscribed flag raises change notifications.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using PelriTia.Models;

namespace PelriTia.Views.Notifications;

public partial class SubscriptionItem(string name, string key,
                                AppNotificationActionEnum type,
                                bool? isSubscribed = null) : ObservableObject
{
    [ObservableProperty]
    public bool? isSubscribed = isSubscribed;

    public string Name { get; set; } = name.Trim();
    public string Key { get; set; } = key.Trim();
    public AppNotificationActionEnum Type { get; set; } = type;

    public override bool Equals(object obj)
    {
        if (obj is not SubscriptionItem item)
            return false;

        // Only Key and Type decide equality, so items that differ in Name or IsSubscribed still
        // match.
        if (Key == item.Key && Type == item.Type)
            return true;
        return false;
    }

    public override int GetHashCode()
    {
        // Hashes the same two fields that Equals compares, so equal items hash alike.
        return (Key + Type.ToString()).GetHashCode();
    }
}
