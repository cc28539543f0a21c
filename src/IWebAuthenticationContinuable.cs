/*
 * Lets a type receive the broker's result when web authentication resumes the app.
 */
using Windows.ApplicationModel.Activation;

interface IWebAuthenticationContinuable
{
    void ContinueWebAuthentication(WebAuthenticationBrokerContinuationEventArgs args);
}
