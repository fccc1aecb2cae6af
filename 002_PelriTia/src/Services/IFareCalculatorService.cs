namespace PelriTia.Services;

/// <summary>
/// The fare chart queries, for the fare calculator pages.
/// </summary>
public interface IFareCalculatorService : IFareChartService
{
}
