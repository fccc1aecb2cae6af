namespace PelriTia.Models;

/// <summary>
/// Represents a user in the pelritia
/// </summary>
public interface IUserModel
{
	/// <summary>
	/// The user's email address
	/// </summary>
	string Email { get; set; }
	
	/// <summary>
	/// Unique identifier for the user
	/// </summary>
	string Id { get; set; }
	
	/// <summary>
	/// Profile image information as a JSON string
	/// </summary>
	string Image { get; set; }
	
	/// <summary>
	/// User's first name
	/// </summary>
	string FirstName { get; set; }
	
	/// <summary>
	/// User's last name
	/// </summary>
	string LastName { get; set; }
}
