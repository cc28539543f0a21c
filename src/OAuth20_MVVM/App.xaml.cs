/*
 * Puts a Frame in the window and, when the frame is empty, navigates it to MainPage. Later
 * activations carrying a web authentication broker continuation are passed to the shown page's
 * data context if it implements the continuation interface. Both paths end by activating the
 * window.
 */
using System;
using System.Diagnostics;
using Windows.ApplicationModel;
using Windows.ApplicationModel.Activation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace OAuth20_MVVM
{
    public sealed partial class App : Application
    {
        public App()
        {
            this.InitializeComponent();

            this.Suspending += OnSuspending;
        }

        protected override void OnLaunched(LaunchActivatedEventArgs e)
        {
            // Do not repeat app initialization when already running, just ensure that
            // the window is active
            if (Debugger.IsAttached)
            {
                this.DebugSettings.EnableFrameRateCounter = true;
            }

            // An existing frame is reused, so a relaunch keeps the current page rather than
            // rebuilding navigation.
            Frame rootFrame = Window.Current.Content as Frame;
            if (rootFrame == null)
            {
                rootFrame = new Frame();
                rootFrame.CacheSize = 1;

                Window.Current.Content = rootFrame;
            }

            if (rootFrame.Content == null)
            {
                // A false result means MainPage could not be created, which stops the launch with
                // an exception.
                if (!rootFrame.Navigate(typeof(MainPage), e.Arguments))
                {
                    throw new Exception("Failed to create initial page");
                }
            }

            Window.Current.Activate();
        }

        protected override void OnActivated(IActivatedEventArgs e)
        {
            // The sign-in result goes to the shown page's view model.
            var continuation = e as WebAuthenticationBrokerContinuationEventArgs;
            // The null-conditional casts leave continuable null when the window holds no frame or
            // page, so the call is skipped.
            var page = (Window.Current.Content as Frame)?.Content as Page;
            var continuable = page?.DataContext as IWebAuthenticationContinuable;
            if (continuation != null && continuable != null)
            {
                continuable.ContinueWebAuthentication(continuation);
            }

            Window.Current.Activate();
        }

        private void OnSuspending(object sender, SuspendingEventArgs e)
        {
            // The deferral is completed at once, so suspension is not delayed.
            var deferral = e.SuspendingOperation.GetDeferral();
            deferral.Complete();
        }
    }
}
