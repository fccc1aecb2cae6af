namespace PelriTia.Models;

/// <summary>
/// The profile fields to change; a null field is left as it is (the photo upload sends only
/// Image, as base64).
/// </summary>
public class UpdateUserModel
{
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string Email { get; set; }
    public string TelephoneNumber { get; set; }
    public string MobileNumber { get; set; }
    public string Image { get; set; }
}
