/*
 * Pairs a language string with the destination text for that language.
 */
using MemoryPack;

namespace MibeNo;

[MemoryPackable]
public partial class LanguageDestinationModel
{
	public string Language { get; set; }
	public string Destination { get; set; }
}
