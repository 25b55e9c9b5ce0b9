/*
 * Checks that a single "%duration:N%" tag in a delivery comment becomes an N-minute duration and
 * is cut out. No tag, two tags, an empty number or an order from before start change nothing.
 */
using System;
using Xunit;

namespace Plugin.Tests
{
    public class DeliveryDurationTests
    {
        /// <summary>
        /// This is the duration an order keeps when the module leaves it alone.
        /// </summary>
        private static readonly TimeSpan HostDefault = TimeSpan.FromMinutes(60);

        [Fact]
        public void TheTagSetsTheDurationAndLeavesTheComment()
        {
            using var module = new HostedModule();

            var order = module.Host.AddDeliveryOrder("Call me %duration:45% please");

            Assert.Equal(TimeSpan.FromMinutes(45), order.Duration);
            // Only the tag is cut, so the spaces on both sides of it remain, leaving two between
            // "me" and "please".
            Assert.Equal("Call me  please", order.Comment);
        }

        [Fact]
        public void NoTagTwoTagsOrNoMinutesLeaveTheOrder()
        {
            using var module = new HostedModule();

            foreach (var comment in new[] { "Call me please", "%duration:45% and %duration:30%", "Call me %duration:% please" })
            {
                var order = module.Host.AddDeliveryOrder(comment);
                Assert.Equal(HostDefault, order.Duration);
                Assert.Equal(comment, order.Comment);
            }
        }

        [Fact]
        public void AnOrderThatExistedBeforeStartIsNotTouched()
        {
            Resto.Front.Api.InMemory.DeliveryOrder order = null;
            // The callback runs before the module starts, so this order already exists when the
            // module starts.
            using var module = new HostedModule(host => order = host.AddDeliveryOrder("Old order"));

            module.Host.ChangeDeliveryComment("Now %duration:45%", order, null);

            Assert.Equal(HostDefault, order.Duration);
            Assert.Equal("Now %duration:45%", order.Comment);
        }
    }
}
