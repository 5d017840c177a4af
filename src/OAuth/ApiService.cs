/*
 * Builds the OAuth 1.0 provider description that OAuthWrapper gives to both of its consumers.
 * Request and access tokens come from the same tokenservice path by POST, user authorization uses
 * the tokengrant path by GET, and messages are signed with HMAC-SHA1.
 */
using System;
using System.Linq;
using DotNetOpenAuth.OAuth;
using DotNetOpenAuth.Messaging;
using DotNetOpenAuth.OAuth.ChannelElements;
 
namespace StreamApiTestClient.OAuth
{
    public static class ApiService
    {
        public static ServiceProviderDescription GetDescription( string baseUri )
        {
            // Paths are appended by plain concatenation, so a baseUri ending in a slash yields a
            // doubled slash before oauth.
            var reqUri = String.Concat( baseUri, "/oauth/tokenservice" );
            var authUri = String.Concat( baseUri, "/oauth/tokengrant" );
            var accessUri = String.Concat( baseUri, "/oauth/tokenservice" );

            return new ServiceProviderDescription()
            {
                RequestTokenEndpoint = new MessageReceivingEndpoint(reqUri, HttpDeliveryMethods.PostRequest),
                UserAuthorizationEndpoint = new MessageReceivingEndpoint(authUri, HttpDeliveryMethods.GetRequest),
                AccessTokenEndpoint = new MessageReceivingEndpoint(accessUri, HttpDeliveryMethods.PostRequest),
                ProtocolVersion = DotNetOpenAuth.OAuth.ProtocolVersion.V10,
                TamperProtectionElements = new ITamperProtectionChannelBindingElement[] { new HmacSha1SigningBindingElement() }
            };
        }
    }

}
