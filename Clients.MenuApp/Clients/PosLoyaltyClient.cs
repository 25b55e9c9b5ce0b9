namespace Clients.MenuApp.Clients;

using System;
using Base;
using General.Extensions;
using Interfaces;
using LazyCache;
using Models;
using Newtonsoft.Json;
using RestSharp;
using RestSharp.Serializers.NewtonsoftJson;
using Serilog;

/// <summary>
/// A PosLoyaltyClient.
/// </summary>
public sealed class PosLoyaltyClient : Base.BaseClient, IPosLoyaltyClient
{
    private const string UriCalculatePath = "api/pos/loyalty/calculate-discount";
    private const string UriConfirmPath = "api/pos/loyalty/confirm-ticket";

    /// <summary>
    /// Initialise a new instance of the <see cref="PosLoyaltyClient"/> class.
    /// </summary>
    /// <param name="authClient">An <see cref="IAuthenticationClient"/> (required).</param>
    /// <param name="logger">Logging instance (required).</param>
    /// <param name="appCache">An <see cref="IAppCache"/> (required).</param>
    /// <param name="config">The menu application configuration object (required).</param>
    public PosLoyaltyClient(IAuthenticationClient authClient,
                                 ILogger logger,
                                 IAppCache appCache,
                                 IMenuAppConfig config) : base(config, appCache, logger, new Authenticator(authClient, config))
    {
    }

    /// <summary>
    /// Calculates the total discount of the client's choices.
    /// </summary>
    /// <param name="body">A <see cref="CalculateBody"/>.</param>
    /// <returns>A <see cref="RestResponse{T}"/> object.</returns>
    public RestResponse<ResponseData<CalculateData>> CalculateDiscount(CalculateBody body)
    {
        // Exceptions are logged and wrapped in a failed response; callers must check IsSuccessful
        // and Data.
        try
        {
            var request = new RestRequest
            {
                Resource = UriCalculatePath,
                Method = Method.Post
            }.AddHeader("Content-Type", "application/json")
            .AddHeader("Accept", "application/json")
            .AddBody(body);

            // Not cached: each call reflects the current order and discounts.
            return RestClient.Execute<ResponseData<CalculateData>>(request, Logger);
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "The request ended with an error: {ErrorMessage}", ex.Message);
            return new RestResponse<ResponseData<CalculateData>>
            {
                ErrorException = ex,
                ErrorMessage = ex.Message
            };
        }
    }

    /// <summary>
    /// Confirms the payment process by spending or accruing points according to the number of discounts
    /// when a customer paid his bill.
    /// </summary>
    /// <param name="body">A <see cref="ConfirmBody"/>.</param>
    /// <returns>A <see cref="RestResponse{T}"/> object.</returns>
    public RestResponse<ResponseData<ConfirmData>> ConfirmTicket(ConfirmBody body)
    {
        try
        {
            var request = new RestRequest
            {
                Resource = UriConfirmPath,
                Method = Method.Post
            }.AddHeader("Content-Type", "application/json")
            .AddHeader("Accept", "application/json")
            .AddBody(body);

            // Not cached, because every confirmation spends or awards points; repeating it may
            // repeat that effect on the service.
            return RestClient.Execute<ResponseData<ConfirmData>>(request, Logger);
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "The request ended with an error: {ErrorMessage}", ex.Message);
            return new RestResponse<ResponseData<ConfirmData>>
            {
                ErrorException = ex,
                ErrorMessage = ex.Message
            };
        }
    }
}
