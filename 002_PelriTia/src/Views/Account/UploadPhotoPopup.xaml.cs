/*
 * Popup whose XAML bindings resolve against the upload-photo view model passed to its constructor.
 */
using CommunityToolkit.Maui.Views;

namespace PelriTia.Views.Account;

public partial class UploadPhotoPopup : Popup
{
	public UploadPhotoPopup(UploadPhotoViewModel vm)
	{
		InitializeComponent();
		this.BindingContext = vm;
	}
}
