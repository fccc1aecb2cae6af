/*
 * Formats stop names from locality, indicator and bearing text, and holds a timestamp pattern.
 */
using System;

namespace MibeNo
{
    public static class StringHelper
    {
        /// <summary>
        /// The quotes make T and Z literal, so the text ends in Z whatever the DateTime's kind.
        /// </summary>
        public const string ISO8601String = "yyyy-MM-dd'T'HH:mm:ss.fff'Z'";

        /// <summary>
        /// Returns the first value that is not a placeholder such as "opp", "-" or anything
        /// containing "-&gt;"; only "stop" is matched case-insensitively. For ("opp", "NE") the
        /// result is "NE", and it is empty if both are placeholders.
        /// </summary>
        public static string GetStopFirstOrSecond(string value1, string value2)
        {
            if (!string.IsNullOrEmpty(value1) && value1 != "o/s" && value1 != "adj" && value1 != "opp" && value1 != "---" && value1 != "--" && value1 != "on" && value1 != "nr" && value1 != "-" && value1 != " - " && value1 != " -- " && value1 != " --- " && !value1.Contains("->") && value1.ToLower() != "stop")
                return value1;

            if (!string.IsNullOrEmpty(value2) && !string.IsNullOrEmpty(value2) && value2 != "o/s" && value2 != "adj" && value2 != "opp" && value2 != "---" && value2 != "--" && value2 != "on" && value2 != "nr" && value2 != "-" && value2 != " - " && value2 != " -- " && value2 != " --- " && !value2.Contains("->") && value2.ToLower() != "stop")
                return value2;

            return string.Empty;
        }

        /// <summary>
        /// For ("High St", "opp", "NE") this gives "High St (NE)". Without a locality the indicator
        /// is returned unbracketed, and Trim drops the trailing space when there is no indicator.
        /// </summary>
        public static string LocalityIndicatorOrBearing(string locality, string indicator, string bearing)
        {
            string ind = GetStopFirstOrSecond(indicator, bearing);
            string indBrackets = string.IsNullOrEmpty(ind) ? string.Empty : $"({ind})";
            string stopid = !string.IsNullOrEmpty(locality) ? $"{locality} {indBrackets}" : ind;
            return stopid.Trim();
        }
    }
}
