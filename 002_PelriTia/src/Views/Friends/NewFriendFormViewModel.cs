/*
 * Holds the add-friend form fields. Each field is required, names need at least two characters,
 * and the email must be address-formatted. The constructor validates every field at once.
 */
using System.ComponentModel.DataAnnotations;
using CommunityToolkit.Mvvm.ComponentModel;
using PelriTia.Models;

namespace PelriTia.Views.Friends;

public partial class NewFriendFormViewModel : FormValidation
{
    [ObservableProperty]
    [Required]
    [MinLength(2)]
    public string firstName;

    [ObservableProperty]
    [Required]
    [MinLength(2)]
    public string lastName;
    
    [ObservableProperty]
    [Required]
    [EmailAddress]
    public string emailAddress;

    public NewFriendFormViewModel()
    {
        ValidateAllProperties();
    }
}
