namespace PelriTia.Helpers;

public static class DictionaryHelper
{
	/// <summary>
	/// The value under key as T, or default when the key is missing or holds another type.
	/// </summary>
	public static T GetValue<T>(this IDictionary<string, object> dictionary, string key)
		=> dictionary.TryGetValue(key, out var value) && value is T result ? result : default;
}
