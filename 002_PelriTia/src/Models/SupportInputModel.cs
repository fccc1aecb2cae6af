/*
 * Holds a support enquiry's user id, contact details and message, with the enquiry type kept both
 * as text and as a HelpIssue value.
 */
namespace PelriTia.Models
{
    public class SupportInputModel
    {
        public string UserId { get; set; }
        public string EmailAddress { get; set; }
        public string EnquiryType { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string MobileNumber { get; set; }
        public string Message { get; set; }
        public HelpIssue EnquiryTypeCode { get; set; }
    }
}
