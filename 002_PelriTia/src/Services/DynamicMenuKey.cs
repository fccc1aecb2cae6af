namespace PelriTia.Services;

/// <summary>
/// Keys of the items that can appear in the dynamic menu
/// </summary>
public enum DynamicMenuKey
{
	/// <summary>
	/// Keys for dynamic menu entries; renaming one changes every lookup that uses that name.
	/// </summary>
	YourDetails,
	Orders,
	Notifications,
	MarketingPreferences,
	DeleteAccount,
	SignOut,
	MyTickets,
	BuyTickets,
	MyBookings,
	Services,
	Friends,
	SignIn,
	RedeemBooking,
	CreateBooking,
	Help,
	ServiceUpdates,
	ContactUs
}
