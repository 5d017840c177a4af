/*
 * Drives the authorization window by clicking its buttons and reading its text boxes, with Grant
 * standing in for the user's browser, against the server at the settings' address. The tests cover
 * a user-info request made before any authorization, a full grant whose token must reach the saved
 * settings, and a completion attempted before the grant.
 */
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using StreamApiTestClient.Properties;
using Xunit;

namespace StreamApiTestClient.Tests
{
    [Collection("server")]
    public class AuthFormTests
    {
        /// <summary>
        /// Buttons and boxes are looked up by control name, so renaming one in the form breaks
        /// these tests.
        /// </summary>
        private static string Press(Form form, string button, string box)
        {
            ((Button)form.Controls[button]).PerformClick();
            return form.Controls[box].Text;
        }

        /// <summary>What the user does in the browser: opens the grant URL and grants access as userName.</summary>
        internal static void Grant(string url, string userName)
        {
            // The user name is appended with "&", so the URL must already carry a query (the
            // request token); the name is sent unescaped.
            using (var client = new HttpClient())
                client.GetStringAsync(url + "&userName=" + userName).Wait();
        }

        [Fact]
        public void GetUserInfoBeforeAuthorizingShowsTheReason()
        {
            using (var form = Program.CreateAuthForm())
            {
                form.Show();
                var text = Press(form, "userInfoBt", "textBox1");
                Assert.StartsWith("Could access service", text);
                Assert.Contains("Invalid access token", text);
            }
        }

        [Fact]
        public void GrantedAuthorizationSavesTheTokenAndShowsTheUser()
        {
            using (var form = Program.CreateAuthForm())
            {
                form.Show();
                Grant(Regex.Match(Press(form, "StartAuthBt", "textBox1"), @"^Hit this url: (\S+)").Groups[1].Value, "alice");
                var token = Regex.Match(Press(form, "CompleteAuthBt", "textBox1"), "^AccessToken granted token: (\\w+)$").Groups[1].Value;
                Assert.NotEmpty(token);
                // Reload re-reads the stored settings, so the check proves the token was saved and
                // not only held in memory.
                Settings.Default.Reload();
                Assert.Equal(token, Settings.Default.AccessToken);
                Assert.Equal("UserName: alice", Press(form, "userInfoBt", "textBox2"));
            }
        }

        [Fact]
        public void CompleteAuthBeforeGrantingShowsTheReason()
        {
            using (var form = Program.CreateAuthForm())
            {
                form.Show();
                Assert.StartsWith("Hit this url: ", Press(form, "StartAuthBt", "textBox1"));
                var text = Press(form, "CompleteAuthBt", "textBox1");
                Assert.StartsWith("Could not get accessToken", text);
                // The server refuses an ungranted request token with 401, and that status must
                // reach the text box.
                Assert.Contains("401", text);
            }
        }
    }
}
