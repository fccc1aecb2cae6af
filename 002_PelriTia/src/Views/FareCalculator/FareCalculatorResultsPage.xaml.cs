/*
 * Shows fare results by binding the page to a view model that stores nothing itself and reads the
 * results and the submitted form from the calculator service each time they are accessed.
 */
using System.ComponentModel.DataAnnotations;
using PelriTia.Models;
using PelriTia.Services;
using CommunityToolkit.Mvvm.Input;

namespace PelriTia.Views.FareCalculator;

public partial class FareCalculatorResultsPage : ContentPage
{
	public FareCalculatorResultsPage(FareCalculatorResultsViewModel vm)
	{
		InitializeComponent();
		BindingContext = vm;
	}
}

public class FareCalculatorResultsViewModel(IServiceProvider serviceProvider, IFareCalculatorService calculatorService) : BaseViewModel(serviceProvider)
{
	/// <summary>
	/// The fares and the form of the last QueryFaresAsync, which ran before the navigation here.
	/// </summary>
	public BookingTimesResp? SearchFaresResults => calculatorService.SearchFaresResults;
	public QueryTimesFormViewModel? SubmittedForm => calculatorService.SubmittedForm;

	/// <summary>
	/// Nothing is loaded here; the bound values come only from what the service already holds.
	/// </summary>
	internal override Task OnAppearing()
	{
		return Task.CompletedTask;
	}

	internal override Task OnDisappearing()
	{
		return Task.CompletedTask;
	}
}
