// Stand-in for the DotNetOpenAuth OAuth 1.0 consumer library, which no registry here serves.
// It holds only the members that StreamApiTestClient calls and does the OAuth 1.0 work itself:
// HMAC-SHA1 signed requests for the request and access tokens, and a handler that signs API calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DotNetOpenAuth.Messaging;
using DotNetOpenAuth.OAuth.ChannelElements;
using DotNetOpenAuth.OAuth.Messages;

namespace DotNetOpenAuth.Messaging
{
    public enum HttpDeliveryMethods { GetRequest, PostRequest }

    public class MessageReceivingEndpoint
    {
        public MessageReceivingEndpoint(string locationUri, HttpDeliveryMethods method)
        {
            Location = new Uri(locationUri);
            AllowedMethods = method;
        }

        public Uri Location { get; private set; }
        public HttpDeliveryMethods AllowedMethods { get; private set; }
    }
}

namespace DotNetOpenAuth.OAuth.ChannelElements
{
    public interface ITamperProtectionChannelBindingElement
    {
        string SignatureMethod { get; }
        string GetSignature(string signatureBase, string consumerSecret, string tokenSecret);
    }

    public class HmacSha1SigningBindingElement : ITamperProtectionChannelBindingElement
    {
        public string SignatureMethod { get { return "HMAC-SHA1"; } }

        public string GetSignature(string signatureBase, string consumerSecret, string tokenSecret)
        {
            var key = ConsumerBase.Escape(consumerSecret) + "&" + ConsumerBase.Escape(tokenSecret ?? "");
            using (var hmac = new HMACSHA1(Encoding.ASCII.GetBytes(key)))
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes(signatureBase)));
        }
    }

    public interface IConsumerTokenManager
    {
        string ConsumerKey { get; }
        string ConsumerSecret { get; }
        string GetTokenSecret(string token);
        /// <summary>
        /// The library's own token manager takes the request and response messages here rather than
        /// two strings, and it also answers GetTokenType, which this stub leaves out.
        /// </summary>
        void StoreNewRequestToken(string requestToken, string requestTokenSecret);
        void ExpireRequestTokenAndStoreNewAccessToken(string requestToken, string accessToken, string accessTokenSecret);
    }
}

namespace DotNetOpenAuth.OAuth.Messages
{
    public class AuthorizedTokenResponse
    {
        public string AccessToken { get; set; }
        public string TokenSecret { get; set; }
    }
}

namespace DotNetOpenAuth.OAuth
{
    /// <summary>
    /// Only V10 exists here; the library also has V10a.
    /// </summary>
    public enum ProtocolVersion { V10 }

    public class ServiceProviderDescription
    {
        public MessageReceivingEndpoint RequestTokenEndpoint { get; set; }
        public MessageReceivingEndpoint UserAuthorizationEndpoint { get; set; }
        public MessageReceivingEndpoint AccessTokenEndpoint { get; set; }
        /// <summary>
        /// Never read in this stub, whereas the library chooses between its 1.0 and 1.0a message
        /// rules by this value.
        /// </summary>
        public ProtocolVersion ProtocolVersion { get; set; }
        public ITamperProtectionChannelBindingElement[] TamperProtectionElements { get; set; }
    }

    public abstract class ConsumerBase
    {
        protected ConsumerBase(ServiceProviderDescription serviceDescription, IConsumerTokenManager tokenManager)
        {
            ServiceProvider = serviceDescription;
            TokenManager = tokenManager;
        }

        public ServiceProviderDescription ServiceProvider { get; private set; }
        public IConsumerTokenManager TokenManager { get; private set; }

        internal static string Escape(string value)
        {
            return Uri.EscapeDataString(value);
        }

        /// <summary>The name and value pairs of form-encoded text (a query or an answer's body).</summary>
        internal static Dictionary<string, string> ParseForm(string text)
        {
            return text.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split(new[] { '=' }, 2))
                .ToDictionary(p => Uri.UnescapeDataString(p[0].Replace('+', ' ')), p => p.Length > 1 ? Uri.UnescapeDataString(p[1].Replace('+', ' ')) : "");
        }

        /// <summary>Signs the request with the token's secret and puts the OAuth Authorization header on it.</summary>
        protected void Authorize(HttpRequestMessage request, string token, IDictionary<string, string> extraOAuthParameters, IDictionary<string, string> formParameters)
        {
            var oauth = new Dictionary<string, string>
            {
                { "oauth_consumer_key", TokenManager.ConsumerKey },
                { "oauth_nonce", Guid.NewGuid().ToString("N") },
                { "oauth_signature_method", ServiceProvider.TamperProtectionElements[0].SignatureMethod },
                { "oauth_timestamp", ((long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds).ToString() },
                { "oauth_version", "1.0" },
            };
            if (!string.IsNullOrEmpty(token)) oauth["oauth_token"] = token;
            foreach (var p in extraOAuthParameters ?? new Dictionary<string, string>()) oauth[p.Key] = p.Value;

            var uri = request.RequestUri;
            var normalized = oauth.Concat(ParseForm(uri.Query.TrimStart('?'))).Concat(formParameters ?? new Dictionary<string, string>())
                .Select(p => Escape(p.Key) + "=" + Escape(p.Value)).OrderBy(p => p, StringComparer.Ordinal);
            var signatureBase = request.Method.Method.ToUpperInvariant() + "&" + Escape(uri.GetLeftPart(UriPartial.Path)) + "&" + Escape(string.Join("&", normalized));
            oauth["oauth_signature"] = ServiceProvider.TamperProtectionElements[0].GetSignature(
                signatureBase, TokenManager.ConsumerSecret, string.IsNullOrEmpty(token) ? "" : TokenManager.GetTokenSecret(token));

            request.Headers.TryAddWithoutValidation("Authorization",
                "OAuth " + string.Join(", ", oauth.Select(p => Escape(p.Key) + "=\"" + Escape(p.Value) + "\"")));
        }
    }

