// Does the phone's part: starts Pocket's stand-in and the app, prints the page that the app shows,
// then, as long as the console has input, taps the sign-in button and prints the page again.
using System;
using OAuth20_MVVM;
using OAuth20_MVVM.ViewModel;
using Pocket;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

using var pocket = new PocketServer();
Environment.SetEnvironmentVariable("POCKET_URL", pocket.BaseAddress);

Application.Start(p => new App());
Print();
while (Console.In.Peek() >= 0)
{
    Application.Current.Run(() => Main().AuthenticationCommand.Execute(null));
    Print();
}

static MainViewModel Main() => (MainViewModel)Page().DataContext;

static Page Page() => (Page)((Frame)Window.Current.Content).Content;

static void Print()
{
    Console.WriteLine($"{Page().GetType().Name}: {Main().AuthenticatedMessage} (Authenticated {Main().Authenticated})");
}
