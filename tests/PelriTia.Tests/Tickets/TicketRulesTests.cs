/*
 * Unit tests of three ticket rules, with no phone or server: GroupByPurchaseDate's groups,
 * TicketDataTemplateSelector's card per status, and MyTicketItemViewModel's DateCanActivateState.
 * Ticket builds one view model whose defaults, a purchased and paid default-fare ticket bought now
 * with no activation date, each test changes in one or two places.
 */
using PelriTia.Models;
using PelriTia.TemplateSelectors;
using PelriTia.Views.Tickets;
using Xunit;
using Group = CommunityToolkit.Mvvm.Collections.ObservableGroup<string, PelriTia.Models.MyTicketItemViewModel>;

namespace PelriTia.Tests.Tickets;

/// <summary>The rules My tickets rests on: how tickets are grouped, which card each status gets, and when one can be activated.</summary>
public class TicketRulesTests
{
    static MyTicketItemViewModel Ticket(TicketStatus status = TicketStatus.Purchased, DateTime? purchased = null, TicketFareType fare = TicketFareType.Default, bool? paid = true, DateTime? activateAfter = null) => new()
    {
        Status = status,
        PurchasedDate = purchased ?? DateTime.Now,
        Paid = paid,
        ActivationAfterDate = activateAfter,
        Ticket = new OrderTicketDetail { Fare = new TicketFareItemBasicModel { Type = fare } }
    };

    [Fact]
    public void Tickets_bought_in_the_last_three_minutes_are_grouped_apart_the_rest_by_month()
    {
        // Two tickets from the last two minutes and three from two earlier months, given out of
        // order.
        var groups = new[]
        {
            Ticket(purchased: DateTime.Now.AddMinutes(-1)),
            Ticket(purchased: new DateTime(2024, 3, 5)),
            Ticket(purchased: DateTime.Now.AddMinutes(-2)),
            Ticket(purchased: new DateTime(2024, 3, 20)),
            Ticket(purchased: new DateTime(2024, 1, 9))
        }.GroupByPurchaseDate();

        // The recent group comes first, then the months newest first, holding 2, 2 and 1 tickets.
        Assert.Equal(new[] { "Purchased just now", "March 2024", "January 2024" }, groups.Select((Group g) => g.Key));
        Assert.Equal(new[] { 2, 2, 1 }, groups.Select((Group g) => g.Count));
    }

    [Fact]
    public void Each_status_gets_its_card_and_any_other_the_unknown_one()
    {
        // Distinct template instances, so Assert.Same tells them apart.
        var selector = new TicketDataTemplateSelector
        {
            ActiveTemplate = new(), InactiveTemplate = new(), PendingTemplate = new(), PausedTemplate = new(), ExpiredTemplate = new(), UnknownTemplate = new()
        };
        DataTemplate For(TicketStatus status) => selector.SelectTemplate(Ticket(status), null);

        Assert.Same(selector.ActiveTemplate, For(TicketStatus.Active));
        // A purchased ticket not yet activated gets the inactive card.
        Assert.Same(selector.InactiveTemplate, For(TicketStatus.Purchased));
        Assert.Same(selector.PendingTemplate, For(TicketStatus.Pending));
        Assert.Same(selector.PausedTemplate, For(TicketStatus.Paused));
        Assert.Same(selector.ExpiredTemplate, For(TicketStatus.Expired));
        Assert.Same(selector.UnknownTemplate, For(TicketStatus.Cancelled));
    }

    [Fact]
    public void A_ticket_can_be_activated_from_its_date_and_a_direct_debit_one_only_once_paid()
    {
        var tomorrow = DateTime.Today.AddDays(1);
        Assert.Equal(DateCanActivateState.OK, Ticket().DateCanActivateState);
        // An activation date of today already allows activation.
        Assert.Equal(DateCanActivateState.OK, Ticket(activateAfter: DateTime.Today).DateCanActivateState);
        Assert.Equal(DateCanActivateState.PaidNotInDate, Ticket(activateAfter: tomorrow).DateCanActivateState);
        // A direct debit ticket with no payment result and a future date is both unpaid and out of
        // date.
        Assert.Equal(DateCanActivateState.NotPaidNotInDate, Ticket(fare: TicketFareType.DirectDebit, paid: null, activateAfter: tomorrow).DateCanActivateState);
        // Today's date passes, but a failed direct debit payment still blocks activation.
        Assert.Equal(DateCanActivateState.PaymentError, Ticket(fare: TicketFareType.DirectDebit, paid: false, activateAfter: DateTime.Today).DateCanActivateState);
        Assert.Equal(DateCanActivateState.OK, Ticket(fare: TicketFareType.DirectDebit, paid: true, activateAfter: DateTime.Today).DateCanActivateState);
    }
}
