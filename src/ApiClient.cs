/*
 * Wraps a REST API under a base address plus "/api" for a WinForms test client, with typed calls
 * for languages, carts, items and cart commands such as estimation, ordering, proofreading and
 * closing. Each call builds an HttpRequestMessage and sends it through a newly built HttpClient,
 * whose handler chain the OAuth wrapper builds around a RequestLogHandler. Every call blocks on
 * the result except the two async methods. JSON bodies are written with ToJson and read back with
 * the HttpResponseMessage.Get extension. LogMessage and LogResponse post their output to the
 * supplied SynchronizationContext and write colored text into the RichTextBox, if one was given.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using DotNetOpenAuth.OAuth;
using StreamApiTestClient.Extensions;
using StreamApiTestClient.Models;
using StreamApiTestClient.OAuth;

namespace StreamApiTestClient
{
    public class ApiClient 
    {
        /// <summary>
        /// Log writes are posted to this context instead of running on the caller's thread, so the
        /// RichTextBox is touched only from the context's thread.
        /// </summary>
        private SynchronizationContext _context;
        /// <summary>
        /// May be null; every log method checks it first, and logging is then skipped.
        /// </summary>
        private RichTextBox _rtb;
        private string _baseUri;

        public HttpClient HttpClient
        {
            // Each access creates a new RequestLogHandler bound to this instance and lets the
            // OAuth wrapper wrap it. It then returns a new HttpClient with a 30-minute timeout, so
            // every request gets its own client and handler chain.
            get
            {
                var loghandler = new RequestLogHandler(this);
                var httphandler = oAuthWrapper.GetRequestHandler(loghandler);

                return new HttpClient(httphandler) {Timeout = new TimeSpan(0, 30, 0)};
            } 
        }


        private readonly OAuthWrapper oAuthWrapper;

        public ApiClient(string baseUri,RichTextBox rtb,OAuthWrapper oAuthWrapper, SynchronizationContext synchronizationContext)
        {
            _context = synchronizationContext;
            _rtb = rtb;
            this.oAuthWrapper = oAuthWrapper;
            // Paths are appended to this with no slash inserted, so base "X" with path
            // "/uhti/carts" gives "X/api/uhti/carts"; paths need their own leading slash.
            _baseUri = baseUri+"/api";
        }

        /// <summary>
        /// Posts a JSON object to uri
        /// </summary>
        /// <param name="uri"></param>
        /// <param name="t"></param>
        public HttpResponseMessage Post<T>(string uri, T t)
        {
            HttpRequestMessage req =
                new HttpRequestMessage(HttpMethod.Post, _baseUri + uri);
            // Serialized as indented JSON by the ToJson extension.
            var json = t.ToJson();
            req.Content = new StringContent(json);
            req.Content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            req.Headers.Accept.Clear();
            req.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            // Blocks until the response arrives; it is returned as is, with no status check, so
            // callers must inspect it themselves.
            var response = HttpClient.SendAsync(req).Result;

            

            return response;
        }

        /// <summary>
        /// Posts with empty body to uri
        /// </summary>
        /// <param name="uri"></param>
        public HttpResponseMessage Post(string uri)
        {
            HttpRequestMessage req =
                new HttpRequestMessage(HttpMethod.Post, _baseUri + uri);
            // An empty string body with a JSON content type is sent rather than no content at all.
            req.Content = new StringContent("");
            req.Content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            req.Headers.Accept.Clear();
            req.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));


            var message = HttpClient.SendAsync(req).Result;
  
     
            return message;
        }

        public void LogMessage(HttpRequestMessage message)
        {
            // Post queues the write on the context, so this method returns before the text
            // appears.
            _context.Post(_ =>
            {
                if(_rtb != null)
                    _rtb.AppendText(message.ToString(), Color.Black);

            }, null);
        }

        public void LogMessage(HttpRequestMessage message, string input)
        {
            _context.Post(_ =>
            {
                if (_rtb != null)
                {
                    _rtb.AppendText(message.ToString(), Color.Black);
                    // The input text is shown as passed in; it is not read from the message
                    // content.
                    _rtb.AppendText("\nRequestContent: " + input, Color.Green);
                }

            }, null);
        }

        public void LogResponse(HttpResponseMessage message)
        {
            _context.Post(_ =>
            {
                if (_rtb != null)
                {
                    // The third value is the runtime type name of the content object, not its
                    // media type header.
                    _rtb.AppendText(String.Format("\n StatusCode: {0}, ReasonPhrase: {1}, ContentType: {2}",
                        message.StatusCode, message.ReasonPhrase, message.Content.GetType()), Color.Blue);

                    // Reads the body synchronously inside the posted callback, that is, on the
                    // context's thread.
                    var val = message.Content.ReadAsStringAsync().Result;
                    _rtb.AppendText(String.Format("\n ResponseContent: {0}", val), Color.DarkBlue);

                    // Written only when the response carries a Location header.
                    if(message.Headers.Location != null)
                        _rtb.AppendText(String.Format("\n Response.Headers.Location: {0}", message.Headers.Location), Color.MediumPurple);
                    // Separator line that closes each logged response.
                    _rtb.AppendText(
                        String.Format(
                            "\n++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++\n",
                            val), Color.Black);
                }

            }, null);
        }


        /// <summary>
        /// Does a GET for url
        /// </summary>
        /// <param name="docUri"></param>
        /// <returns></returns>
        public T Get<T>(string docUri)
        {
            string uri = _baseUri + docUri;

            HttpRequestMessage req =
                new HttpRequestMessage(HttpMethod.Get, uri);
            req.Headers.Accept.Clear();
            req.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            // The status code is not checked: whatever body comes back is deserialized as T by the
            // Get extension.
            var response = HttpClient.SendAsync(req).Result;



            return response.Get<T>();
        }

        /// <summary>
        /// Does a GET for url
        /// </summary>
        /// <param name="docUri"></param>
        /// <returns></returns>
        public async Task<T> GetAsync<T>(string docUri)
        {
            string uri = _baseUri + docUri;

            HttpRequestMessage req =
                new HttpRequestMessage(HttpMethod.Get, uri);
            req.Headers.Accept.Clear();
            req.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            // Awaits the send, but deserialization still reads the content through the blocking
            // Get extension.
            var response = await HttpClient.SendAsync(req);

            return response.Get<T>();
        }

        public Tuple<string, Stream> Download(string docUri)
        {
            // Addresses starting with "http:" or "https:" are used unchanged; any other value is
            // treated as a path under the base address.
            string uri = docUri.StartsWith("http:") || docUri.StartsWith("https:")? docUri:_baseUri + docUri;

            HttpRequestMessage req =
                new HttpRequestMessage(HttpMethod.Get, uri);
            // Accept is cleared and nothing is added, so no media type is requested.
            req.Headers.Accept.Clear();

            var response = HttpClient.SendAsync(req).Result;


            // Null when the response has no Content-Disposition header or the header names no
            // file.
            var filename = response.Content.Headers.ContentDisposition?.FileName;

            // The caller receives the open content stream together with the file name.
            return new Tuple<string, Stream>(filename,response.Content.ReadAsStreamAsync().Result);
        }

        public string GetUserName()
        {
            // Deserializes the current-user resource and returns only its user name.
            User user = Get<User>("/uhti/currentUser");

            return user.UserName;
        }

        public List<Language> GetAllLanguages()
        {
            Language[] languages = Get<Language[]>("/uhti/languages");

            return languages.ToList();
        }

        public List<Language> GetAllLanguagesForSourceAndClient(Language lang)
        {
            // The language code is appended to the path without encoding.
            Language[] languages = Get<Language[]>("/uhti/clienttargetlanguages/" + lang.Code);

            return languages.ToList();
        }

        public List<Language> GetAllLanguagesForSourceAndClient(string lang)
        {
            Language[] languages = Get<Language[]>("/uhti/clienttargetlanguages/" + lang);

            return languages.ToList();
        }

        public string PostCartSetup(CartSetup cartSetup)
        {
            var response = Post(@"/uhti/carts", cartSetup);
            // Returns the created cart's Location header, or an empty string if the response has
            // none.
            return response.GetLocation();
        }

        public string PostItem(Cart cart, ItemSetup item)
        {
            // Items are posted to the cart's own items path, which is prefixed with the base
            // address like every other path here.
            var response = Post(cart.ItemsUri, item);
            return response.GetLocation();
        }

        public List<Cart> GetAllCarts()
        {
            Cart[] carts = Get<Cart[]>("/uhti/carts");

            return carts.ToList();
        }

        public async Task<List<Cart>> GetAllCartsAsync()
        {
            Cart[] carts = await GetAsync<Cart[]>("/uhti/carts");

            return carts.ToList();
        }

        public void FakeOrder(Cart cart)
        {
            // The response is discarded.
            Post(cart.Uri + "/fakeorder");
        }

        public List<Item> GetAllItemsInCartUsingIdividualUris(Cart cart)
        {
            // The first GET returns the item paths, then one GET follows per path. A cart with 5
            // items therefore costs 6 requests, and the results keep the listed order.
            var uris = Get<string[]>(cart.ItemsUri);

            var items = new List<Item>();
            foreach (var uri in uris)
            {
                items.Add(Get<Item>(uri));
            }


            return items;
        }

        public void DeleteCart(Cart cart)
        {
            Delete(cart.Uri);
        }

        public void DeleteItem(Item item)
        {
            Delete(item.Uri);
        }

        public void Delete(string docUri)
        {
            string uri = _baseUri + docUri;

            HttpRequestMessage req =
                new HttpRequestMessage(HttpMethod.Delete, uri);
            req.Headers.Accept.Clear();
            req.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            // The response is neither inspected nor returned.
            var response = HttpClient.SendAsync(req).Result;
        }

        public string Put(string docUri)
        {
            string uri = _baseUri + docUri;

            HttpRequestMessage req =
                new HttpRequestMessage(HttpMethod.Put, uri);
            req.Headers.Accept.Clear();
            req.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            var response = HttpClient.SendAsync(req).Result;

            // Returns the raw response body, whatever the status.
            return response.Content.ReadAsStringAsync().Result;
        }

        public string Put<T>(string docUri, T t)
        {
            string uri = _baseUri + docUri;

            HttpRequestMessage req =
                new HttpRequestMessage(HttpMethod.Put, uri);
            req.Content = new StringContent(t.ToJson());
            req.Content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            req.Headers.Accept.Clear();
            req.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            var response = HttpClient.SendAsync(req).Result;

            return response.Content.ReadAsStringAsync().Result;
        }

        public string StartEstimation(Cart cart)
        {
            // Starts estimation by PUTting a notification whose NotificationUri is the fixed
            // string "fakeUri", and returns the response body.
            return Put(cart.EstimationCommandUri, new Notification() { NotificationUri = "fakeUri" });
        }

        public string GetEstimationState(Cart cart)
        {
            // The state is read with a GET on the same command path that started it, and is
            // deserialized as a JSON string.
            return Get<string>(cart.EstimationCommandUri);
        }

        public void OrderCart(Cart cart)
        {
            // Ordering uses POST, while estimation uses PUT; the response is discarded.
            Post(cart.OrderCommandUri, new Notification() { NotificationUri = "fakeUri" });
        }

        public string GetOrderState(Cart cart)
        {
            return Get<string>(cart.OrderCommandUri);
        }
        public void StartProofreading(Cart cart)
        {
            Post(cart.ProofreadingCommandUri, new ProofreadingInfo() { NotificationUri = "fakeUri" });
        }

        public void StartProofreading(Cart cart, List<string> languages)
        {
            // Limits proofreading to the given languages; the other overload leaves
            // LanguagesToProofread unset.
            Post(cart.ProofreadingCommandUri, new ProofreadingInfo() { NotificationUri = "fakeUri",LanguagesToProofread = languages});
        }

        public string GetProofreadingState(Cart cart)
        {
            return Get<string>(cart.ProofreadingCommandUri);
        }

        public void Close(Cart cart)
        {
            // POSTs an empty JSON-typed body to the cart's close command.
            Post(cart.CloseCommandUri);
        }

        public string PatchItem(Item item)
        {
            // Sends the whole serialized item with PUT, not an HTTP PATCH, and returns the
            // response body.
            return  Put(item.Uri, item);
        }
    }
}
