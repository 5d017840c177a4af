/*
 * Drives ApiClient, built the way Program builds it, against the service at the settings' address.
 * Each test authorizes afresh through a real grant, then checks languages, carts, items, downloads
 * and the coloured log against what the server answers. The tests share the "server" collection
 * with AuthFormTests, so xUnit runs them one after another rather than in parallel.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using StreamApiTestClient.Models;
using StreamApiTestClient.Properties;
using Xunit;

namespace StreamApiTestClient.Tests
{
    [Collection("server")]
    public class ApiClientTests
    {
        /// <summary>An ApiClient as Program builds it, authorized as the user "carol".</summary>
        internal static ApiClient Authorized(RichTextBox log = null)
        {
            var oAuthWrapper = Program.CreateOAuthWrapper();
            // BeginAuth's result is the grant URL, and Grant plays the browser, so the request
            // token is already granted when CompleteAuth trades it for an access token.
            AuthFormTests.Grant(oAuthWrapper.BeginAuth(), "carol");
            oAuthWrapper.CompleteAuth("");
            return Program.CreateApiClient(oAuthWrapper, log);
        }

        /// <summary>
        /// Creates an English cart and adds one item per source text, each into German and Finnish.
        /// It then reads the cart again, so its word count and target languages reflect the items.
        /// </summary>
        internal static Cart NewCart(ApiClient client, params string[] sources)
        {
            var uri = client.PostCartSetup(new CartSetup { Name = "Manual", SourceLanguage = "en" });
            // The cart is picked by the URI that PostCartSetup returned, because carts left by
            // other tests may also be listed.
            var cart = client.GetAllCarts().Single(c => c.Uri == uri);
            for (var i = 0; i < sources.Length; i++)
                client.PostItem(cart, new ItemSetup { Name = "part" + i, SourceContent = sources[i], TargetLanguages = new List<string> { "de", "fi" } });
            return client.GetAllCarts().Single(c => c.Uri == uri);
        }

        [Fact]
        public void LanguagesForASourceLeaveThatSourceOut()
        {
            var client = Authorized();
            var all = client.GetAllLanguages().Select(l => l.Code).ToList();
            Assert.Contains("en", all);
            var english = client.GetAllLanguages().Single(l => l.Code == "en");
            // The server lists every language except the source, in the same order, so both the
            // Language form and the code form must give exactly that sequence.
            Assert.Equal(all.Where(c => c != "en"), client.GetAllLanguagesForSourceAndClient(english).Select(l => l.Code));
            Assert.Equal(all.Where(c => c != "de"), client.GetAllLanguagesForSourceAndClient("de").Select(l => l.Code));
        }

        [Fact]
        public void CartsArePostedListedAndDeleted()
        {
            var client = Authorized();
            var uri = client.PostCartSetup(new CartSetup { Name = "Brochure", SourceLanguage = "de" });
            Assert.StartsWith("/uhti/carts/", uri);
            var cart = client.GetAllCartsAsync().Result.Single(c => c.Uri == uri);
            Assert.Equal(new object[] { "Brochure", "de", ProjectStatus.Setup, uri + "/items" },
                new object[] { cart.Name, cart.SourceLanguage, cart.State, cart.ItemsUri });
            client.DeleteCart(cart);
            Assert.DoesNotContain(client.GetAllCarts(), c => c.Uri == uri);
        }

        [Fact]
        public void CartSetupWithoutNameGivesNoLocation()
        {
            // The server refuses a blank name with 400 and sets no Location header, and the test
            // expects the client to return an empty string for that.
            Assert.Equal("", Authorized().PostCartSetup(new CartSetup { Name = "", SourceLanguage = "en" }));
        }

        [Fact]
        public void ItemsArePostedReadPatchedAndDeleted()
        {
            var client = Authorized();
            var cart = NewCart(client, "one two three", "four five");
            // The sources hold 3 and 2 words, so the cart counts 5; its target languages are the
            // distinct union of the items' languages.
            Assert.Equal(5, cart.WordCount);
            Assert.Equal(new[] { "de", "fi" }, cart.TargetLanguages);
            var items = client.GetAllItemsInCartUsingIdividualUris(cart);
            Assert.Equal(new long[] { 3, 2 }, items.Select(i => i.WordCount));

            items[0].SourceContent = "just one";
            // The 99 is sent but not kept: the server recounts words from the new content, so
            // "just one" comes back as 2.
            items[0].WordCount = 99;
            client.PatchItem(items[0]);
            client.DeleteItem(items[1]);
            items = client.GetAllItemsInCartUsingIdividualUris(cart);
            Assert.Equal("just one", items.Single().SourceContent);
            Assert.Equal(2, items.Single().WordCount);
        }

        [Fact]
        public void DownloadGivesTheFileNameAndContent()
        {
            var client = Authorized();
            var cart = NewCart(client, "hello world");
            var item = client.GetAllItemsInCartUsingIdividualUris(cart).Single();
            // The cart-relative item URI and the absolute one under /api must both resolve to the
            // same file.
            foreach (var uri in new[] { item.Uri, Settings.Default.BaseUri + "/api" + item.Uri })
            {
                var file = client.Download(uri);
                // part0 is the name NewCart gives, and .txt is the extension the server maps to
                // ContentType.PlainText.
                Assert.Equal("part0.txt", file.Item1);
                Assert.Equal("hello world", new StreamReader(file.Item2).ReadToEnd());
            }
            // A cart URI is answered with JSON rather than a file, so no file name is expected,
            // and the body holds the cart's own URI.
            var page = client.Download(cart.Uri);
            Assert.Null(page.Item1);
            Assert.Contains(cart.Uri, new StreamReader(page.Item2).ReadToEnd());
        }

        [Fact]
        public void RequestsAndResponsesAreLoggedInColour()
        {
            using (var form = new Form())
            {
                var log = new RichTextBox();
                form.Controls.Add(log);
                form.Show();
                var uri = Authorized(log).PostCartSetup(new CartSetup { Name = "Logged", SourceLanguage = "en" });
                // Handles the messages queued for the form's thread, so anything posted there runs
                // before the log is read.
                Application.DoEvents();

                Assert.Contains("POST", log.Text);
                Assert.Contains("RequestContent: {", log.Text);
                Assert.Contains("StatusCode: Created", log.Text);
                Assert.Contains("ResponseContent: {", log.Text);
                Assert.Contains("Response.Headers.Location: " + uri, log.Text);
                // Selects the ten letters of "StatusCode" to read the colour they were written in.
                log.Select(log.Text.IndexOf("StatusCode"), 10);
                Assert.Equal(Color.Blue.ToArgb(), log.SelectionColor.ToArgb());
            }
        }
    }
}
