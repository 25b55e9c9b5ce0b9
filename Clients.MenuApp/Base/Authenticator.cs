/*
 * Adds a bearer token to outgoing RestSharp requests. Authenticate asks the authentication client
 * for a token using the configured client id and secret. It sets the Authorization header to
 * "Bearer <token>" only when the call succeeded, the reply status is "OK" and the token is not
 * blank.
 */
namespace Clients.MenuApp.Base;

using System;
using System.Threading.Tasks;
using Interfaces;
using Models;
using RestSharp;
using RestSharp.Authenticators;
using Serilog;

public sealed class Authenticator : IAuthenticator
{
    private const string BearerName = "Bearer";
    private const string AuthorizationHeaderName = "Authorization";
    private readonly IAuthenticationClient _authClient;
    private readonly IMenuAppConfig _config;
    
    public Authenticator(IAuthenticationClient authClient, IMenuAppConfig config)
    {
        _authClient = authClient;
        _config = config;
    }
    
    public ValueTask Authenticate(RestClient client, RestRequest request)
    {
        try
        {
            var auth = _authClient.GetAuthToken(new AuthBody
            {
                ClientId = _config.ClientId,
                ClientSecret = _config.ClientSecret
            });

            // Every failed check returns a completed ValueTask without the header, so the request
            // is still sent, just unauthenticated.
            if (auth is not {IsSuccessful: true}) 
                return new ValueTask();
            
            var response = auth.Data;
            
            if (response.Status != "OK") 
                return new ValueTask();
            
            var tokenData = response.Data;
      
            if (tokenData is null) 
                return new ValueTask();

            if (string.IsNullOrWhiteSpace(tokenData.Token)) 
                return new ValueTask();
        
            request.AddOrUpdateHeader(AuthorizationHeaderName, $"{BearerName} {tokenData.Token}");

            return new ValueTask();
        }
        catch (Exception ex)
        {
            // The exception is logged and handed back as a faulted ValueTask instead of being
            // thrown, so the caller awaiting it sees the error.
            Log.Error(ex, "Authentication failed: {ErrorMessage}", ex.Message);
            return new ValueTask(Task.FromException(ex));
        }
    }
}
