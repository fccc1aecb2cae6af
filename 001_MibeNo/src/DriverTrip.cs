/*
 * Pairs one service with one departure; Convert only sets the two.
 */
namespace MibeNo;

public class DriverTrip
{
    public ServiceItem Service { get; set; }
    public DepartureItem Departure { get; set; }

    public static DriverTrip Convert(ServiceItem s, DepartureItem d) => new() { Service = s, Departure = d };
}