    /// <summary>A consumer in a desktop program: gets the request token and trades it for an access token.</summary>
    public class DesktopConsumer : ConsumerBase
    {
        public DesktopConsumer(ServiceProviderDescription serviceDescription, IConsumerTokenManager tokenManager)
            : base(serviceDescription, tokenManager)
        {
        }

        public Uri RequestUserAuthorization(IDictionary<string, string> requestParameters, IDictionary<string, string> redirectParameters, out string requestToken)
        {
            var answer = SendTokenRequest(ServiceProvider.RequestTokenEndpoint, null, null, requestParameters);
            requestToken = answer["oauth_token"];
            TokenManager.StoreNewRequestToken(requestToken, answer["oauth_token_secret"]);

            var query = new Dictionary<string, string>(redirectParameters ?? new Dictionary<string, string>());
            query["oauth_token"] = requestToken;
            var location = new UriBuilder(ServiceProvider.UserAuthorizationEndpoint.Location);
            location.Query = string.Join("&", query.Select(p => Escape(p.Key) + "=" + Escape(p.Value)));
            return location.Uri;
        }

        public AuthorizedTokenResponse ProcessUserAuthorization(string requestToken, string verifier)
        {
            var extra = new Dictionary<string, string>();
            if (!string.IsNullOrEmpty(verifier)) extra["oauth_verifier"] = verifier;
            var answer = SendTokenRequest(ServiceProvider.AccessTokenEndpoint, requestToken, extra, null);

            var response = new AuthorizedTokenResponse { AccessToken = answer["oauth_token"], TokenSecret = answer["oauth_token_secret"] };
            TokenManager.ExpireRequestTokenAndStoreNewAccessToken(requestToken, response.AccessToken, response.TokenSecret);
            return response;
        }

        private Dictionary<string, string> SendTokenRequest(MessageReceivingEndpoint endpoint, string token, IDictionary<string, string> extraOAuthParameters, IDictionary<string, string> formParameters)
        {
            var post = endpoint.AllowedMethods == HttpDeliveryMethods.PostRequest;
            var request = new HttpRequestMessage(post ? HttpMethod.Post : HttpMethod.Get, endpoint.Location);
            if (post) request.Content = new FormUrlEncodedContent(formParameters ?? new Dictionary<string, string>());
            Authorize(request, token, extraOAuthParameters, post ? formParameters : null);

            // Sent on the thread pool, so a caller on the window's thread may wait for it.
            using (var client = new HttpClient())
            {
                HttpResponseMessage response;
                try
                {
                    response = Task.Run(() => client.SendAsync(request)).GetAwaiter().GetResult();
                }
                catch (HttpRequestException ex)
                {
                    // The library reports failed token requests as ProtocolException; this stub
                    // throws InvalidOperationException, here and for a non-success status below.
                    throw new InvalidOperationException(endpoint.Location + ": " + (ex.InnerException ?? ex).Message, ex);
                }
                var text = Task.Run(() => response.Content.ReadAsStringAsync()).GetAwaiter().GetResult();
                if (!response.IsSuccessStatusCode)
                    throw new InvalidOperationException(string.Format("{0} {1}: {2}", (int)response.StatusCode, response.StatusCode, text));

                return ParseForm(text);
            }
        }
    }

    /// <summary>A consumer that calls the service with an access token already granted.</summary>
    public class WebConsumer : ConsumerBase
    {
        public WebConsumer(ServiceProviderDescription serviceDescription, IConsumerTokenManager tokenManager)
            : base(serviceDescription, tokenManager)
        {
        }

        public DelegatingHandler CreateAuthorizingHandler(string accessToken, HttpMessageHandler innerHandler)
        {
            return new AuthorizingHandler(this, accessToken, innerHandler);
        }

        private class AuthorizingHandler : DelegatingHandler
        {
            private readonly WebConsumer consumer;
            private readonly string accessToken;

            public AuthorizingHandler(WebConsumer consumer, string accessToken, HttpMessageHandler innerHandler)
                : base(innerHandler)
            {
                this.consumer = consumer;
                this.accessToken = accessToken;
            }

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                consumer.Authorize(request, accessToken, null, null);
                return base.SendAsync(request, cancellationToken);
            }
        }
    }
}
