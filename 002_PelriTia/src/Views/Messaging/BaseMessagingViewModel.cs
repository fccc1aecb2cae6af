/*
 * Backs a popup message view by filling the title, message, button text, image, Lottie animation
 * file, a cancellation token and an optional click callback from navigation query values. Pressing
 * the button runs the callback first and then raises OnClose with true. A supplied token gets a
 * cancellation callback that closes the current popup through the popup service with false, so
 * cancelling the token dismisses the popup.
 */
using CommunityToolkit.Maui;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.Controls;
using PelriTia.Helpers;
using PelriTia.Models;
using PelriTia.Resources.StringResources;
using SkiaSharp.Extended.UI.Controls;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace PelriTia.Views.Messaging;

public partial class BaseMessagingViewModel : ObservableObject, IQueryAttributable
{

	[ObservableProperty]
	ImageSource image;
	
	[ObservableProperty]
	string title;


	[ObservableProperty]
	string message;

	public event CloseHandler<bool> OnClose;

	internal IPopupService popupService;

	public SKFileLottieImageSource Animation { get; private set; } = new SKFileLottieImageSource();

	[ObservableProperty]
	string button = AppResources.OK;

	public BaseMessagingViewModel(
		IPopupService _popupService )
	{

		popupService = _popupService;
		// The command awaits ButtonClickedCommandAsync, so the view's button stays tied to the
		// callback-then-close order.
		this.ButtonClickedCommand = new AsyncRelayCommand(this.ButtonClickedCommandAsync);
	}
	async Task ButtonClickedCommandAsync()
	{
		OnButtonClicked?.Invoke();
		// The event is copied to a local by the pattern, so the null check and the awaited call
		// use the same delegate.
		if (OnClose is { } onClose) await onClose.Invoke(true);
	}

	public virtual void ApplyQueryAttributes(IDictionary<string, object> query)
	{
		this.Title = DictionaryHelper.GetValue<string>(query, nameof(Title));
		this.Message = DictionaryHelper.GetValue<string>(query, nameof(Message));
		// Only the button text has a fallback: a missing or null value becomes the localized OK,
		// while the other keys take whatever GetValue returns.
		this.Button = DictionaryHelper.GetValue<string>(query, nameof(Button)) ?? AppResources.OK;
		this.Image = DictionaryHelper.GetValue<ImageSource>(query, nameof(Image));
		this.AnimationSource = DictionaryHelper.GetValue<string>(query,nameof(AnimationSource));
		CancellationToken = DictionaryHelper.GetValue<CancellationToken>(query, nameof(CancellationToken));
		OnButtonClicked = DictionaryHelper.GetValue<Func<Task>>(query, nameof(OnButtonClicked));
	}
	
	public string AnimationSource
	{
		set
		{
			// The property is write-only and passes the file name on to the Lottie source that the
			// view binds to.
			Animation.File = value;
		}
	}

	public Func<Task>? OnButtonClicked { get; set; }
	public IAsyncRelayCommand ButtonClickedCommand { get; }


	CancellationToken? _cancellationToken;
	internal CancellationToken? CancellationToken
	{
		set
		{
			try
			{
				_cancellationToken = value;
				// The registration handle is discarded, so the close-on-cancel callback stays
				// registered for the token's lifetime. Register throws ObjectDisposedException
				// when the token's source is already disposed, and both catches swallow errors so
				// the setter never throws.
				_ = value?.Register(() => popupService.ClosePopupAsync<bool>(Shell.Current, false));
			}
			catch (ObjectDisposedException)
			{
			}
			catch (Exception)
			{
			}
		}
	}
}
