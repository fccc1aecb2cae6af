/*
 * Carries three plain settable strings: a name, an email address and a message.
 */
namespace PelriTia.Models
{
    public class ContactInputModel
    {
        public string Name { get; set; }
        public string Email { get; set; }
        public string Message { get; set; }
    }
}
