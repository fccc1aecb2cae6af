// Stands in for CommunityToolkit.Maui: ToObservableCollection.
using System.Collections.ObjectModel;

namespace CommunityToolkit.Maui.Core.Extensions;

public static class ObservableCollectionExtensions
{
	public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> source) => new(source);
}
