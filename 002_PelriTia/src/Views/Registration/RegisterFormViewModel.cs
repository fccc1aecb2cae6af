/*
 * Holds the registration form's fields as observable properties, each carrying data-annotation
 * rules: a 6 to 100 character password, a confirmation tied to Password, a terms flag that must be
 * true, two-character minimum names and an email-format username.
 */
using System.ComponentModel.DataAnnotations;
using CommunityToolkit.Mvvm.ComponentModel;
using PelriTia.Models;

namespace PelriTia.Views.Registration;

public partial class RegisterFormViewModel : FormValidation
{
    [ObservableProperty]
    [Required]
    [StringLength(100, MinimumLength = 6)]
    private string password;

    [ObservableProperty]
    [Required]
    [CompareWith(nameof(Password))]
    private string confirmPassword;

    [ObservableProperty]
    [Required]
    [ValidIf(true, ErrorMessage = "You must agree to our terms and conditions.")]
    private bool terms;

    [ObservableProperty]
    [Required]
    [MinLength(2)]
    private string firstname;

    [ObservableProperty]
    [Required]
    [MinLength(2)]
    private string lastname;

    [ObservableProperty]
    [Required]
    [EmailAddress]
    public string username;

    public RegisterFormViewModel()
    {
        // Validation runs over every annotated field as soon as the form is built, so an untouched
        // form already reports its Required and length failures before any input.
        ValidateAllProperties();
    }
}
