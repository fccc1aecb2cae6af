using PelriTia.Models;

namespace PelriTia.Views.Notifications;

public class SubscriptionItemComparer : IEqualityComparer<SubscriptionItem>
{
    /// <summary>
    /// Gives the same key-and-type match as SubscriptionItem.Equals, usable where a comparer must
    /// be passed explicitly.
    /// </summary>
    public bool Equals(SubscriptionItem x, SubscriptionItem y)
    {
        // Compare based on the original condition: Key and Type are the same
        return x.Key == y.Key && x.Type == y.Type;
    }

    /// <summary>
    /// Must use exactly the fields compared in Equals, or equal items could hash apart.
    /// </summary>
    public int GetHashCode(SubscriptionItem obj)
    {
        // Generate a hash code based on Key and Type
        return HashCode.Combine(obj.Key, obj.Type);
    }
}
