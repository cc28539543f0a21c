// Stand-in for the Windows Runtime's app model (Windows.ApplicationModel): what the phone hands the
// app when it suspends, launches or activates it.
using Windows.Security.Authentication.Web;

namespace Windows.ApplicationModel
{
    public sealed class SuspendingEventArgs
    {
        public SuspendingOperation SuspendingOperation { get; } = new SuspendingOperation();
    }

    public sealed class SuspendingOperation
    {
        internal int Open;

        /// <summary>
        /// The host's side: whether a deferral that the app took still holds the suspension off.
        /// </summary>
        public bool Deferred => Open > 0;

        public SuspendingDeferral GetDeferral()
        {
            Open++;
            return new SuspendingDeferral(this);
        }
    }

    public sealed class SuspendingDeferral
    {
        private readonly SuspendingOperation operation;

        internal SuspendingDeferral(SuspendingOperation operation)
        {
            this.operation = operation;
        }

        public void Complete() => operation.Open--;
    }
}

namespace Windows.ApplicationModel.Activation
{
    public interface IActivatedEventArgs
    {
    }

    public sealed class LaunchActivatedEventArgs : IActivatedEventArgs
    {
        public string Arguments { get; } = "";
    }

    public sealed class WebAuthenticationBrokerContinuationEventArgs : IActivatedEventArgs
    {
        public WebAuthenticationBrokerContinuationEventArgs(WebAuthenticationResult result)
        {
            WebAuthenticationResult = result;
        }

        public WebAuthenticationResult WebAuthenticationResult { get; }
    }
}
