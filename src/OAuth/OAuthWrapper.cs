/*
 * Runs an OAuth 1.0 desktop sign-in and then supplies an HttpClient handler that signs requests
 * with the access token. One in-memory token manager is shared by a DesktopConsumer, which obtains
 * tokens, and a WebConsumer, which signs requests. Call BeginAuth, then CompleteAuth with the
 * verifier, then GetRequestHandler; the request token passes between the first two through a
 * private field.
 */
using DotNetOpenAuth.Messaging;
using DotNetOpenAuth.OAuth;
using DotNetOpenAuth.OAuth.ChannelElements;
using DotNetOpenAuth.OAuth.Messages;
using System;
using System.Collections.Generic;
using System.Net.Http;
 
namespace StreamApiTestClient.OAuth
{
    public class OAuthWrapper
    {
        public DesktopConsumer Consumer { get; set; }
        public WebConsumer WebConsumer { get; set; }
        public string ConsumerKey { get; set; }
        public string ConsumerSecret { get; set; }
        public string AccessToken { get; set; }
        InMemoryTokenManager _memoryTokenManager { get; set; }
         
        private string RequestToken = "";
        private readonly string baseUri = "";
        public OAuthWrapper(string consumer_key, string consumer_secret, string baseUri)
        {
            this.ConsumerKey = consumer_key;
            this.ConsumerSecret = consumer_secret;
            this.baseUri = baseUri;
            _memoryTokenManager = new InMemoryTokenManager(ConsumerKey, ConsumerSecret);
            var description = ApiService.GetDescription(baseUri);
            Consumer = new DesktopConsumer(description, _memoryTokenManager);
            WebConsumer = new WebConsumer(description, _memoryTokenManager);
        }

        /// <summary>
        /// Forwards to the token manager instance that both consumers share.
        /// </summary>
        public void SetSecretForTokenManager(string secret, string token)
        {
            _memoryTokenManager.SetSecretForTokenManager(secret, token);
        }
        public string BeginAuth()
        {
            var extraParameters = new Dictionary<string, string>();
            // Obtains a request token into the RequestToken field and returns the URL the user
            // must visit; no request or redirect parameters are added.
            Uri authorizationUri = Consumer.RequestUserAuthorization(
                extraParameters,
                null,
                out RequestToken);

            return authorizationUri.AbsoluteUri;
        }
         
        public string CompleteAuth( string verifier )
        {
            // Exchanges the request token saved by BeginAuth plus the verifier for an access
            // token, kept for GetRequestHandler.
            var accessTokenResponse = Consumer.ProcessUserAuthorization( RequestToken, verifier );
            AccessToken = accessTokenResponse.AccessToken;
            return accessTokenResponse.AccessToken;
        }
         
        public DelegatingHandler GetRequestHandler( HttpMessageHandler innerHandler)
        {
            // AccessToken stays null until CompleteAuth succeeds, so calling this earlier throws.
            if( string.IsNullOrWhiteSpace(AccessToken) )
            {
                throw new Exception( "Invalid access token. You have to authorize first before using any commands" );
            }
 
            return WebConsumer.CreateAuthorizingHandler(   AccessToken,
                innerHandler);
        }

        public IConsumerTokenManager TokenManager { get { return Consumer.TokenManager; } }
    }
}
