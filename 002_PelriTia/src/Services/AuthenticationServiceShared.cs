/*
 * Keeps the app's sign-in state. Each login, registration or refresh call goes through
 * IAPIService, then UpdateAuthDetails writes the returned tokens to SecureStorage and recomputes
 * IsLoggedIn from whether an access token is stored. A change to IsLoggedIn broadcasts an
 * IsLoggedInMesssage and, when it becomes true, fetches the user in the background. The user is
 * cached in memory and in secure storage through the User property. Sign-out clears the user and
 * both tokens, and ShouldReAuthenticate follows it by asking the shell, through a messenger
 * request, to handle reauthentication.
 */
using System.Diagnostics;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using PelriTia.Helpers;
using PelriTia.Models;
using static PelriTia.Models.WeakReferenceMessages;
using PelriTia.Services;
using System.Diagnostics.CodeAnalysis;

namespace PelriTia.Services;

public partial class AuthenticationServiceShared : ObservableObject, IAuthenticationService
{
    [ObservableProperty]
    private bool isLoggedIn;

    /// <summary>
    /// The generated setter calls this only when the value differs, so setting IsLoggedIn to true
    /// twice fetches the user once.
    /// </summary>
    partial void OnIsLoggedInChanged(bool value)
    {
        // Notify rest of app
        WeakReferenceMessenger.Default.Send(new IsLoggedInMesssage(value));
        if (value)
        {
            // Fire request but don't wait
            _ = this.GetUserAsync();
        }
    }

    private IFirebaseConfigService _configService;
    public IAsyncRelayCommand SignOutCommand { get; }

    private IAPIService _apiService;

    public AuthenticationServiceShared(IAPIService apiService, IFirebaseConfigService configService)
    {
        _configService = configService;
        _apiService = apiService;
        SignOutCommand = new AsyncRelayCommand(SignoutAsync);
    }

    private static async Task InvalidateToken()
    {
        var accessToken = await SecureStorage.Default.GetAsync("access_token");
        await SecureStorage.Default.SetAsync("access_token", accessToken + "x");
    }

    /// <summary>
    /// Wraps GetUser for the fire-and-forget call in OnIsLoggedInChanged; any exception from the
    /// API or from storage is caught, so User keeps its previous value.
    /// </summary>
    private async Task GetUserAsync()
    {
        try
        {
            await GetUser();
        }
        catch (Exception ex)
        {
        }
    }

    private UserModel speedyUser;

    /// <summary>
    /// Reads use the in-memory copy first. On a miss the value is loaded from secure storage under
    /// the key "User" by blocking on a background task, and a null result is not kept, so the next
    /// read tries storage again.
    /// </summary>
    public UserModel User
    {
        get
        {
            if(speedyUser != null)
                return speedyUser;

            var u = Task.Run(async () => await StorageHelper.GetSecurely<UserModel>(nameof(User))).Result;
            speedyUser = u;
            return u;
        }
        // Memory and secure storage are both updated before PropertyChanged is raised, so a
        // listener that reads User sees the stored value; the setter blocks until the storage
        // write finishes.
        set
        {
            this.speedyUser = value;

            // Have to go Asynchronous!
            Task.Run(async () => await StorageHelper.SetSecurely<UserModel>(nameof(User), value)).Wait();
            OnPropertyChanged(nameof(User));
        }
    }

    /// <summary>
    /// Called by each method here that receives a JWT. The tokens are stored before IsLoggedIn is
    /// recomputed, because IsLoggedInAsync reads the access token back from storage; if storage
    /// throws, the exception is caught and IsLoggedIn is left as it was.
    /// </summary>
    private async Task UpdateAuthDetails(string access_token, string refresh_token)
    {
        try
        {
            await SecureStorage.Default.SetAsync("access_token", access_token);
            await SecureStorage.Default.SetAsync("refresh_token", refresh_token);
            IsLoggedIn = await IsLoggedInAsync();
        }
        catch (Exception ex)
        {
            // Possible that device doesn't support secure storage on device.
        }
    }

    public async Task<JWT> Register(RegisterUserPassInputModel registerUserPass)
    {
        var response = await _apiService.RegisterAsync(registerUserPass);
        await UpdateAuthDetails(response.access_token, response.refresh_token);

        // The celebration message is queued to the main thread and not awaited, so Register
        // returns without waiting for it.
        _ = MainThread.InvokeOnMainThreadAsync(() => WeakReferenceMessenger.Default.Send<CelebrateMessage>());

        return response;
    }

