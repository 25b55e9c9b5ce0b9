namespace General.Extensions;

using System;
using System.Linq;
using LazyCache;
using Newtonsoft.Json;
using RestSharp;
using Serilog;

/// <summary>
/// Synchronous execution of the MenuApp requests, logged, and with an optional cache of successful responses.
/// </summary>
public static class RestClientExtensions
{
    /// <summary>
    /// Executes the request synchronously and logs the request and its outcome; a failure is logged as an error.
    /// Bodies are not logged, as they carry the client secret and the token.
    /// </summary>
    public static RestResponse<T> Execute<T>(this RestClient client, RestRequest request, ILogger logger)
    {
        var description = Describe(client, request);
        logger.Information("Request {Request}", description);
        var response = client.Execute<T>(request);
        if (response.IsSuccessful)
        {
            logger.Information("Response {StatusCode} to {Request}", (int) response.StatusCode, description);
        }
        else
        {
            logger.Error(response.ErrorException, "Request {Request} failed with {StatusCode}: {ErrorMessage} {Content}",
                description, (int) response.StatusCode, response.ErrorMessage, response.Content);
        }

        return response;
    }

    /// <summary>
    /// Executes the request unless a successful response to the same URL, method and body is cached; only a
    /// successful response is kept, for the given duration.
    /// </summary>
    public static RestResponse<T> CachedExecute<T>(this RestClient client, RestRequest request, ILogger logger, IAppCache cache, TimeSpan duration)
    {
        var body = request.Parameters.OfType<BodyParameter>().FirstOrDefault()?.Value;
        var key = $"{Describe(client, request)} {JsonConvert.SerializeObject(body)}";
        if (cache.TryGetValue<RestResponse<T>>(key, out var cached))
        {
            logger.Debug("Cached response to {Request}", Describe(client, request));
            return cached;
        }

        var response = client.Execute<T>(request, logger);
        if (response.IsSuccessful)
        {
            cache.Add(key, response, duration);
        }

        return response;
    }

    private static string Describe(RestClient client, RestRequest request) => $"{request.Method} {client.BuildUri(request)}";
}
