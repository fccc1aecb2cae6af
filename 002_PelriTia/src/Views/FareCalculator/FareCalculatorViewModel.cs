/*
 * Validates the fare form, queries fares through the calculator service, then opens the results
 * route, whose view model reads the outcome back from that service.
 */
using System.ComponentModel.DataAnnotations;
using CommunityToolkit.Mvvm.Input;
using PelriTia.Models;
using PelriTia.Resources.StringResources;
using PelriTia.Services;

namespace PelriTia.Views.FareCalculator;

public class FareCalculatorViewModel(IServiceProvider serviceProvider, IFareCalculatorService _calculatorService) : BaseFareChartFormViewModel(serviceProvider, _calculatorService)
{
	IFareCalculatorService calculatorService = _calculatorService;

	internal override async Task ProceedCommandAsync()
	{
		try
		{
			if (IsBusy)
				return;

			IsBusy = true;

			// A bad form throws ValidationException here, so neither the query nor the navigation
			// runs.
			Form.ValidateOrThrow();

			// Perform the query
			await calculatorService.QueryFaresAsync(Form);

			// Navigate to results page
			await navigationService.GoToAsync("FareCalculator_Results", true);
		}
		catch (ValidationException ex)
		{
			this.HandleValidationException(ex);
		}
		catch (Exception ex)
		{
			this.HandleException(ex, "", ErrorResources.Error, false);
		}
		finally
		{
			IsBusy = false;
		}
	}

	internal override async Task OnAppearing()
	{
		// Initialize dropdowns on page load
		_ = Task.Run(() =>
		{
			GetFareZones();
			GetPassengerOptions();
		});
	}
}
