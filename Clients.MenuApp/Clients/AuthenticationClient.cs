namespace Clients.MenuApp.Clients;

using System;
using General.Extensions;
using Interfaces;
using LazyCache;
using Models;
using Newtonsoft.Json;
using RestSharp;
using RestSharp.Serializers.NewtonsoftJson;
using Serilog;

/// <summary>
/// An AuthenticationClient.
/// </summary>
public sealed class AuthenticationClient : Base.BaseClient, IAuthenticationClient
{
    private const string UriAuthPath = "api/auth/token";

    /// <summary>
    /// Initialise a new instance of the <see cref="AuthenticationClient"/> class.
    /// </summary>
    /// <param name="appCache">An <see cref="IAppCache"/> (required).</param>
    /// <param name="logger">Logging instance (required).</param>
    /// <param name="config">The menu application configuration object (required).</param>
    public AuthenticationClient(IAppCache appCache, ILogger logger, IMenuAppConfig config) : base(config, appCache, logger)
    {
    }
    
    /// <summary>
    /// Get the authentication token.
    /// </summary>
    /// <param name="body">The authentication body (required).</param>
    /// <returns>A <see cref="RestResponse{T}"/> object.</returns>
    public RestResponse<ResponseData<AuthData>> GetAuthToken(AuthBody body)
    {
        // Errors are logged and returned as a response rather than thrown, so callers must check
        // IsSuccessful.
        try
        {
            var request = new RestRequest
                {
                    Resource = UriAuthPath,
                    Method = Method.Post
                }.AddHeader("Content-Type", "application/json")
                .AddHeader("Accept", "application/json")
                .AddBody(body);
            
            // A successful response is cached for two hours by LazyCache, so later calls reuse the
            // token without hitting the service; CachedExecute does not keep a failed response.
            return RestClient.CachedExecute<ResponseData<AuthData>>(request, Logger, AppCache, TimeSpan.FromHours(2));
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "The request ended with an error: {ErrorMessage}", ex.Message);
            // A synthetic response carrying the exception, so callers see a failed, non-null
            // result.
            return new RestResponse<ResponseData<AuthData>>
            {
                ErrorException = ex,
                ErrorMessage = ex.Message
            };
        }
    }
}
