/*
 * Four popup view models build on the base message model: the error and generic ones add nothing,
 * the confirm one adds a cancel-button label, and the image-detail one adds a square-layout flag
 * and an NFC service. Each override calls the base ApplyQueryAttributes first and then reads its
 * own keys from the same query. The image-detail model blocks payment while it is visible and
 * unblocks it when it goes away.
 */
using CommunityToolkit.Maui;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.Controls;
using PelriTia.Helpers;
using PelriTia.Resources.StringResources;
using PelriTia.Services;
namespace PelriTia.Views.Messaging;

public partial class ErrorMessagingViewModel : BaseMessagingViewModel
{
	public ErrorMessagingViewModel(IPopupService _popupService) : base(_popupService)
	{
	}
}

public partial class GenericMessagingViewModel : BaseMessagingViewModel
{
	public GenericMessagingViewModel(IPopupService _popupService ) : base(_popupService)
	{
	}
}

public partial class ConfirmMessagingViewModel : BaseMessagingViewModel
{
	public ConfirmMessagingViewModel(IPopupService _popupService) : base(_popupService)
	{
	}
	/// <summary>
	/// The default applies until ApplyQueryAttributes runs, which then resets the label from the
	/// query.
	/// </summary>
	[ObservableProperty]
	string cancelButton = AppResources.Cancel;
	


	public override void ApplyQueryAttributes(IDictionary<string, object> query)
	{
		base.ApplyQueryAttributes(query);

		// A missing or null cancel label falls back to the localized Cancel text, just as the base
		// does for the main button.
		CancelButton = DictionaryHelper.GetValue<string>(query, nameof(CancelButton)) ?? AppResources.Cancel;
	}
}


public partial class ImageDetailMessagingViewModel : BaseMessagingViewModel
{
	[ObservableProperty]
	bool isSquare;

	/// <summary>
	/// The service is not injected; it arrives through the query and stays null if the caller does
	/// not pass one.
	/// </summary>
	public INFCService NFCService;

	public ImageDetailMessagingViewModel(IPopupService _popupService) : base(_popupService)
	{
		// These commands are meant for the view's appearing and disappearing events, pairing
		// BlockPayment with UnblockPayment.
		this.OnAppearingCommand = new AsyncRelayCommand(this.OnAppearing);
		this.OnDisappearingCommand = new AsyncRelayCommand(this.OnDisappearing);
	}

	public IAsyncRelayCommand OnAppearingCommand { get; }

	public IAsyncRelayCommand OnDisappearingCommand { get; }

	public override void ApplyQueryAttributes(IDictionary<string, object> query)
	{
		base.ApplyQueryAttributes(query);

		IsSquare = DictionaryHelper.GetValue<bool>(query, nameof(IsSquare));

		NFCService = DictionaryHelper.GetValue<INFCService>(query, nameof(NFCService));
	}

	internal async Task OnAppearing()
	{
		// With no NFC service in the query, both lifecycle handlers do nothing.
		NFCService?.BlockPayment();
	}

	internal async Task OnDisappearing()
	{
		NFCService?.UnblockPayment();
	}
}
