using System.Windows.Forms;
using Xunit;

namespace StreamApiTestClient.Tests
{
    public class AuthFormTests
    {
        private static string Press(Form form, string button, string box)
        {
            ((Button)form.Controls[button]).PerformClick();
            return form.Controls[box].Text;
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
    }
}
