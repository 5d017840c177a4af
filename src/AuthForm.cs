/*
 * A Windows Forms window runs a three-step OAuth check. One button asks the injected wrapper to
 * begin authorization and shows the returned URL. A second button completes authorization and
 * saves the access token to application settings. A third button asks the injected API client for
 * the user name. Nothing in the form enforces the order of the steps, and each handler catches its
 * exceptions and shows them as text.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Settings = StreamApiTestClient.Properties.Settings;
using StreamApiTestClient.OAuth;

namespace StreamApiTestClient
{
    public class AuthForm : Form
    {
        private readonly OAuthWrapper oAuthWrapper;
        private readonly ApiClient apiClient;

        private System.ComponentModel.IContainer components;
        private Button StartAuthBt;
        private Button CompleteAuthBt;
        private TextBox textBox1;
        private Button userInfoBt;
        private TextBox textBox2;

        public AuthForm(OAuthWrapper oAuthWrapper, ApiClient apiClient)
        {
            this.oAuthWrapper = oAuthWrapper;
            this.apiClient = apiClient;
            InitializeComponent();
        }

        private void StartAuthBt_Click(object sender, EventArgs e)
        {
            try
            {
                var authUrl = oAuthWrapper.BeginAuth();
                // The URL is only displayed, not opened; the message tells the user to grant
                // access there before pressing CompleteAuth.
                textBox1.Text = "Hit this url: " + authUrl + " , login as user, and grant access rights for this test application";
            }
            catch (Exception ex)
            {
                textBox1.Text = "Could not get requestToken" + Environment.NewLine + ex.Message;
            }
        }

        private void CompleteAuthBt_Click(object sender, EventArgs e)
        {
            try
            {
                var accessToken = oAuthWrapper.CompleteAuth("");
                textBox1.Text = "AccessToken granted token: " + accessToken;
                // The token is assigned before Save, so Save writes it to the settings store and
                // it outlives this session.
                Settings.Default.AccessToken = accessToken;
                Settings.Default.Save();
            }
            catch (Exception ex)
            {
                textBox1.Text = "Could not get accessToken" + Environment.NewLine + ex.Message;
            }
        }

        private void userInfoBt_Click(object sender, EventArgs e)
        {
            try
            {
                var userName = apiClient.GetUserName();
                textBox2.Text = "UserName: " + userName;
            }
            catch (Exception ex)
            {
                textBox1.Text = "Could access service" + Environment.NewLine + ex.Message;

            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the controls and attaches each button's Click handler; layout is suspended while
        /// properties are set and resumed once at the end.
        /// </summary>
        private void InitializeComponent()
        {
            StartAuthBt = new Button();
            CompleteAuthBt = new Button();
            textBox1 = new TextBox();
            userInfoBt = new Button();
            textBox2 = new TextBox();
            SuspendLayout();

            StartAuthBt.Location = new Point(12, 12);
            StartAuthBt.Name = "StartAuthBt";
            StartAuthBt.Size = new Size(86, 23);
            StartAuthBt.TabIndex = 0;
            StartAuthBt.Text = "StartAuth";
            StartAuthBt.UseVisualStyleBackColor = true;
            StartAuthBt.Click += new EventHandler(StartAuthBt_Click);

            CompleteAuthBt.Location = new Point(12, 105);
            CompleteAuthBt.Name = "CompleteAuthBt";
            CompleteAuthBt.Size = new Size(86, 23);
            CompleteAuthBt.TabIndex = 1;
            CompleteAuthBt.Text = "CompleteAuth";
            CompleteAuthBt.UseVisualStyleBackColor = true;
            CompleteAuthBt.Click += new EventHandler(CompleteAuthBt_Click);

            textBox1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            textBox1.Location = new Point(12, 41);
            textBox1.Multiline = true;
            textBox1.Name = "textBox1";
            textBox1.Size = new Size(734, 58);
            textBox1.TabIndex = 2;

            userInfoBt.Location = new Point(12, 134);
            userInfoBt.Name = "userInfoBt";
            userInfoBt.Size = new Size(86, 23);
            userInfoBt.TabIndex = 3;
            userInfoBt.Text = "GetUserInfo";
            userInfoBt.UseVisualStyleBackColor = true;
            userInfoBt.Click += new EventHandler(userInfoBt_Click);

            textBox2.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            textBox2.Location = new Point(12, 163);
            textBox2.Multiline = true;
            textBox2.Name = "textBox2";
            textBox2.Size = new Size(734, 82);
            textBox2.TabIndex = 4;

            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(758, 271);
            Controls.Add(textBox2);
            Controls.Add(userInfoBt);
            Controls.Add(textBox1);
            Controls.Add(CompleteAuthBt);
            Controls.Add(StartAuthBt);
            Name = "AuthForm";
            Text = "AuthForm";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
