// Stand-in for the phone's web authentication broker (Windows.Security.Authentication.Web): it
// shows the service's sign-in page, here a question on the console, and hands the result back to
// the app.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using Windows.ApplicationModel.Activation;
using Windows.UI.Xaml;

namespace Windows.Security.Authentication.Web
{
    public enum WebAuthenticationStatus
    {
        Success,
        UserCancel,
        ErrorHttp,
    }

    public sealed class WebAuthenticationResult
    {
        public WebAuthenticationResult(WebAuthenticationStatus responseStatus, string responseData)
        {
            ResponseStatus = responseStatus;
            ResponseData = responseData;
        }

        public WebAuthenticationStatus ResponseStatus { get; }

        public string ResponseData { get; }
    }

    public static class WebAuthenticationBroker
    {
        private static readonly Uri callbackUri = new Uri("ms-app://s-1-15-2-oauth20-mvvm/");

        public static Uri GetCurrentApplicationCallbackUri() => callbackUri;

        /// <summary>
        /// Does what the phone does, from the app's UI thread: suspends the app, shows the sign-in
        /// page, then activates the app again with the result.
        /// </summary>
        public static void AuthenticateAndContinue(Uri requestUri)
        {
            var app = Application.Current;
            app.Suspend();

            Console.Write("Pocket user name: ");
            var user = Console.ReadLine();
            var result = string.IsNullOrEmpty(user)
                ? new WebAuthenticationResult(WebAuthenticationStatus.UserCancel, null)
                : SignIn(requestUri, user);

            var args = new WebAuthenticationBrokerContinuationEventArgs(result);
            SynchronizationContext.Current.Post(_ => app.Activate(args), null);
        }

        /// <summary>
        /// Sends the user name to the sign-in page; a redirect to the app's callback address is a
        /// success.
        /// </summary>
        private static WebAuthenticationResult SignIn(Uri requestUri, string user)
        {
            using (var client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }))
            {
                var form = new[] { new KeyValuePair<string, string>("username", user) };
                var request = new HttpRequestMessage(HttpMethod.Post, requestUri) { Content = new FormUrlEncodedContent(form) };
                var location = client.Send(request).Headers.Location;
                return location != null && location.ToString().StartsWith(callbackUri.ToString())
                    ? new WebAuthenticationResult(WebAuthenticationStatus.Success, location.ToString())
                    : new WebAuthenticationResult(WebAuthenticationStatus.ErrorHttp, null);
            }
        }
    }
}
