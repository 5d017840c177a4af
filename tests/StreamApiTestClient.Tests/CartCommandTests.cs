/*
 * Drives one cart through estimation, ordering, translation, proofreading and closing, asserting
 * the state the server reports after each command. Each check re-reads the cart from the full cart
 * list, so it sees server-side changes rather than the object first returned.
 */
using System.Collections.Generic;
using System.Linq;
using StreamApiTestClient.Models;
using Xunit;

namespace StreamApiTestClient.Tests
{
    /// <summary>
    /// Joining this collection makes xUnit create ServerFixture once beforehand, so a server
    /// listens at the base URI.
    /// </summary>
    [Collection("server")]
    public class CartCommandTests
    {
        [Fact]
        public void CommandsMoveTheCartThroughItsStates()
        {
            var client = ApiClientTests.Authorized();
            var cart = ApiClientTests.NewCart(client, "one two three", "four five");
            Cart Current() => client.GetAllCarts().Single(c => c.Uri == cart.Uri);

            client.StartEstimation(cart);
            Assert.Equal("EstimationFinished", client.GetEstimationState(cart));
            var prices = Current().PriceInfo;
            // Both volumes are 5, matching the three plus two words of the items; 1.20 is two
            // languages at 0.60 each.
            Assert.Equal(new[] { "5", "5" }, prices.LanguagePrices.Select(p => p.PriceItems.Single().Volume));
            Assert.Equal("0.60", prices.LanguagePrices[0].TotalPrice.Value);
            Assert.Equal("1.20", prices.TotalPrice.Value);

            client.OrderCart(cart);
            Assert.Equal("TranslationStarted", client.GetOrderState(cart));
            client.FakeOrder(cart);
            Assert.Equal(new[] { "de", "fi" }, Current().LanguagesWithFinishedTranslation);
            // Item 1 holds "four five" and target 1 is Finnish, whose translation carries a "[fi]
            // " prefix.
            Assert.Equal("[fi] four five", client.GetAllItemsInCartUsingIdividualUris(cart)[1].TargetContents[1].TranslatedContent);

            client.StartProofreading(cart, new List<string> { "fi" });
            Assert.Equal("ProofreadingStarted", client.GetProofreadingState(cart));
            Assert.Equal(new[] { "fi" }, Current().LanguagesWithStartedProofreading);
            client.Close(cart);
            Assert.Equal(ProjectStatus.Closed, Current().State);
        }
    }
}
