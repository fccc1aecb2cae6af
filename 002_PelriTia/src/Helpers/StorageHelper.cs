/*
 * Stores and reads app data in three places: SecureStorage for sensitive values, Preferences for
 * JSON, string, bool and round-trip date values, and MemoryPack files under the app data directory
 * for larger binary data. Preference writes made through SetPreference broadcast a
 * PreferenceChange<T> message on the default WeakReferenceMessenger, and failed reads report an
 * ExceptionMessage and remove the broken key. Keys that should expire are tracked in a JSON list
 * of DataKeyDateItem entries kept under a collection key. AddKeyToCollection registers them, and
 * the Expire/Remove methods later delete the matching preferences or files and write the pruned
 * list back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Messaging;
using MemoryPack;
using Microsoft.Maui.Storage;
using PelriTia.Services;
using static PelriTia.Models.WeakReferenceMessages;

namespace PelriTia.Helpers;

public static class StorageHelper
{
	public const string KEY_REGION = "Region";
	public const string KEY_REGIONS = "Regions";
	public const string KEY_CONFIG_LAST_UPDATED = "ConfigLastUpdated";
	public const string KEY_CONFIG_VERSION = "ConfigVersion";
	public const string KEY_ENVIRONMENT = "Environment";
	public const string KEY_COMPANY = "Company";
	public const string KEY_MY_TICKETS = "MyTickets";
	public const string KEY_NEWS_UPDATES = "newsUpdates";
	/// <summary>
	/// Scopes the region per environment: with environment "Dev" the key is "Region_Dev", so
	/// switching environment reads a different stored region.
	/// </summary>
	static string RegionEnvKey() => KEY_REGION + "_" + GetStringPreference(KEY_ENVIRONMENT);
	public static Models.RegionModel Region {
		get => GetPreference<Models.RegionModel>(RegionEnvKey());
		set => SetPreference(RegionEnvKey(), value);
	}


	/// <summary>
	/// Strings come back as stored; any other T is JSON-deserialized, and a missing or empty entry
	/// gives default. If reading or parsing throws, the exception is broadcast and the entry is
	/// removed, so the next read finds nothing instead of failing again.
	/// </summary>
	public static async Task<T> GetSecurely<T>(string key) where T : class
	{
		try
		{
			var data = await SecureStorage.Default.GetAsync(key) ?? null;

			if (typeof(T) == typeof(string))
				return await Task.FromResult(data as T);

			return await Task.FromResult(!string.IsNullOrEmpty(data) ? JsonSerializer.Deserialize<T>(data) : default);
		}
		catch (Exception ex)
		{
			WeakReferenceMessenger.Default.Send(new ExceptionMessage(ex));
			SecureStorage.Default.Remove(key);

			return default;
		}
	}

	/// <summary>
	/// Null deletes the entry. Strings are stored raw and other values as JSON, matching how
	/// GetSecurely reads them back.
	/// </summary>
	public static async Task SetSecurely<T>(string key, T? value) where T : class
	{
		if (value is null)
		{
			SecureStorage.Default.Remove(key);
			return;
		}

		var preferenceValue = typeof(T) == typeof(string) ? value as string ?? string.Empty : JsonSerializer.Serialize(value);

		await SecureStorage.Default.SetAsync(key, preferenceValue);
	}

	/// <summary>
	/// Every non-null value is JSON-serialized, and the change message is sent only after the
	/// write. Removing with null sends no message.
	/// </summary>
	public static void SetPreference<T>(string key, T? value) where T : class
	{
		if (value is null)
		{
			Preferences.Default.Remove(key);
			return;
		}

		var preferenceValue = JsonSerializer.Serialize(value);
		Preferences.Default.Set(key, preferenceValue);

		WeakReferenceMessenger.Default.Send(new PreferenceChange<T>(value));
	}

	/// <summary>
	/// The string case returns the stored text unparsed, which is an empty string when the key is
	/// absent. Other types go through JSON, with the same report-and-remove handling as GetSecurely
	/// on failure.
	/// </summary>
	public static T? GetPreference<T>(string key) where T : class
	{
		try
		{
			var preferenceValue = Preferences.Default.Get(key, string.Empty);

			// if we already have a string then don't bother deserializing it
			if (typeof(T) == typeof(string))
				return preferenceValue as T;

			return !string.IsNullOrEmpty(preferenceValue) ? JsonSerializer.Deserialize<T>(preferenceValue) : default;
		}
		catch (Exception ex)
		{
			WeakReferenceMessenger.Default.Send(new ExceptionMessage(ex));
			Preferences.Default.Remove(key);

			return default;
		}
	}

	public static void SetStringPreference(string key, string? value)
	{
		if (value is null)
		{
			Preferences.Default.Remove(key);
			return;
		}


		Preferences.Default.Set(key, value);
	}

	public static void SetBoolPreference(string key, bool? value)
	{
		if (value is null)
		{
			Preferences.Default.Remove(key);
			return;
		}


		Preferences.Default.Set(key, value.Value);
	}

	/// <summary>
	/// Gives false when the key has never been set.
	/// </summary>
	public static bool GetBoolPreference(string key)
	{
		return Preferences.Default.Get(key, false);
	}

	public static string? GetStringPreference(string key)
	{
		return Preferences.Default.Get(key, string.Empty);
	}

	public static void SetDateTimePreference(string key, DateTime? value)
	{
		if (value is null)
		{
			Preferences.Default.Remove(key);
			return;
		}

		// Use "O" for round-trip format that includes milliseconds and timezone info
		Preferences.Default.Set(key, value.Value.ToString("O"));
	}

	/// <summary>
	/// Only text written in the "O" format parses. RoundtripKind keeps the stored Kind (Utc, Local
	/// or Unspecified), and anything unparsable gives null.
	/// </summary>
	public static DateTime? GetDateTimePreference(string key)
	{
		var str = Preferences.Default.Get(key, string.Empty);

		if (string.IsNullOrEmpty(str))
			return null;

		// Parse using round-trip format
		if (DateTime.TryParseExact(str, "O", null, System.Globalization.DateTimeStyles.RoundtripKind, out var result))
			return result;

		return null;
	}

	public static bool PreferenceExists(string key)
	{
		return Preferences.Default.ContainsKey(key);
	}

	/// <summary>
	/// One tracked key. CreatedDate is the local time when the entry was made and drives
	/// ExpirePreferencesOlderThan, while ExpiryDate drives the two RemoveExpired methods. The
	/// parameterless constructor is the one available when the list is read back from JSON.
	/// </summary>
	class DataKeyDateItem
	{
		public DataKeyDateItem()
		{
		}

		public DataKeyDateItem(string key, DateTime expiry)
		{
			Key = key;
			CreatedDate = DateTime.Now;
			ExpiryDate = expiry;
		}

		public string Key { get; set; }

		public DateTime CreatedDate { get; set; }

		public DateTime ExpiryDate { get; set; }
	}

	public static void AddKeyToCollection(string storageKeyCollection, string storageKey, DateTime expiryDate)
	{
		// DistinctBy keeps the first entry per key. If the key is already tracked, the old entry
		// and its dates win and the new expiry is dropped.
		var dataKeyDateItem = new DataKeyDateItem(storageKey, expiryDate);

		var collectionItems = GetPreference<List<DataKeyDateItem>>(storageKeyCollection)?.Append(dataKeyDateItem) ?? [dataKeyDateItem];

		// Remove duplicates based on Key
		var distinctItems = collectionItems.DistinctBy(x => x.Key)
			.ToList();

		SetPreference(storageKeyCollection, distinctItems);
	}

	/// <summary>
	/// Removes every tracked preference created before the given date and saves the survivors.
	/// Iteration runs over the original list while itemsToKeep, a copy, is edited. Any exception is
	/// swallowed, and the method returns an already completed task.
	/// </summary>
	public static Task ExpirePreferencesOlderThan<T>(string storageKeyCollection, DateTime date) where T : class
	{
		try
		{
			var collectionItems = GetPreference<List<DataKeyDateItem>>(storageKeyCollection)?.DistinctBy(x => x.Key)
																								 .ToList() ?? [];

			var itemsToKeep = collectionItems.ToList();
			foreach (var item in collectionItems)
			{
				// Remove or expire the preference
				if (item?.CreatedDate is { } d && d < date)
				{
					Microsoft.Maui.Storage.Preferences.Remove(item.Key);

					itemsToKeep.Remove(item);
				}
			}


			SetPreference(storageKeyCollection, itemsToKeep.DistinctBy(x => x.Key)
														   .ToList());
		}
		catch (Exception ex)
		{
		}

		return Task.CompletedTask;
	}

	/// <summary>
	/// Same pruning as ExpirePreferencesOlderThan, but it compares ExpiryDate against the current
	/// local time.
	/// </summary>
	public static Task RemoveExpiredPreferences<T>(string storageKeyCollection) where T : class
	{
		try
		{
			var now = DateTime.Now;
			var collectionItems = GetPreference<List<DataKeyDateItem>>(storageKeyCollection)?
									  .DistinctBy(x => x.Key)
									  .ToList() ?? [];

			var itemsToKeep = collectionItems.ToList();

			foreach (var item in collectionItems)
			{
				if (item?.ExpiryDate is { } d && d < now)
				{
					Microsoft.Maui.Storage.Preferences.Remove(item.Key);

					itemsToKeep.Remove(item);
				}
			}

			SetPreference(storageKeyCollection, itemsToKeep.DistinctBy(x => x.Key)
														   .ToList());
		}
		catch (Exception ex)
		{
		}

		return Task.CompletedTask;
	}

	/// <summary>
	/// Walks backwards so RemoveAt does not shift entries that are still to be visited. The delete
	/// task is discarded rather than awaited before the list is saved.
	/// </summary>
	public static Task RemoveExpiredBinaryData<T>(string storageKeyCollection) where T : class
	{
		try
		{
			var now = DateTime.Now;
			var collectionItems = GetPreference<List<DataKeyDateItem>>(storageKeyCollection)?.DistinctBy(x => x.Key)
																							 .ToList() ?? [];

			for (int i = collectionItems.Count - 1; i >= 0; i--)
			{
				var item = collectionItems[i];
				if (item?.ExpiryDate is { } d && d < now)
				{
					_ = DeleteBinaryDataAsync(item.Key);

					collectionItems.RemoveAt(i);
				}
			}

			SetPreference(storageKeyCollection, collectionItems);
		}
		catch (Exception ex)
		{
		}

		return Task.CompletedTask;
	}

	public static Task RemoveBinaryDataItemAndKey<T>(string storageKeyCollection, string key) where T : class
	{
		try
		{
			// ToDictionary throws on duplicate keys. The catch then leaves both the file and the
			// list as they were, because nothing has been deleted yet.
			var collectionItems = GetPreference<List<DataKeyDateItem>>(storageKeyCollection)?.ToDictionary(x => x.Key) ?? [];

			_ = DeleteBinaryDataAsync(key);

			collectionItems.Remove(key);

			SetPreference(storageKeyCollection, collectionItems.Values.ToList());
		}
		catch (Exception ex)
		{
		}

		return Task.CompletedTask;
	}

	/// <summary>
	/// Prints to the console the byte size of the JSON, its gzip size and the Base64 length.
	/// </summary>
	public static void PrintSizes<T>(T obj, string label = "Data")
	{
		// Serialize to JSON
		var json = JsonSerializer.Serialize(obj);
		var jsonBytes = Encoding.UTF8.GetBytes(json);
		Console.WriteLine($"[{label}] JSON size: {jsonBytes.Length} bytes (~{jsonBytes.Length / 1024.0:F2} KB)");

		// Compress the JSON bytes
		using var ms = new MemoryStream();
		// leaveOpen is true so the memory stream stays usable. Disposing the gzip stream flushes
		// its output before ms.Length is read.
		using (var gzip = new System.IO.Compression.GZipStream(ms, System.IO.Compression.CompressionLevel.Optimal, true))
		{
			gzip.Write(jsonBytes, 0, jsonBytes.Length);
		}

		Console.WriteLine($"[{label}] Compressed size: {ms.Length} bytes (~{ms.Length / 1024.0:F2} KB)");

		// Convert to Base64
		var compressedStr = Convert.ToBase64String(ms.ToArray());
		Console.WriteLine($"Compressed Base64 size: {compressedStr.Length} chars (~{compressedStr.Length / 1024.0:F2} KB)");
	}

	public static string CompressStringToBase64(string str)
	{
		using var msInput = new MemoryStream(Encoding.UTF8.GetBytes(str));
		using var msOutput = new MemoryStream();
		// The gzip stream must be disposed before ToArray, so that its final block is written into
		// msOutput.
		using (var gzip = new System.IO.Compression.GZipStream(msOutput, System.IO.Compression.CompressionMode.Compress))
		{
			msInput.CopyTo(gzip);
		}

		return Convert.ToBase64String(msOutput.ToArray());
	}

	/// <summary>
	/// Reverses CompressStringToBase64. Convert.FromBase64String throws a FormatException on text
	/// that is not valid Base64.
	/// </summary>
	public static string DecompressBase64String(string base64)
	{
		using var msInput = new MemoryStream(Convert.FromBase64String(base64));
		using var msOutput = new MemoryStream();
		using (var gzip = new System.IO.Compression.GZipStream(msInput, System.IO.Compression.CompressionMode.Decompress))
		{
			gzip.CopyTo(msOutput);
		}

		return Encoding.UTF8.GetString(msOutput.ToArray());
	}

	/// <summary>
	/// A missing file or any read or deserialization error gives default, so callers cannot tell a
	/// failure from an absent file.
	/// </summary>
	public static async Task<T?> LoadBinaryDataAsync<T>(string filename)
	{
		try
		{
			var file = Path.Combine(FileSystem.AppDataDirectory, filename);
			if (!File.Exists(file))
				return default;

			using var fs = File.OpenRead(file);

			return await MemoryPackSerializer.DeserializeAsync<T>(fs);
		}
		catch (Exception ex)
		{
			return default;
		}
	}

	/// <summary>
	/// File.Create overwrites an existing file. Awaiting the faulted task in the catch rethrows the
	/// exception to the caller.
	/// </summary>
	public static async Task SaveBinaryDataAsync<T>(string filename, T data)
	{
		try
		{
			var file = Path.Combine(FileSystem.AppDataDirectory, filename);

			await using var fs = File.Create(file);
			await MemoryPackSerializer.SerializeAsync(fs, data);
		}
		catch (Exception ex)
		{
			await Task.FromException(ex);
		}
	}

	/// <summary>
	/// Has no awaits, so it runs and finishes synchronously. A missing file is ignored.
	/// </summary>
	public static async Task DeleteBinaryDataAsync(string filename)
	{
		var file = Path.Combine(FileSystem.AppDataDirectory, filename);

		if (File.Exists(file))
			File.Delete(file);
	}
}
