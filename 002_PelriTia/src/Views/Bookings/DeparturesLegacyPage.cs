namespace PelriTia.Views.Bookings;

/// <summary>
/// Departures of the line/stop search: the same page with the legacy view model.
/// </summary>
public class DeparturesLegacyPage(DeparturesLegacyViewModel vm) : DeparturesPage(vm)
{
}
