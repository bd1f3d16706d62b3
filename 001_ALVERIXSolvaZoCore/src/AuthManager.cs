/*
 * Signs a user in through FirebaseWebRequest with credentials all derived from one user string. It
 * keeps the returned ID token and response, so Token, UserId and IsAuthenticated can be read
 * afterwards. A failed sign-in (null response) leaves any earlier token and response in place.
 */
using System.Threading.Tasks;

namespace ALVERIX.SolvaZo.Core
{
    public class AuthManager
    {
        #region Public fields

        public string Token => _authToken;

        /// <summary>
        /// Returns the email from the sign-in response, and null before any successful sign-in.
        /// </summary>
        public string UserId => _signInResponse?.email;

        /// <summary>
        /// True once a non-empty ID token has been stored by SignIn.
        /// </summary>
        public bool IsAuthenticated => !string.IsNullOrEmpty(_authToken);

        #endregion

        #region Private fields

        private string _authToken;
        private FirebaseSignInResponse _signInResponse;
        #endregion

        #region Public methods

        public async Task<bool> SignIn(string user)
        {
            string user_psw = user.GetHashCode().ToString();

            // The email, custom token and password all come from the same user string, which is
            // the only input SignIn needs.
            RequestBody requestBody = new RequestBody
            {
                email = user + "@Alverix.com",
                customToken = user,
                password = user_psw,
                returnSecureToken = true
            };

            FirebaseSignInResponse loginResponse = await FirebaseWebRequest.SignIn(requestBody);
            // A null response means no usable result; the previous state is kept and false is
            // returned.
            if (loginResponse != null)
            {
                _authToken = loginResponse.idToken;
                _signInResponse = loginResponse;
                return true;
            }
            return false;
        }

        #endregion

        #region Private structs

        public class RequestBody
        {
            public string email;
            public string password;
            public string customToken;
            public bool returnSecureToken;
        }

        // Structs for JSON parsing
        public class FirebaseSignInResponse
        {
            public string kind;
            public string localId;
            public string email;
            public string displayName;
            public string idToken;
            public string registered;
            public string refreshToken;
            public string expiresIn;

            /// <summary>
            /// The output includes idToken and refreshToken.
            /// </summary>
            public override string ToString()
            {
                return "kind: " + kind +
                    ", localId: " + localId +
                    ", email: " + email +
                    ", displayName: " + displayName +
                    ", idToken: " + idToken +
                    ", registered: " + registered +
                    ", refreshToken: " + refreshToken +
                    ", expiresIn: " + expiresIn;
            }
        }
        #endregion
    }
}
