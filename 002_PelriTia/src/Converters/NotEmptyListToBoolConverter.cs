using CommunityToolkit.Maui.Converters;

namespace PelriTia.Converters;

/// <summary>
/// True for a list with at least one item; null gives false. The toolkit's converter, under the
/// name the views look up.
/// </summary>
public class NotEmptyListToBoolConverter : IsListNotNullOrEmptyConverter
{
}
