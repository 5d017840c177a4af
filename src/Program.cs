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
            var settings = Settings.Default;
            var oAuthWrapper = new OAuthWrapper(settings.ConsumerKey, settings.ConsumerSecret, settings.BaseUri);
            var apiClient = new ApiClient(settings.BaseUri, null, oAuthWrapper, new WindowsFormsSynchronizationContext());
            return new AuthForm(oAuthWrapper, apiClient);
        }
    }
}
