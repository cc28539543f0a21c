using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

using System.Net.Http;
using System.Threading.Tasks;
using Windows.Security.Authentication.Web;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace OAuth20_MVVM.ViewModel
{
    /// <summary>
    /// This class contains properties that a View can data bind to.
    /// <para>
    /// See http://www.galasoft.ch/mvvm
    /// </para>
    /// </summary>
    public class MainViewModel : ViewModelBase
    {
        /// <summary>
        /// Gets or sets a value indicating whether is authenticated.
        /// </summary>
        /// <value>
        /// <c>true</c> if authenticated; otherwise, <c>false</c>.
        /// </value>
        public bool Authenticated
        {
            get { return this._authenticated; }
            // MVVM Light's Set raises PropertyChanged only when the new value differs from the
            // stored one.
            private set { this.Set(() => this.Authenticated, ref this._authenticated, value); }
        }

        private RelayCommand _authenticationCommand;
        private bool _authenticated;

        private String _code;

        private String _token;

        private String _username;

        /// <summary>
        /// Gets the username.
        /// </summary>
        /// <value>
        /// The username.
        /// </value>
        public String Username
        {
            get { return _username; }
            private set
            {
                _username = value;
                // Notifies AuthenticatedMessage because that text is built from Username.
                this.RaisePropertyChanged(() => this.AuthenticatedMessage);
            }
        }

        /// <summary>
        /// Gets the authenticated message.
        /// </summary>
        /// <value>
        /// The authenticated message.
        /// </value>
        public String AuthenticatedMessage => $"Welcome {Username}";

        /// <summary>
        /// Gets the consumer key.
        /// </summary>
        /// <value>
        /// The consumer key.
        /// </value>
        public String ConsumerKey => "<# VOTRE CONSUMER KEY #>";

        /// <summary>
        /// Gets the authentication command.
        /// </summary>
        /// <value>
        /// The authentication command.
        /// </value>
        public RelayCommand AuthenticationCommand =>
            this._authenticationCommand ?? (this._authenticationCommand = new RelayCommand(this.StartAuthenticationProcess));

        /// <summary>
        /// Initializes a new instance of the <see cref="MainViewModel"/> class.
        /// </summary>
        public MainViewModel()
        {
            // Assigns the field directly, so no PropertyChanged is raised during construction.
            this._authenticated = false;
        }

        /// <summary>
        /// Starts the authentication process.
        /// </summary>
        private async void StartAuthenticationProcess()
        {
            // The request code must be stored before the authorize address is built from it.
            await this.GetPocketCodeTask();

            // Request user authorization; without a code (the request was refused), it is not asked.
            if (this._code != null)
                this.GetUserAuthorization();
        }

        /// <summary>
        /// Gets the pocket code task.
        /// </summary>
        /// <returns></returns>
        private async Task GetPocketCodeTask()
        {
            // A new HttpClient is created and disposed for each request.
            using (var message = new HttpRequestMessage(HttpMethod.Post, new Uri("https://getpocket.com/v3/oauth/request")))
            {
                using (var httpClient = new HttpClient())
                {
                    var values = new List<KeyValuePair<string, string>>();
                    values.Add(new KeyValuePair<string, string>("consumer_key", this.ConsumerKey));
                    // The redirect address is the app's WebAuthenticationBroker callback URI, the
                    // same one placed in the authorize address.
                    values.Add(
                        new KeyValuePair<string, string>("redirect_uri",
                            $"{WebAuthenticationBroker.GetCurrentApplicationCallbackUri()}"));

                    // FormUrlEncodedContent escapes each pair and sends them as an
                    // application/x-www-form-urlencoded body.
                    message.Content = new FormUrlEncodedContent(values);

                    var response = await httpClient.SendAsync(message);
                    var queryString = await response.Content.ReadAsStringAsync();

                    // Takes the text after the first '=' as the code, so "code=abc" yields "abc";
                    // a refused request (bad key, server error) leaves no code.
                    this._code = response.IsSuccessStatusCode ? queryString.Split('=')[1] : null;
                }
            }
        }

        /// <summary>
        /// Requests the user authorization.
        /// </summary>
        private void GetUserAuthorization()
        {
            var setupUri =
                new Uri(
                    $"https://getpocket.com/auth/authorize?mobile=1&request_token={this._code}&redirect_uri={WebAuthenticationBroker.GetCurrentApplicationCallbackUri()}");
        }

        /// <summary>
        /// Converts the request token.
        /// </summary>
        /// <returns></returns>
        private async Task ConvertRequestToken()
        {
            using (var message = new HttpRequestMessage(HttpMethod.Post, new Uri("https://getpocket.com/v3/oauth/authorize")
                ))
            {
                using (var httpClient = new HttpClient())
                {
                    var values = new List<KeyValuePair<string, string>>();
                    values.Add(new KeyValuePair<string, string>("consumer_key", this.ConsumerKey));
                    // Sends the request code stored by GetPocketCodeTask together with the same
                    // consumer key.
                    values.Add(new KeyValuePair<string, string>("code", this._code));

                    message.Content = new FormUrlEncodedContent(values);

                    var response = await httpClient.SendAsync(message);

                    await this.ParseAccessToken(response);
                }
            }
        }

        /// <summary>
        /// Parses the access token.
        /// </summary>
        /// <param name="response">The response.</param>
        /// <returns></returns>
        private async Task ParseAccessToken(HttpResponseMessage response)
        {
            // For "access_token=abc&username=bob", _token becomes "abc" and Username becomes
            // "bob".
            string queryString = await response.Content.ReadAsStringAsync();

            // With '&', the first segment containing "token" is picked; without it, the whole body
            // is tested.
            var token = queryString;

            // Token part
            if (token.Contains("&"))
                token = token.Split('&').FirstOrDefault(x => x.Contains("token"));

            // Same selection for the username segment; no matching segment leaves null.
            var username = queryString;

            // Username part
            if (queryString.Contains("&"))
                username = queryString.Split('&').FirstOrDefault(x => x.Contains("username"));

            // A missing or non-matching segment leaves the previous _token unchanged.
            if (!string.IsNullOrEmpty(token) && token.Contains("token"))
                this._token = token.Split('=')[1];

            // Setting Username also refreshes AuthenticatedMessage, e.g. "Welcome bob".
            if (!string.IsNullOrEmpty(username) && username.Contains("username"))
                Username = WebUtility.UrlDecode(username.Split('=')[1]);
        }
    }
}
