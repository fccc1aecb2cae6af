using System.Text.Json.Serialization;
using MemoryPack;

namespace MibeNo;

[MemoryPackable]
public partial class TicketMachine
{
    /// <summary>
    /// May hold several codes separated by commas, e.g. "12,12A".
    /// </summary>
    public string Code { get; set; }

    /// <summary>
    /// The single codes in Code, split on commas as the app splits it.
    /// </summary>
    [MemoryPackIgnore, JsonIgnore]
    public string[] Strings => Code.Split(',');
}
