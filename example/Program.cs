// Does the phone's part: starts the app, then prints the page that it shows.
using System;
using OAuth20_MVVM;
using OAuth20_MVVM.ViewModel;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

Application.Start(p => new App());
Print();

static void Print()
{
    var page = (Page)((Frame)Window.Current.Content).Content;
    var main = (MainViewModel)page.DataContext;
    Console.WriteLine($"{page.GetType().Name}: {main.AuthenticatedMessage} (Authenticated {main.Authenticated})");
}
