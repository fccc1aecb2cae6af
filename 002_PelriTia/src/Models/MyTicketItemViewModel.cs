/*
 * Wraps a purchased ticket model with display-ready flags: status checks, the activation-date
 * state and a list of trips. Convert copies each field from a plain model and builds trips from
 * the ones that have not yet expired. TripsTruncated orders active trips first, then by start
 * date. It caps the list at tripLimit while TruncateTrips is true. Changing TruncateTrips through
 * the generated property raises a change notification for TripsTruncated.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using SkiaSharp;
using SkiaSharp.Extended.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;


namespace PelriTia.Models;

[ObservableObject]
public partial class MyTicketItemViewModel : MyTicketItemModel
{

	public List<PaymentOrderDetailTripViewModel> Trips { get; set; } = new();



	public bool HasActivationsRemaining => this.Activations.ActivationsRemaining > 0;

	public bool IsMultiTrip => this.Activations.Total > 1;

	public bool IsActive => this.Status == TicketStatus.Active;

	public bool IsPending => this.Status == TicketStatus.Pending;

	public bool IsPaused => this.Status == TicketStatus.Paused;

	public bool IsPurchased => this.Status == TicketStatus.Purchased;

	public bool IsExpired => this.Status == TicketStatus.Expired;

	/// <summary>
	/// Compares against local time, so this is true only for purchases made in the last three
	/// minutes.
	/// </summary>
	public bool IsRecent => this.PurchasedDate > DateTime.Now.AddMinutes(-3);

	/// <summary>
	/// Checks run in order. A null ActivationAfterDate means there is no date gate. An unpaid
	/// direct-debit ticket gives NotPaidNotInDate before the date and PaymentError on or after it.
	/// Otherwise a ticket before the date gives PaidNotInDate. Example: a paid ticket with the date
	/// on the 10th, checked on the 9th, gives PaidNotInDate.
	/// </summary>
	public DateCanActivateState DateCanActivateState
	{
		get
		{
			if (this.ActivationAfterDate is null)
				return DateCanActivateState.OK;

			if (this.Ticket.Fare.Type == TicketFareType.DirectDebit && this.Paid != true)
			{
				if (DateTime.Now.Date < this.ActivationAfterDate)
					return DateCanActivateState.NotPaidNotInDate;

				return DateCanActivateState.PaymentError;
			}

			if (DateTime.Now.Date < this.ActivationAfterDate)
				return DateCanActivateState.PaidNotInDate;

			return DateCanActivateState.OK;
		}
	}

	[ObservableProperty]
	[NotifyPropertyChangedFor(nameof(TripsTruncated))]
	private bool truncateTrips = true;

	private int tripLimit = 4;


	public List<PaymentOrderDetailTripViewModel> TripsTruncated => Trips.OrderByDescending(x => x.IsActive).ThenBy(x => x.StartDate).Take(TripsTruncatedLimit).ToList();
	/// <summary>
	/// Example: with 6 trips and truncation on, the limit is 4; with truncation off it is 6; with 3
	/// trips it is 3 either way.
	/// </summary>
	public int TripsTruncatedLimit => Trips.Count < tripLimit || !TruncateTrips ? Trips.Count : tripLimit;


	/// <summary>
	/// With exactly 4 trips nothing is cut, so no toggle is shown.
	/// </summary>
	public bool ShowTruncateTripsToggle => Trips.Count > tripLimit;

	internal static MyTicketItemViewModel Convert(MyTicketItemModel x)
	{
		var view = new MyTicketItemViewModel()
		{
			Ticket = x.Ticket,
			Id = x.Id,
			Activated = x.Activated,
			ActivatedDate = x.ActivatedDate,
			ActivationAfterDate = x.ActivationAfterDate,
			TicketCode = x.TicketCode,
			PurchasedDate = x.PurchasedDate,
			Activations = x.Activations,
			IsTraveller = x.IsTraveller,
			Traveller = x.Traveller,
			Paused = x.Paused,
			MustActivateBefore = x.MustActivateBefore,
			Cancelled = x.Cancelled,
			Status = x.Status,
			Paid = x.Paid,
			BusPassId = x.BusPassId
		};
		// Trips whose ExpiryDate has already passed are dropped, and a null Trips gives an empty
		// list. Each trip references the source model x, not the new view.
		view.Trips = x.Trips?.Where(e => e.ExpiryDate >= DateTime.Now).Select(t => PaymentOrderDetailTripViewModel.Convert(t, x)).ToList() ?? new();
		return view;
	}
}
