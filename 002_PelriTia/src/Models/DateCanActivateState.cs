/*
 * Results of a date-and-payment activation check: OK or one of three failures, by name.
 */
using System.Text.Json.Serialization;
namespace PelriTia.Models;

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum DateCanActivateState
{
    OK,
    PaymentError,
    NotPaidNotInDate,
    PaidNotInDate
}
