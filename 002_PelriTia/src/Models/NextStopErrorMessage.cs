/*
 * Holds an error reply with a message, a description and keyed model-state strings.
 */
namespace PelriTia.Models
{
    internal class NextStopErrorMessage
    {
        public string message { get; set; }
        public string error_description { get; set; }
        public Dictionary<string, string> modelState { get; set; }
    }
}
