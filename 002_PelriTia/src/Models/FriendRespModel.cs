
/*
 * Models friend data: FriendResponseModel adds nothing to BasicObjectList<FriendEntity>, each
 * FriendEntity links two contacts, User and Friend, under an integer Id, and NewFriendInputModel
 * carries the names and email used to add one.
 */
namespace PelriTia.Models
{
    public class FriendResponseModel: BasicObjectList<FriendEntity>
    {
	}

    public class FriendEntity
	{
		public int Id { get; set; }

		public ContactEntity User { get; set; }
		public ContactEntity Friend { get; set; }
    }
    public class ContactEntity
	{
		public string Id { get; set; }
		public string FirstName { get; set; }
		public string LastName { get; set; }
		public string EmailAddress { get; set; }
		public string PhoneNumber { get; set; }
		public string Image { get; set; }
    }
    public class NewFriendInputModel
	{
		public string FirstName { get; set; }
		public string LastName { get; set; }
		public string EmailAddress { get; set; }
    }
}
