/*
 * HTTP pipeline handler that retries a request once after a token refresh. When a request sent
 * with an Authorization header comes back 401, it takes a lock shared by all instances, refreshes
 * through the authentication service, reads the new access token from SecureStorage, sets it as a
 * Bearer header and resends. If anything on that path throws, it signs the user out through
 * ShouldReAuthenticate and returns a new 401 response.
 */
using System.Diagnostics;
using System.Net.Http.Headers;
using PelriTia.Services;

namespace PelriTia.Services;

public class TokenHandler : DelegatingHandler
{
    /// <summary>
    /// Static, so concurrent 401s across every handler instance refresh one at a time; each waiter
    /// still runs its own refresh once it holds the lock.
    /// </summary>
    private static readonly SemaphoreSlim _refreshLock = new(1, 1);
    private readonly IAuthenticationService authenticationService;
    private static bool _isRefreshing =false;
    
    public TokenHandler(IAuthenticationService _authenticationService)
    {
        authenticationService = _authenticationService;
    }

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        // Captured before sending, so only requests that carried credentials trigger a refresh; a
        // 401 on an anonymous request passes through unchanged.
        var authorization = request.Headers.Authorization;

        await Task.Delay(1, cancellationToken);
        var response = await base.SendAsync(request, cancellationToken);
        await Task.Delay(1, cancellationToken);

        

        if (authenticationService != null &&
                response.StatusCode == System.Net.HttpStatusCode.Unauthorized
                && authorization != null)
        {
            // Records whether WaitAsync succeeded, so a cancelled wait never releases a lock it
            // did not take.
            var lockTaken = false;
            try
            {
                // Explicitly lock
                var sw = Stopwatch.StartNew();
                await _refreshLock.WaitAsync(cancellationToken);
                lockTaken = true;
                sw.Stop();


                // _isRefreshing is always false here: it is set and cleared while the lock is held
                if (!_isRefreshing)
                { 
                    try
                    {
                        // Refresh the token
                        _isRefreshing = true;
                        await authenticationService.RefreshTokenAsync();
                        await Task.Delay(1, cancellationToken);
                    }
                    finally
                    { 
                        _isRefreshing = false;
                    }
                }

                // Assuming refresh is successful, update the original request's authorization header
                var accessToken = await SecureStorage.Default.GetAsync("access_token");
                // After a successful refresh, storage holds the token written by
                // UpdateAuthDetails. The retried response is returned whatever its status, so a
                // second 401 does not start another refresh.
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);

                // Retry the original request with the new token.
                await Task.Delay(1, cancellationToken);
                response = await base.SendAsync(request, cancellationToken);
            }
            catch (Exception ex)
            {
                // Any failure on this path, including a refresh error or a cancelled wait, signs
                // the user out and asks the shell to reauthenticate; the caller gets a 401 instead
                // of the exception.
                await this.authenticationService.ShouldReAuthenticate();
                return new HttpResponseMessage(System.Net.HttpStatusCode.Unauthorized);
            }
            finally
            {
                if (lockTaken)
                {
                    _refreshLock.Release();
                }
            }
        }

        return response;
    }
}
