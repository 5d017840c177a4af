/*
 * Exposes the program's settings through one shared synchronized instance: the service address and
 * consumer credentials are read-only, and only the access token can be set and saved.
 */
using System.Configuration;

namespace StreamApiTestClient.Properties
{
    /// <summary>
    /// The program's settings; their defaults stand in App.config.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        /// <summary>
        /// User scoped, so a value set here is stored per user by Save and read back by Reload; the
        /// empty default stands for no token yet.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string AccessToken
        {
            get { return (string)this["AccessToken"]; }
            set { this["AccessToken"] = value; }
        }

        /// <summary>
        /// The default is the address the server stub is started on.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("http://localhost:5080")]
        public string BaseUri
        {
            get { return (string)this["BaseUri"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("testclient")]
        public string ConsumerKey
        {
            get { return (string)this["ConsumerKey"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("testclientsecret")]
        public string ConsumerSecret
        {
            get { return (string)this["ConsumerSecret"]; }
        }
    }
}
