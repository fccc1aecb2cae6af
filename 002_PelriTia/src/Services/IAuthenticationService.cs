/*
 * Holds the signed-in user and the login state, and exposes sign-in, registration, password and
 * profile operations, most of which match IAPIService calls of similar names. SignOutCommand lets
 * a view bind sign-out directly, beside the awaitable SignoutAsync.
 */
using CommunityToolkit.Mvvm.Input;
using PelriTia.Models;

namespace PelriTia.Services
{
    public interface IAuthenticationService
    {
        IAsyncRelayCommand SignOutCommand { get; }
        UserModel User { get; set; }

        bool IsLoggedIn { get; set; }
        Task<bool> IsLoggedInAsync();

        Task<bool> ForgotPassword(ForgotPasswordInputModel input);
        Task<UserModel> GetUser();
        Task<JWT> Login(LoginUserPassInputModel loginUserPass);
        Task<JWT> LoginMSAL(string token);
        Task<UsernameModel> LoginPhoneStepOne(LoginPhoneInputModel input);
        Task<JWT> LoginPhoneStepTwo(LoginPhoneAndCodeInputModel input);
        /// <summary>
        /// Unlike the IAPIService call of the same name, this takes no token, so the caller does
        /// not supply the token to refresh.
        /// </summary>
        Task<JWT> RefreshTokenAsync();
        Task<bool> EnsureIsAuthenticatedAsync();
        Task<JWT> Register(RegisterUserPassInputModel registerUserPass);
        Task<bool> ResetPasswordAsync(string token, string userId, string newPassword);
        /// <summary>
        /// Signs out and asks the shell to send the user to sign in again.
        /// </summary>
        Task ShouldReAuthenticate();
        Task SignoutAsync();
        Task<UserModel> UpdateUser(UpdateUserModel input);
    }
}
