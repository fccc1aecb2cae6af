/*
 * Payment switch contract with paired block and unblock calls.
 */
namespace PelriTia.Services;

public interface INFCService
{
    void BlockPayment();
    void UnblockPayment();
}
