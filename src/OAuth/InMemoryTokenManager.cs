/*
 * Keeps the consumer key and secret fixed at construction and maps each token to its secret, so
 * the signing code can look up the secret for the token it sends. Request tokens are added when
 * issued and replaced by the access token once it is granted.
 */
using System.Collections.Generic;
using DotNetOpenAuth.OAuth.ChannelElements;

namespace StreamApiTestClient.OAuth
{
    /// <summary>
    /// Holds the consumer key and secret, and the tokens with their secrets, in memory for this session.
    /// </summary>
    public class InMemoryTokenManager : IConsumerTokenManager
    {
        private readonly Dictionary<string, string> tokensAndSecrets = new Dictionary<string, string>();

        public InMemoryTokenManager(string consumerKey, string consumerSecret)
        {
            ConsumerKey = consumerKey;
            ConsumerSecret = consumerSecret;
        }

        public string ConsumerKey { get; private set; }

        public string ConsumerSecret { get; private set; }

        public string GetTokenSecret(string token)
        {
            // An unknown token throws KeyNotFoundException rather than giving null.
            return tokensAndSecrets[token];
        }

        public void StoreNewRequestToken(string requestToken, string requestTokenSecret)
        {
            tokensAndSecrets[requestToken] = requestTokenSecret;
        }

        public void ExpireRequestTokenAndStoreNewAccessToken(string requestToken, string accessToken, string accessTokenSecret)
        {
            tokensAndSecrets.Remove(requestToken);
            tokensAndSecrets[accessToken] = accessTokenSecret;
        }

        /// <summary>
        /// The secret comes first and the token second, unlike the other setters; an existing
        /// secret for the token is overwritten.
        /// </summary>
        public void SetSecretForTokenManager(string secret, string token)
        {
            tokensAndSecrets[token] = secret;
        }
    }
}
