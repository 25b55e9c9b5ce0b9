namespace Clients.MenuApp.Interfaces;

using Models;
using RestSharp;

/// <summary>
/// An AuthenticationClient interface.
/// </summary>
public interface IAuthenticationClient
{
    /// <summary>
    /// Get the authentication token.
    /// </summary>
    /// <param name="body">The authentication body (required).</param>
    /// <returns>A <see cref="RestResponse{T}"/> object containing the token.</returns>
    RestResponse<ResponseData<AuthData>> GetAuthToken(AuthBody body);
}
