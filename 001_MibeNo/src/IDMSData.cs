/*
 * Declares the queries DMSData answers: trip lookups by time window or by ticket machine and
 * route, service listings, line-id summaries and a data-presence check.
 */
using System;
using System.Collections.Generic;

namespace MibeNo
{
    public interface IDMSData
    {
        List<DriverTrip> FindTrip(string machineCode, int bushubRouteRef, int? journeyDepartureId, string journeyCode);

        List<DriverTrip> GetEarlierJourneys(System.DateTime date, int take = 1);

        List<DriverTrip> GetJourneysAsync(DateTime? start = null, DateTime? end = null);

        List<DriverTrip> GetLaterJourneys(DateTime date, int take = 1);

        List<ServiceItem> GetServices(DateTime? start = null, DateTime? end = null);

        ServiceItem GetService(string tmc);

        ServiceItem GetService(TicketMachine tmc);

        List<int> LineIds();

        List<Tuple<int, DateTime>> LineIdUpdates();

        bool HasData();
    }
}
