/*
 * Sends a new-user signup to the server from directory account details. The constructor stores the
 * name, email and first and last names. SendRequestToServer builds a form-encoded body marked
 * source=ADAgent and posts it to the create-user URL, which carries the session ID.
 */
using TALRORO.APILibrary.API;
using TALRORO.Common.Util;

namespace APILibraryForWPF.API
{
    public class APISignupByAD : APISignup
    {
        private string _firstname;
        private string _lastname;

        public APISignupByAD(string name, string email, string firstName, string lastName)
        {
            username = name;
            this.EmailAddress = email;
            this._firstname = firstName;
            this._lastname = lastName;
        }

        public override void SendRequestToServer()
        {
            string _url = GetBaseUrlWithSessionID(APIURLsPool.API_CreatNewUser);
            // The password is inherited and not set by this constructor. The five values are
            // escaped in one UriUtil.EscapeDataString call and fill placeholders {0} to {4} in
            // order.
            string _body = string.Format("username={0}&password={1}&email={2}&firstname={3}&lastname={4}&source=ADAgent", UriUtil.EscapeDataString(username, password, EmailAddress, _firstname, _lastname));
            BeginSendRequest(_url, _body);
        }
    }
}
