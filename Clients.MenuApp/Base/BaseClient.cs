namespace Clients.MenuApp.Base;

using System;
using System.Net;
using Interfaces;
using LazyCache;
using RestSharp;
using RestSharp.Authenticators;
using RestSharp.Serializers.NewtonsoftJson;
using Serilog;

/// <summary>
/// A BaseClient.
/// </summary>
public abstract class BaseClient
{    
    /// <summary>
    /// Gets the value of RestClient.
    /// </summary>
    /// <value>
    /// The RestClient.
    /// </value>
    public RestClient RestClient { get; private set; }
    
    /// <summary>
    /// Gets or sets the Config value.
    /// </summary>
    public IMenuAppConfig Config { get; private set; }
    
    /// <summary>
    /// Gets the AppCache value.
    /// </summary>
    public IAppCache AppCache { get; }

    /// <summary>
    /// Provides access to the Logger value.
    /// </summary>
    public ILogger Logger { get; }

    /// <summary>
    /// Initialise a new instance of the <see cref="BaseClient"/> class.
    /// </summary>
    /// <param name="config">A <see cref="IMenuAppConfig"/>.</param>
    /// <param name="appCache">A <see cref="IAppCache"/>.</param>
    /// <param name="logger">The application logger.</param>
    /// <param name="authenticator">An <see cref="IAuthenticator"/>.</param>
    protected BaseClient(IMenuAppConfig config, IAppCache appCache, ILogger logger,
        IAuthenticator authenticator = default)
    {
        Config = config;
        AppCache = appCache;
        Logger = logger;

        // This is a process-wide setting that affects every HttpWebRequest in the application, not
        // only this client.
        ServicePointManager.UseNagleAlgorithm = false;

        // Server must be an absolute URI; an empty Server, as in MenuAppConfig.Default, makes the
        // Uri constructor throw.
        var clientOptions = new RestClientOptions
        {
            BaseUrl = new Uri(Config.Server),
            MaxTimeout = (int) TimeSpan.FromSeconds(5).TotalMilliseconds,
            FollowRedirects = true,
            MaxRedirects = 2,
            ThrowOnDeserializationError = false,
            Expect100Continue = true
        };

        RestClient = new RestClient(clientOptions)
        {
            Authenticator = authenticator
        };

        // Uses Newtonsoft so the JsonProperty names on the models govern the wire format.
        RestClient.UseNewtonsoftJson();
    }
}
