/*
 * Holds the person a ticket is held for, identified by a string Id.
 */
namespace PelriTia.Models
{
	public class Traveller
	{
		public string Id { get; set; }
		public string Email { get; set; }
		public string FirstName { get; set; }
		public string LastName { get; set; }
	}
}
