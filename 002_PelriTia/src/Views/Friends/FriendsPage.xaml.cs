/*
 * Loads the friends page layout, then binds it to the supplied view model.
 */
using CommunityToolkit.Maui.Behaviors;
using PelriTia.Models;
using PelriTia.Views.Friends;

namespace PelriTia.Views.Friends;

public partial class FriendsPage : ContentPage
{
    public FriendsPage(FriendsViewModel vm)
	{
        InitializeComponent();

        BindingContext = vm;
    }
}
