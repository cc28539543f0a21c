using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using Windows.Security.Authentication.Web;
using System.Threading.Tasks;
using Windows.ApplicationModel.Activation;

namespace OAuth20_MVVM.ViewModel
{
    /// <summary>
    /// Sign-in runs in steps: request a code, show the sign-in page, then trade the code for a
    /// token. _code and _token stay on this instance between the steps.
    /// </summary>
    public class MainViewModel : ViewModelBase, IWebAuthenticationContinuable
    {
        #region Private members

        private RelayCommand _authenticationCommand;

        private bool _authenticated;

        /// <summary>
        /// Etat d'authentification
        /// </summary>
        public bool Authenticated
        {
            get { return _authenticated; }
            private set
            {
                // Set raises PropertyChanged only when the value actually changes.
                Set(() => Authenticated, ref _authenticated, value);
            }
        }

        private string _code;

        private string _token;

        private string _username;
        /// <summary>
        /// Nom d'utilisateur récupéré par l'API
        /// </summary>
        public string Username
        {
            get { return _username; }
            private set
            {
                _username = value;
                // AuthenticatedMessage is built from Username, so it must be notified again here.
                RaisePropertyChanged(() => AuthenticatedMessage);
            }
        }
        /// <summary>
        /// Message de bienvenue
        /// </summary>
        public string AuthenticatedMessage { get { return string.Format("Welcome {0}", Username); } }

        /// <summary>
        /// Consumer Key vers le service utilisé
        /// </summary>
        public string ConsumerKey
        {
            get { return "<# VOTRE CONSUMER KEY #>"; }
        }

        /// <summary>
        /// Adresse du service Pocket (variable d'environnement POCKET_URL, sinon getpocket.com)
        /// </summary>
        public string PocketUrl
        {
            get { return Environment.GetEnvironmentVariable("POCKET_URL") ?? "https://getpocket.com"; }
        }

        /// <summary>
        /// Commande BindAble lanceant le processus d'authentification
        /// </summary>
        public RelayCommand AuthenticationCommand
        {
            get
            {
                // Created on first read; every later read returns the same command.
                return _authenticationCommand ??
                    (_authenticationCommand = new RelayCommand(StartAuthenticationProcess));
            }
        }

        #endregion

        #region Public members

        public MainViewModel()
        {
            _authenticated = false;
        }

        #endregion

        #region Private members

        /// <summary>
        /// Méthode permettant la gestion de la réponse d'authentification
        /// </summary>
        /// <param name="args">Arguments de la réponse de l'API</param>
        public async void ContinueWebAuthentication(WebAuthenticationBrokerContinuationEventArgs args)
        {
            switch (args.WebAuthenticationResult.ResponseStatus)
            {
                case WebAuthenticationStatus.Success:
                    await ConvertRequestToken();
                    break;
                case WebAuthenticationStatus.UserCancel:
                    return;
                case WebAuthenticationStatus.ErrorHttp:
                    return;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Reached only after Success; cancel and HTTP error return earlier and leave
            // Authenticated as it was. An empty or missing token gives false.
            Authenticated = !string.IsNullOrEmpty(_token);
        }

        /// <summary>
        /// Démarrer la procédure d'authentification
        /// </summary>
        private async void StartAuthenticationProcess()
        {
            // The code must be stored before the sign-in URL is built, because that URL embeds it.
            await GetPocketCodeTask();
            // Without a code (the request was refused), the sign-in page is not shown.
            if (_code != null)
                GetUserAuthorization();
        }

        /// <summary>
        /// Requêter le code d'authentification
        /// </summary>
        private async Task GetPocketCodeTask()
        {
            using (var request = new HttpRequestMessage(HttpMethod.Post, new Uri(PocketUrl + "/v3/oauth/request")))
            {
                using (var client = new HttpClient())
                {
                    // Préparation de l'url de retour et de la consumer key
                    var content = new List<KeyValuePair<string, string>>();
                    content.Add(new KeyValuePair<string, string>("consumer_key", ConsumerKey));
                    // The same callback URI is sent again in the sign-in URL.
                    content.Add(new KeyValuePair<string, string>("redirect_uri", WebAuthenticationBroker.GetCurrentApplicationCallbackUri().ToString()));

                    request.Content = new FormUrlEncodedContent(content);

                    // Récupération du code
                    var response = await client.SendAsync(request);

                    // For a body like "code=abc", the part after the first '=' is kept: "abc".
                    // A refused request (bad key, server error) leaves no code.
                    _code = response.IsSuccessStatusCode ? (await response.Content.ReadAsStringAsync()).Split('=')[1] : null;
                }
            }
        }

        /// <summary>
        /// Affichage de la fenêtre d'authentification à l'utilisateur
        /// </summary>
        private void GetUserAuthorization()
        {
            var authorizeURL = new Uri($"{PocketUrl}/auth/authorize?mobile=1&request_token={_code}&redirect_uri={WebAuthenticationBroker.GetCurrentApplicationCallbackUri()}");
            // The app is suspended here; the result comes back through ContinueWebAuthentication,
            // not as a return value.
            WebAuthenticationBroker.AuthenticateAndContinue(authorizeURL);
        }

        /// <summary>
        /// Conversion du code en access token
        /// </summary>
        private async Task ConvertRequestToken()
        {
            using (var request = new HttpRequestMessage(HttpMethod.Post, new Uri(PocketUrl + "/v3/oauth/authorize")))
            {
                using (var client = new HttpClient())
                {

                    var content = new List<KeyValuePair<string, string>>();
                    content.Add(new KeyValuePair<string, string>("consumer_key", ConsumerKey));
                    // The code from the first request, kept on this instance while the sign-in
                    // page was shown.
                    content.Add(new KeyValuePair<string, string>("code", _code));

                    request.Content = new FormUrlEncodedContent(content);

                    var response = await client.SendAsync(request);

                    // Une fois le code envoyé, on récupère l'access token
                    await ParseAccessToken(response);
                }
            }
        }

        /// <summary>
        /// Parsing de la réponse pour trouver le token
        /// </summary>
        /// <param name="response">Réponse de l'API</param>
        private async Task ParseAccessToken(HttpResponseMessage response)
        {
            var tokenResponse = await response.Content.ReadAsStringAsync();

            // For "access_token=t&username=u", tokenValue is "access_token=t" and username is
            // "username=u". Without '&', both hold the whole body and the checks below filter
            // them.
            var tokenValue = tokenResponse.Contains("&") ? tokenResponse.Split('&').FirstOrDefault(x => x.Contains("token")) : tokenResponse;
            var username = tokenResponse.Contains("&") ? tokenResponse.Split('&').FirstOrDefault(x => x.Contains("username")) : tokenResponse;

            if (!string.IsNullOrEmpty(tokenValue) && tokenValue.Contains("token"))
            {
                // Keeps the text between the first and second '=', so "access_token=t" gives "t".
                _token = tokenValue.Split('=')[1];
            }

            if (!string.IsNullOrEmpty(username) && username.Contains("username"))
            {
                Username = WebUtility.UrlDecode(username.Split('=')[1]);
            }
        }

        #endregion


    }
}
