/*
 * User profile models, plus terms agreement status and marketing preference flags. HasBasicInfo
 * decides whether a profile counts as filled in.
 */
using System;

namespace PelriTia.Models;

public class UsernameModel
{
    public string Username { get; set; }
}

public class UserModel : UsernameModel, IUserModel
{
    public string Id { get; set; }
    public string Email { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string Image { get; set; }
    public string TelephoneNumber { get; set; }
    public string MobileNumber { get; set; }
    public DateTime? DateOfBirth { get; set; }

    /// <summary>
    /// Null and empty strings both count as no image.
    /// </summary>
    public bool HasImage => !string.IsNullOrEmpty(Image);

    /// <summary>
    /// With hasImage false the image check is skipped; first name, last name and email must always
    /// be non-empty.
    /// </summary>
    public bool HasBasicInfo(bool hasImage = true)
    {
        return (!hasImage || HasImage)
               && !string.IsNullOrEmpty(FirstName)
               && !string.IsNullOrEmpty(LastName)
               && !string.IsNullOrEmpty(Email);

    }
}

[Obsolete("All telephone numbers are now strings")]
public class PhoneNumberModel
{
    public string Number { get; set; }
    public string ISOAlpha2 { get; set; }
    public override string ToString()
    {
        // Concatenates with no separator, e.g. ISOAlpha2 "GB" and Number "123" give "GB123".
        return ISOAlpha2 + Number;
    }
}

public class TermsStatusResponse
{
    public bool Agreed { get; set; }
    public DateTime Date { get; set; }
    public string Url { get; set; }
}

public class MarketingPreferencesModel
{
    public bool Over16 { get; set; }
    public bool News { get; set; }
    public bool Promotions { get; set; }
}
