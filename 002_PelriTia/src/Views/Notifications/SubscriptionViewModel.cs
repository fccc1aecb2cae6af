/*
 * Bindable state for one user's notification view; Date and Items raise change notifications,
 * while LastUpdated is set only at construction.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using PelriTia.Models;

namespace PelriTia.Views.Notifications;

public partial class SubscriptionViewModel(string userId, DateTime date, DateTime? lastUpdated) : ObservableObject
{
    public string UserId { get; set; } = userId;
    /// <summary>
    /// Recomputed on every read, so it follows the current clock.
    /// </summary>
    public DateTime MaxDate => DateTime.Now;
    public DateTime? LastUpdated { get; private set; } = lastUpdated;

    [ObservableProperty]
    private DateTime date = date;

    [ObservableProperty]
    private List<NotificationItem> items;
}
