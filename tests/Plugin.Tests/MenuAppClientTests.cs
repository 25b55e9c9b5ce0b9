/*
 * Runs the MenuApp clients the plugin's kernel resolves against a local MenuAppServer on a free
 * loopback port, with a new module, server and config for each test. The server knows client 1
 * with secret "secret", the coupon SALE10 and a points rate. The constructor points the shared
 * MenuAppConfig at that server, and the tests steer authentication by changing ClientSecret there,
 * which both the clients and the Credentials body read.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Clients.MenuApp.Interfaces;
using Clients.MenuApp.Models;
using Ninject;
using Xunit;

namespace Plugin.Tests
{
    /// <summary>The MenuApp clients as the plugin's kernel makes them, against the MenuApp server stand-in.</summary>
    public sealed class MenuAppClientTests : IDisposable
    {
        /// <summary>
        /// Its initializer runs before the constructor body, so PluginContext is initialized before
        /// its config is edited below.
        /// </summary>
        private readonly HostedModule _module = new();
        private readonly MenuAppServer.MenuAppServer _server;

        public MenuAppClientTests()
        {
            var prefix = HostedModule.FreeLoopbackPrefix();
            // SALE10 takes 10 percent off, so 300 gives a discount of 30, and 0.05 is the points
            // rate on the ticket total, so 270 earns 13.5.
            _server = new MenuAppServer.MenuAppServer(prefix, 1, "secret", new Dictionary<string, decimal> { ["SALE10"] = 10 }, 0.05m);
            var config = AlroTra.PluginContext.MenuAppConfig;
            (config.ClientId, config.ClientSecret, config.Server) = (1, "secret", prefix);
        }

        private static IAuthenticationClient AuthenticationClient => AlroTra.PluginContext.Kernel.Get<IAuthenticationClient>();

        private static AuthBody Credentials => new() { ClientId = 1, ClientSecret = AlroTra.PluginContext.MenuAppConfig.ClientSecret };

        [Fact]
        public void ATokenIsIssuedOnceAndThenServedFromTheCache()
        {
            var first = AuthenticationClient.GetAuthToken(Credentials);
            var second = AuthenticationClient.GetAuthToken(Credentials);

            Assert.True(first.IsSuccessful);
            Assert.Equal("OK", first.Data.Status);
            Assert.False(string.IsNullOrWhiteSpace(first.Data.Data.Token));
            // Equal tokens and a single request to the server show the second call was answered
            // from the cache.
            Assert.Equal(first.Data.Data.Token, second.Data.Data.Token);
            Assert.Equal(1, _server.TokenRequests);
        }

        [Fact]
        public void AWrongSecretFailsAndIsNotCached()
        {
            AlroTra.PluginContext.MenuAppConfig.ClientSecret = "wrong";

            var first = AuthenticationClient.GetAuthToken(Credentials);
            var second = AuthenticationClient.GetAuthToken(Credentials);

            Assert.Equal((HttpStatusCode.Unauthorized, HttpStatusCode.Unauthorized), (first.StatusCode, second.StatusCode));
            // Two calls make two requests: a refused token is not kept, so each call asks again.
            Assert.Equal(2, _server.TokenRequests);
        }

        [Fact]
        public void TheDiscountIsCalculatedWithTheTokenAndRefusedWithoutIt()
        {
            var body = new CalculateBody { Discounts = new[] { new Discount { RedemptionCode = "SALE10" } }, Ticket = new Ticket { Subtotal = 300, Total = 300 } };

            var response = AlroTra.PluginContext.PosLoyaltyClient.CalculateDiscount(body);
            // After a successful call, changing the secret is enough to be refused, so the token
            // already held does not carry the next call.
            AlroTra.PluginContext.MenuAppConfig.ClientSecret = "wrong";
            var refused = AlroTra.PluginContext.PosLoyaltyClient.CalculateDiscount(body);

            Assert.True(response.IsSuccessful);
            Assert.Equal((30m, 270m), (response.Data.Data.Ticket.Discount, response.Data.Data.Ticket.Total));
            Assert.Equal(HttpStatusCode.Unauthorized, refused.StatusCode);
        }

        [Fact]
        public void AnUnknownCouponIsRefused()
        {
            var response = AlroTra.PluginContext.PosLoyaltyClient.CalculateDiscount(new CalculateBody
            {
                Discounts = new[] { new Discount { RedemptionCode = "NOPE" } },
                Ticket = new Ticket { Subtotal = 100, Total = 100 }
            });

            Assert.False(response.IsSuccessful);
            Assert.Equal("ERROR", response.Data?.Status);
        }

        [Fact]
        public void AConfirmedTicketEarnsPoints()
        {
            var response = AlroTra.PluginContext.PosLoyaltyClient.ConfirmTicket(new ConfirmBody { Ticket = new Ticket { Subtotal = 300, Total = 270 } });

            Assert.Equal(13.5m, response.Data.Data.PointsAccrued);
        }

        public void Dispose()
        {
            // The server goes first, then the module is stopped and its subscriptions released.
            _server.Dispose();
            _module.Dispose();
        }
    }
}
