/*
 * Checks the MenuApp parts of the module: the config file read at start, and the order extensions
 * that find the discount payment type by name, store coupon and card number in the order's
 * external data, and add the discount as a payment. Tests run one at a time, as they share
 * PluginContext and the config file path.
 */
using System;
using System.IO;
using Clients.MenuApp.Clients;
using Clients.MenuApp.Interfaces;
using Ninject;
using Plugin.AlroTra.App.Extensions.MenuApp;
using Resto.Front.Api.InMemory;
using Xunit;

namespace Plugin.Tests
{
    public class MenuAppTests
    {
        [Fact]
        public void TheSavedFileIsWhatTheClientsGetAndNoFileGivesTheDefaults()
        {
            // The file is written before the module starts, as the config is read at start.
            File.WriteAllText(AlroTra.PluginContext.MenuAppConfigPath, "{\"ClientId\":7,\"ClientSecret\":\"s\",\"Server\":\"http://127.0.0.1:1/\",\"OpenDiagnostic\":false}");
            try
            {
                using (new HostedModule())
                {
                    var client = (AuthenticationClient) AlroTra.PluginContext.Kernel.Get<IAuthenticationClient>();
                    Assert.Equal((7, "s", "http://127.0.0.1:1/"), (client.Config.ClientId, client.Config.ClientSecret, client.Config.Server));
                    Assert.False(AlroTra.PluginContext.MenuAppConfig.OpenDiagnostic);
                }
            }
            finally
            {
                // Deleting the file in finally keeps it out of later tests and lets the second
                // module start with no file, so it falls back to id 0, an empty secret and server,
                // and diagnostics open.
                File.Delete(AlroTra.PluginContext.MenuAppConfigPath);
            }

            using (new HostedModule())
            {
                var config = AlroTra.PluginContext.Kernel.Get<IMenuAppConfig>();
                Assert.Equal((0, string.Empty, string.Empty), (config.ClientId, config.ClientSecret, config.Server));
                Assert.True(AlroTra.PluginContext.MenuAppConfig.OpenDiagnostic);
            }
        }

        [Fact]
        public void TheDiscountPaymentTypeIsFoundByItsName()
        {
            using var module = new HostedModule();
            Assert.Null(module.Host.GetMenuAppDiscountPaymentType());

            var paymentType = module.Host.AddPaymentType(MenuAppExtensions.DiscountPaymentTypeName);

            Assert.Same(paymentType, module.Host.GetMenuAppDiscountPaymentType());
        }

        [Fact]
        public void TheCouponAndItsDiscountGoOnTheOrder()
        {
            // Adding the discount needs the named payment type; without it the call throws, as the
            // last test checks.
            using var module = new HostedModule(host => host.AddPaymentType(MenuAppExtensions.DiscountPaymentTypeName));
            var order = module.Host.AddOrder(new OrderItem("Soup", 2, 150));

            order.SetMenuAppCoupon("SALE10", module.Host).AddMenuAppDiscount(30m, module.Host);

            Assert.Equal("SALE10", order.ExternalData[MenuAppExtensions.CouponKey]);
            var payment = Assert.Single(order.Payments);
            // The 30 is passed in, not computed, and the payment gets it as its sum under the
            // discount payment type.
            Assert.Equal((30m, MenuAppExtensions.DiscountPaymentTypeName), (payment.Sum, payment.Type.Name));
        }

        [Fact]
        public void TheCardNumberIsStored()
        {
            using var module = new HostedModule();
            var order = module.Host.AddOrder(new OrderItem("Soup", 1, 150));

            order.SetMenuAppCardNumber("4000 1234", module.Host);

            Assert.Equal("4000 1234", order.ExternalData[MenuAppExtensions.CardNumberKey]);
        }

        [Fact]
        public void WithoutThePaymentTypeTheDiscountIsRefused()
        {
            using var module = new HostedModule();
            var order = module.Host.AddOrder(new OrderItem("Soup", 1, 150));

            // The refusal comes before any payment is added, so the order stays as it was.
            Assert.Throws<InvalidOperationException>(() => order.AddMenuAppDiscount(15m, module.Host));
            Assert.Empty(order.Payments);
        }
    }
}
