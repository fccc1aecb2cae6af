/*
 * Enumerates the two app types, BH and NS.
 */
namespace PelriTia.Views;

public enum AppType
{
    BH,
    NS
}
