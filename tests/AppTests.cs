using System;
using System.IO;
using GalaSoft.MvvmLight.Ioc;
using OAuth20_MVVM;
using OAuth20_MVVM.ViewModel;
using Pocket;
using Windows.ApplicationModel;
using Windows.ApplicationModel.Activation;
using Windows.Security.Authentication.Web;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Xunit;

// The tests share Application.Current, Window.Current, SimpleIoc.Default and the console.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class AppTests : IDisposable
{
    private readonly PocketServer pocket = new PocketServer();

    public AppTests()
    {
        Environment.SetEnvironmentVariable("POCKET_URL", pocket.BaseAddress);
        // SimpleIoc.Default is process-wide, so this clears what an earlier test's App left in it.
        SimpleIoc.Default.Reset();
        Window.Current.Content = null;
    }

    public void Dispose() => pocket.Dispose();

    private static MainViewModel Main => (MainViewModel)((Page)((Frame)Window.Current.Content).Content).DataContext;

    private static void Tap(string consoleInput)
    {
        Console.SetIn(new StringReader(consoleInput));
        // Run returns only once the command and the work it posts, including the broker's
        // reactivation, have ended.
        Application.Current.Run(() => Main.AuthenticationCommand.Execute(null));
    }

    private static void Continue(WebAuthenticationStatus status) =>
        Application.Current.Activate(new WebAuthenticationBrokerContinuationEventArgs(new WebAuthenticationResult(status, null)));

    [Fact]
    public void LaunchShowsMainPageBoundToTheLocatorsSharedViewModel()
    {
        Application.Start(p => new App());

        var frame = Assert.IsType<Frame>(Window.Current.Content);
        var page = Assert.IsType<MainPage>(frame.Content);
        var locator = Assert.IsType<ViewModelLocator>(Application.Current.Resources["Locator"]);
        Assert.Same(locator.Main, page.DataContext);

        // A second launch must reuse the existing frame and page.
        Application.Start(p => new App());
        Assert.Same(frame, Window.Current.Content);
        Assert.Same(page, frame.Content);
    }

    [Fact]
    public void SignInSuspendsTheAppAndWelcomesTheUser()
    {
        Application.Start(p => new App());
        SuspendingOperation suspension = null;
        Application.Current.Suspending += (sender, e) => suspension = e.SuspendingOperation;

        Tap("alice\n");

        Assert.True(Main.Authenticated);
        Assert.Equal("Welcome alice", Main.AuthenticatedMessage);
        Assert.NotNull(suspension);
        // False means every deferral taken during suspension was completed.
        Assert.False(suspension.Deferred);
    }

    [Fact]
    public void CancelAndHttpErrorLeaveTheUserSignedOut()
    {
        Application.Start(p => new App());

        // An empty user name makes the broker report UserCancel.
        Tap("\n");
        Continue(WebAuthenticationStatus.ErrorHttp);

        Assert.False(Main.Authenticated);
    }

    [Fact]
    public void RefusedCodeGivesNoToken()
    {
        Application.Start(p => new App());

        // Success with no response data, and no issued code, must not sign in.
        Continue(WebAuthenticationStatus.Success);
        Assert.False(Main.Authenticated);

        // The server answers 404 under /down, so no code is issued.
        Environment.SetEnvironmentVariable("POCKET_URL", pocket.BaseAddress + "/down");
        Tap("alice\n");
        Assert.False(Main.Authenticated);
    }
}
