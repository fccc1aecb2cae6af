/*
 * Formats text for display: stop names and localities, line names, durations, distances, prices
 * and emails. It also turns route instruction text into a Direction value and pulls readable
 * messages out of JSON API error text. Most members are independent pure functions.
 * LocalityIndicatorOrBearing builds on GetStopFirstOrSecond, and ServiceDescriptions builds on
 * ConvertServiceDescription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using PelriTia.Models;

namespace PelriTia.Helpers;

public static class StringHelper
{
	/// <summary>
	/// The lazy quantifier ends each match at the first '&gt;', so "&lt;b&gt;hi&lt;/b&gt;" loses
	/// only the two tags.
	/// </summary>
	private static Regex _htmlRegex = new Regex("<.*?>");

	public const string ISO8601String = "yyyy-MM-dd'T'HH:mm:ss.fff'Z'";

	public static bool IsEmailValid(string input)
	{
		if (string.IsNullOrEmpty(input))
			return false;

		// The 250 ms timeout makes a slow match throw RegexMatchTimeoutException instead of
		// hanging. Domain labels must be 1 to 63 characters, starting and ending alphanumeric.
		return Regex.IsMatch(input, @"^[a-zA-Z0-9.!#$%&'*+\/=?^_`{|}~-]+@[a-zA-Z0-9](?:[a-zA-Z0-9-]{0,61}[a-zA-Z0-9])?(?:\.[a-zA-Z0-9](?:[a-zA-Z0-9-]{0,61}[a-zA-Z0-9])?)*$", RegexOptions.None, TimeSpan.FromMilliseconds(250));
	}

	/// <summary>
	/// Returns the first value that is not a placeholder such as "opp", "adj", dashes, "-&gt;" or
	/// any casing of "stop". ("opp", "Stand B") gives "Stand B". If both are rejected, the result
	/// is empty.
	/// </summary>
	public static string GetStopFirstOrSecond(string value1, string value2)
	{
		if (!string.IsNullOrEmpty(value1) && value1 != "o/s" && value1 != "adj" && value1 != "opp" && value1 != "---" && value1 != "--" && value1 != "on" && value1 != "nr" && value1 != "-" && value1 != " - " && value1 != " -- " && value1 != " --- " && !value1.Contains("->") && !(value1.ToLower() == "stop"))
			return value1;

		if (!string.IsNullOrEmpty(value2) && value2 != "o/s" && value2 != "adj" && value2 != "opp" && value2 != "---" && value2 != "--" && value2 != "on" && value2 != "nr" && value2 != "-" && value2 != " - " && value2 != " -- " && value2 != " --- " && !value2.Contains("->") && !(value2.ToLower() == "stop"))
			return value2;

		return string.Empty;
	}

	/// <summary>
	/// ("High St", "opp", "A") gives "High St (A)". A locality with no usable stop keeps a trailing
	/// space, as in "High St ". Without a locality, the bare stop text is returned.
	/// </summary>
	public static string LocalityIndicatorOrBearing(string locality, string indicator, string bearing = null)
	{
		var stop = GetStopFirstOrSecond(indicator, bearing);

		var entry = string.IsNullOrEmpty(stop) ? string.Empty : $"({stop})";

		if (!string.IsNullOrEmpty(locality))
			return $"{locality} {entry}";

		return stop;
	}

	/// <summary>
	/// "X1 | Express" gives "X1".
	/// </summary>
	public static string FriendlyLineName(string LineName)
	{
		if (string.IsNullOrEmpty(LineName))
			return string.Empty;

		return LineName.Split('|')
						.FirstOrDefault()
						.Trim();
	}

	public static string Name(string FirstName, string LastName)
	{
		return $"{FirstName} {LastName}";
	}

	/// <summary>
	/// Only inputs strictly shorter than charCount stay unchanged, so ("abcde", 5) gives
	/// "abcde...".
	/// </summary>
	public static string TrimWithEllipse(string input, int charCount)
	{
		if (input.Length < charCount)
			return input;

		return input.Substring(0, charCount) + "...";
	}

	public static string RemoveWhiteSpace(string input)
	{
		return Regex.Replace(input, @"\s+", "");
	}

	public static string RemoveTarget_Blank(this string v)
	{
		return v.Replace("target=\"_blank\"", "");
	}

	/// <summary>
	/// Text containing '{' is tried as JSON. The joined modelState values win, then message, then
	/// error_description. If parsing fails or no field is set, the original text is returned.
	/// </summary>
	public static string ExtractJsonApiWebExceptionMessage(this string exceptionMessage, string defaultMessage)
	{
		if (exceptionMessage is null)
			return defaultMessage;

		if (exceptionMessage.Contains("{"))
		{
			try
			{
				// try to parse the error message
				var modelState = JsonSerializer.Deserialize<NextStopErrorMessage>(exceptionMessage);
				var errors = modelState?.modelState;
				var message = modelState?.message;
				var error_description = modelState?.error_description;

				if (errors != null)
				{
					var msg = string.Join("\n", errors.Select(x => x.Value));

					if (!string.IsNullOrEmpty(msg))
						return msg;
				}

				if (!string.IsNullOrEmpty(message))
					return message;

				if (!string.IsNullOrEmpty(error_description))
					return error_description;
			}
			catch (Exception ex)
			{
			}
		}

		return exceptionMessage;
	}

	/// <summary>
	/// A non-zero hours component returns the clock time now plus the duration as "HH:mm".
	/// Otherwise -5m30s gives Minutes -5, so "-5 mins ago" becomes "5 mins ago" once minus signs
	/// are stripped. A zero duration gives an empty string.
	/// </summary>
	public static string FormatDuration(TimeSpan duration)
	{
		var hours = duration.Hours;
		var minutes = duration.Minutes;
		var seconds = duration.Seconds;

		var parts = new List<string>();

		if (hours != 0)
		{
			var time = DateTime.Now.Add(duration);

			return time.ToString("HH:mm");
		}

		if (minutes != 0)
			parts.Add($"{minutes} mins");

		if (minutes == 0 && seconds != 0)
			parts.Add($"{seconds} secs");

		if (duration.TotalMilliseconds < 0)
			parts.Add("ago");

		return string.Join(" ", parts)
						.Replace("-", "");
	}

	/// <summary>
	/// Units containing "km" in any case pick kilometres. Values other than exactly 1 are rounded
	/// up: 2.1 gives "3 kilometres away".
	/// </summary>
	public static string DistanceToShortString(decimal travelDistance, string distanceInUnits)
	{
		if (distanceInUnits.ToLower()
						.Contains("km"))
		{
			if (travelDistance == 1)
				return "1 kilometre away";

			return $"{Math.Ceiling(travelDistance)} kilometres away";
		}

		if (travelDistance == 1)
			return "1 mile away";

		return $"{Math.Ceiling(travelDistance)} miles away";
	}

	/// <summary>
	/// Only a count of exactly 1 stays singular. Null counts as plural.
	/// </summary>
	public static string ToPlural(string input, float? count)
	{
		return count == 1 ? input : $"{input}s";
	}

	/// <summary>
	/// "(Mon-Fri)" gives ["Mon", "Fri"]. Parts are not trimmed individually, so "(Mon - Fri)" gives
	/// "Mon " and " Fri".
	/// </summary>
	public static List<string>? ServiceDescriptions(string input)
	{
		if (string.IsNullOrEmpty(input))
			return null;

		var list = new List<string>();
		var results = ConvertServiceDescription(input);

		list.AddRange(results.ToList());

		return list;
	}

	private static string[] ConvertServiceDescription(string input)
	{
		return input.Replace("(", "")
						.Replace(")", "")
						.Trim()
						.Split("-");
	}

	public static string StripHtml(string source)
	{
		return _htmlRegex.Replace(source, string.Empty);
	}

	public enum Direction
	{
		DepartStart,
		Roundabout,
		RoadNameChange,
		BearRight,
		TurnRight,
		BearLeft,
		TurnLeft,
		ArriveFinish,
		KeepStraight
	}

	/// <summary>
	/// Order matters: the slight/bear checks come before the plain "right" and "left" checks, so
	/// "Bear left onto A1" gives BearLeft and not TurnLeft. Unmatched text falls back to
	/// KeepStraight.
	/// </summary>
	public static Direction GetDirection(string instruction)
	{
		instruction = instruction.ToLower();

		if (instruction.Contains("start"))
			return Direction.DepartStart;
		if (instruction.Contains("roundabout"))
			return Direction.Roundabout;
		if (instruction.Contains("change name"))
			return Direction.RoadNameChange;
		if (instruction.Contains("slight right") || instruction.Contains("bear right"))
			return Direction.BearRight;
		if (instruction.Contains("right"))
			return Direction.TurnRight;
		if (instruction.Contains("slight left") || instruction.Contains("bear left"))
			return Direction.BearLeft;
		if (instruction.Contains("left"))
			return Direction.TurnLeft;
		if (instruction.Contains("finish"))
			return Direction.ArriveFinish;

		return Direction.KeepStraight;
	}

	/// <summary>
	/// Null becomes 0. "N" adds culture group separators and two decimals, so 1234.5 gives
	/// "£1,234.50" under an English culture.
	/// </summary>
	public static string ToCurrency(decimal? input)
	{
		if (input is null)
			input = new decimal();

		return $"£{string.Format("{0:N}", input)}";
	}

	public static string PriceToGBP(this decimal? input)
	{
		if (input is null)
			input = new decimal();

		return PriceToGBP(input.Value);
	}


	/// <summary>
	/// Unlike ToCurrency, there is no grouping: 1234.5 gives "£1234.50".
	/// </summary>
	public static string PriceToGBP(this decimal input)
	{
		return "£" + input.ToString("0.00");
	}
}