    public async Task<JWT> Login(LoginUserPassInputModel loginUserPass)
    {
        var response = await _apiService.LoginAsync(loginUserPass);
        await UpdateAuthDetails(response.access_token, response.refresh_token);

        return response;
    }

    public async Task<JWT> LoginMSAL(string token)
    {
        var response = await _apiService.LoginMSALAsync(token);
        await UpdateAuthDetails(response.access_token, response.refresh_token);

        return response;
    }

    /// <summary>
    /// The first phone step stores nothing; tokens arrive only from LoginPhoneStepTwo.
    /// </summary>
    public async Task<UsernameModel> LoginPhoneStepOne(LoginPhoneInputModel input)
    {
        var response = await _apiService.LoginPhoneStepOneAsync(input);
        return response;
    }

    public async Task<JWT> LoginPhoneStepTwo(LoginPhoneAndCodeInputModel input)
    {
        var response = await _apiService.LoginPhoneStepTwoAsync(input);
        await UpdateAuthDetails(response.access_token, response.refresh_token);

        return response;
    }

    /// <summary>
    /// The one-millisecond delay makes the method yield before calling the API. The result goes
    /// through the User setter, which persists it and raises PropertyChanged.
    /// </summary>
    public async Task<UserModel> GetUser()
    {
        await Task.Delay(1);
        var user = await _apiService.GetUserAsync();
        return User = user;
    }

    public async Task<UserModel> UpdateUser(UpdateUserModel input)
    {
        var user = await _apiService.UpdateUserAsync(input);
        return User = user;
    }

    public async Task<bool> ForgotPassword(ForgotPasswordInputModel input)
    {
        return await _apiService.ForgotPasswordAsync(input);
    }

    public async Task<bool> ResetPasswordAsync(string token, string userId, string password)
    {
        return await _apiService.ResetPasswordAsync(token, userId, password);
    }

    /// <summary>
    /// Reads the stored refresh token, exchanges it for a new pair and stores both; if no refresh
    /// token is stored, null is passed to the API.
    /// </summary>
    public async Task<JWT> RefreshTokenAsync()
    {
        var refresh_token = await SecureStorage.Default.GetAsync("refresh_token");
        var response = await _apiService.RefreshTokenAsync(refresh_token);

        await UpdateAuthDetails(response.access_token, response.refresh_token);

        return response;
    }

    /// <summary>
    /// Returns true only when the refresh succeeds and the response carries a non-empty refresh
    /// token; any exception, such as a failed API call, is written to debug output and gives false.
    /// </summary>
    public async Task<bool> EnsureIsAuthenticatedAsync()
    {
        try
        {
            Debug.WriteLine("Refreshing token...");
            var response = await RefreshTokenAsync();
            return !string.IsNullOrEmpty(response?.refresh_token);
        }
        catch (Exception ex)
        {
            Debug.WriteLine($"Error:\r\n {ex}");
        }
        return false;
    }

    /// <summary>
    /// Order matters: User and both tokens are cleared first, so IsLoggedInAsync finds no access
    /// token, IsLoggedIn becomes false and its false message goes out before SignedOutMessage.
    /// </summary>
    public async Task SignoutAsync()
    {
        User = null;
        SecureStorage.Default.Remove("access_token");
        SecureStorage.Default.Remove("refresh_token");
        IsLoggedIn = await IsLoggedInAsync();

        // Notify rest of app
        WeakReferenceMessenger.Default.Send(new SignedOutMessage());
    }

    /// <summary>
    /// Sets IsLoggedIn as a side effect as well as returning it; an empty or whitespace-only stored
    /// token counts as signed out.
    /// </summary>
    public async Task<bool> IsLoggedInAsync()
    {
        var accessToken = await SecureStorage.GetAsync("access_token");
        return IsLoggedIn = !string.IsNullOrWhiteSpace(accessToken);
    }

    /// <summary>
    /// The first await yields the Task a recipient replied with and the second awaits that Task, so
    /// this finishes only after the shell's handling does; awaiting a request that no recipient
    /// answered throws.
    /// </summary>
    public async Task ShouldReAuthenticate()
    {
        await SignoutAsync();

        // Send a message to the shell for it to handle.
        // We don't want the service layer navigating people around...
        await await WeakReferenceMessenger.Default.Send(new RequestReauthentication());
    }


}
