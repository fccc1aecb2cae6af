using System.Text.Json.Serialization;

namespace PelriTia.Models
{
    /// <summary>
    /// Define the shape of the data
    /// How we will handle the shape of the data
    /// </summary>
    public enum OptionType
    {
        /// <summary>
        /// No string converter, so any JSON use is by number; add members only at the end.
        /// </summary>
        Standard, // ValueType: string, e.g. lookup id.
        MinMax, // ValueType: MinMax int
        String,
        Bool,
        MultipleFields // ValueType: Custom to what you want to do
    }
}
