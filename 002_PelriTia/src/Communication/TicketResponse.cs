/*
 * Models the JSON reply to a ticket request for System.Text.Json. The reply holds a success flag
 * and a TicketData payload. The attributes bind each property to its exact JSON key, including the
 * capitalised keys inside the payload.
 */
using System.Text.Json.Serialization;
namespace PelriTia.Communication
{
    public class TicketResponse
    {
        [JsonPropertyName("data")]
        public TicketData Data { get; set; }
        /// <summary>
        /// If the key is absent, deserialization leaves this at false.
        /// </summary>
        [JsonPropertyName("success")]
        public bool Success { get; set; }
    }
    public class TicketData
    {
        [JsonPropertyName("Id")]
        public string Id { get; set; }
        [JsonPropertyName("PassengerName")]
        public string PassengerName { get; set; }
        [JsonPropertyName("DriverName")]
        public string DriverName { get; set; }
        [JsonPropertyName("CommandeId")]
        public string CommandeId { get; set; }
        /// <summary>
        /// Only the three totals are read as JSON numbers. The tip, percentage, base and computed
        /// amounts below are kept as strings, so any arithmetic on them needs parsing first.
        /// </summary>
        [JsonPropertyName("TotalHT")]
        public double TotalHT { get; set; }
        [JsonPropertyName("TotalTVA")]
        public double TotalTVA { get; set; }
        [JsonPropertyName("TotalTTC")]
        public double TotalTTC { get; set; }
        [JsonPropertyName("Email")]
        public string Email { get; set; }
        [JsonPropertyName("Tip")]
        public string Tip { get; set; }
        [JsonPropertyName("UpdatedAt")]
        public string UpdatedAt { get; set; }
        [JsonPropertyName("PercentTip")]
        public string PercentTip { get; set; }
        [JsonPropertyName("TipTVA")]
        public string TipTVA { get; set; }
        [JsonPropertyName("BaseTTC")]
        public string BaseTTC { get; set; }
        /// <summary>
        /// This is the only property declared nullable, so readers should expect null here.
        /// </summary>
        [JsonPropertyName("MontantApresDesactivation")]
        public string? MontantApresDesactivation { get; set; }
        [JsonPropertyName("MontantTotalCalcule")]
        public string MontantTotalCalcule { get; set; }
    }
}
