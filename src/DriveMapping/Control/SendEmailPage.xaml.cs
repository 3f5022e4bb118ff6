/*
 * Sends a user's problem description, prefixed with environment and framework details, as an API
 * request to the support address given at construction. Send stays disabled until the description
 * has non-blank text. On click, the handler composes the body, starts the request and blocks for
 * up to ten seconds on an event that the request's callback sets. It then reports the result in a
 * CustomMsgBox.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using TALRORO.APILibrary.API;
using TALRORO.WindowsPhoneDataEntities.MOD;
using System.Windows.Media.Animation;
using System.DirectoryServices.AccountManagement;
using TALRORO.Common.Util;
using System.Windows.Media.Effects;
using TALRORO.APILibrary;

namespace TALRORO.DriveMapping.Control
{
    /// <summary>
    /// Interaction logic for SendEmailPage.xaml
    /// </summary>
    public partial class SendEmailPage : TALRORO.ADAgentLibrary.CustWindowBase
    {
        string _supportemail;
        string _subject;
        string _body;

        public SendEmailPage(string supportemail, string subject, string body)
        {
            InitializeComponent();

            _supportemail = supportemail;
            _subject = subject;
            _body = body;

            txtDescription.Focus();
            // Send starts grey and disabled so an empty description cannot be sent;
            // txtDescription_TextChanged later toggles both the colour and the enabled state.
            btnSendEmail.Foreground = new SolidColorBrush(Colors.LightGray);
            btnSendEmail.IsEnabled = false;
        }

        private void btnSendEmail_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ShowProgress("Sending email to WellaNo supporting...");
                btnSendEmail.IsEnabled = false;

                // Parts are separated by carriage returns: environment, framework version, a blank
                // line, the user comments, a blank line, then the existing body.
                string body = "Environment: " + APIConfig.UserAgent + "\rFramework version: " + APIConfig.XDotNetVersion + "\r\rUser Comments: " + txtDescription.Text + "\r\r" + _body;

                FuncResult<bool> ret = new FuncResult<bool>();

                ManualResetEvent mre = new ManualResetEvent(false);

                APISendEmail api = new APISendEmail(_supportemail, _subject, body, "ADAgent", "true");
                api.ActionCallback += (FuncResult<bool> exeResult) =>
                {
                    ret = exeResult;
                    mre.Set();
                };
                api.SendRequestToServer();

                // Blocks for at most 10000 ms; if the callback has not fired by then, ret is still
                // the instance created above.
                mre.WaitOne(10000);

                btnSendEmail.IsEnabled = true;
                HideProgress();

                // Success needs both Result and ObjValue to be true; anything else, including a
                // timeout, shows the status code and leaves the window open for a retry.
                if (ret.Result && ret.ObjValue)
                {
                    CustomMsgBox.Show("The event log has been sent to WellaNo support successfully.", this);
                    this.Close();
                }
                else
                {
                    CustomMsgBox.Show("Failed to send event log, please try again later. API Status Code=" + ret.status, this);
                }
            }
            catch (Exception ex)
            {
                LogUtil.LogError(ex.Message + "---" + ex.StackTrace);
                btnSendEmail.IsEnabled = true;
                HideProgress();
                CustomMsgBox.Show("Failed to send event log, please try again later. " + ex.Message, this);
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void txtDescription_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Whitespace-only text counts as empty, so a description of "   " keeps Send disabled.
            if (txtDescription.Text.Trim().Length == 0)
            {
                btnSendEmail.Foreground = new SolidColorBrush(Colors.LightGray);
                btnSendEmail.IsEnabled = false;
            }
            else
            {
                btnSendEmail.Foreground = new SolidColorBrush(Colors.Black);
                btnSendEmail.IsEnabled = true;
            }
        }
    }
}
