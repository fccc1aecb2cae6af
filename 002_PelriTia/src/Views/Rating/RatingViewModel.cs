/*
 * Runs a rating popup. The booking id comes in through query attributes, the user fills in a
 * validated form, and the add command submits the rating. Submission goes ahead only when the view
 * model is not busy and the form validates. It then checks sign-in, sends the rating, shows a
 * success popup or a warning snackbar, and closes the popup. Validation errors and other
 * exceptions go to the base class handlers.
 */
using PelriTia.Models;
using PelriTia.Views.Messaging;
using PelriTia.Helpers;
using PelriTia.Resources.StringResources;
using PelriTia.Services;
using System.ComponentModel.DataAnnotations;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Maui;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PelriTia.Views.Rating;

public partial class RatingViewModel : BaseViewModel, IQueryAttributable
{

	[ObservableProperty]
	NewRatingFormViewModel form = new NewRatingFormViewModel();

	public RatingViewModel(IServiceProvider serviceProvider) : base(serviceProvider)
	{
		AddCommand = new AsyncRelayCommand(AddCommandAsync);
		CloseCommand = new AsyncRelayCommand(async () =>
		{
			await popupService.ClosePopupAsync(Shell.Current);
		});
	}

	public IAsyncRelayCommand AddCommand { get; }
	async Task AddCommandAsync()
	{
		try
		{
			// Ignore action if busy
			if (IsBusy)
				return;

			// This is set before validation, so a second tap while an await is pending returns
			// early. The finally block clears it even when validation throws.
			IsBusy = true;

			Form.ValidateOrThrow();

			if (await authenticationService.EnsureIsAuthenticatedAsync())
			{
				await dataManagementService.RateBooking(new Models.RateBookingInputModel()
				{
					BookingId = Form.BookingId,
					RatingValue = Form.RatingValue.GetValueOrDefault(),
					Comment = Form.Comment	
			});



                // Show rating success
                await popupService.ShowPopupAsync<GenericMessagingViewModel>(Shell.Current, IStyleService.DefaultPopupOptions, new Dictionary<string, object?>
                {
                    [nameof(GenericMessagingViewModel.AnimationSource)] = "11887-ios-tick-burst.json",
                    [nameof(GenericMessagingViewModel.Title)] = "Rating Submitted!"
                });
            }
            else
			{
				var snackbar = CommunityToolkit.Maui.Alerts.Snackbar.Make($"Not logged in", visualOptions: StyleService.SnackbarWarning(), duration: TimeSpan.FromSeconds(2));
				await snackbar.Show();
			}

            // This runs after both the success branch and the not-logged-in branch, and passes
            // true as the popup result.
            await popupService.ClosePopupAsync(Shell.Current, true);
        }
        catch (ValidationException ex)
		{
			await HandleValidationException(ex);
		}
		catch (Exception ex)
		{
			await HandleException(ex, "", ErrorResources.Error, false);
		}
		finally
		{
			IsBusy = false;
		}
	}

    public IAsyncRelayCommand CloseCommand { get; }






	internal override Task OnAppearing()
	{
		return Task.CompletedTask;
	}

	internal override Task OnDisappearing()
	{
		return Task.CompletedTask;
	}

	public void ApplyQueryAttributes(IDictionary<string, object> query)
	{
		// The booking id must arrive under the "bookingId" key; rating and comment start empty.
		Form.BookingId = query.GetValue<int>("bookingId");
	}
}


public partial class NewRatingFormViewModel : FormValidation
{
	[ObservableProperty]
	[Required]
	public int bookingId;

	[ObservableProperty]
	[Required]
	public int? ratingValue;

	[ObservableProperty]
	[MaxLength(1000)]
	public string? comment;


	public NewRatingFormViewModel()
	{
		// This validates the blank form on construction, so errors exist before any input.
		ValidateAllProperties();
	}


}
