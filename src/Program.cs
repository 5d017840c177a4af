using System;
using System.Windows.Forms;
using Settings = StreamApiTestClient.Properties.Settings;
using StreamApiTestClient.OAuth;

namespace StreamApiTestClient
{
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            Application.Run(CreateAuthForm());
        }

        /// <summary>
        /// Builds the OAuth wrapper, the API client and the window from the settings.
        /// </summary>
        public static AuthForm CreateAuthForm()
        {
            var oAuthWrapper = CreateOAuthWrapper();
            return new AuthForm(oAuthWrapper, CreateApiClient(oAuthWrapper, null));
        }

        /// <summary>
        /// An OAuth wrapper for the settings' service and consumer.
        /// </summary>
        public static OAuthWrapper CreateOAuthWrapper()
        {
            var settings = Settings.Default;
            return new OAuthWrapper(settings.ConsumerKey, settings.ConsumerSecret, settings.BaseUri);
        }

        /// <summary>
        /// An API client for the settings' service that logs to the given box, or nowhere when it is null.
        /// </summary>
        public static ApiClient CreateApiClient(OAuthWrapper oAuthWrapper, RichTextBox log)
        {
            return new ApiClient(Settings.Default.BaseUri, log, oAuthWrapper, new WindowsFormsSynchronizationContext());
        }
    }
}
