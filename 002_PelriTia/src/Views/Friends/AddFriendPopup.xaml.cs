/*
 * Popup yielding a bool result, whose XAML bindings resolve against the supplied view model.
 */
using System.CodeDom.Compiler;
using CommunityToolkit.Maui.Views;

namespace PelriTia.Views.Friends;

public partial class AddFriendPopup : Popup<bool>
{
	public AddFriendPopup(AddFriendViewModel vm)
	{
		InitializeComponent();
		BindingContext = vm;
	}
}
