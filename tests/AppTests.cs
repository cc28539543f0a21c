using GalaSoft.MvvmLight.Ioc;
using OAuth20_MVVM;
using OAuth20_MVVM.ViewModel;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Xunit;

// The tests share Application.Current, Window.Current and SimpleIoc.Default.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class AppTests
{
    public AppTests()
    {
        SimpleIoc.Default.Reset();
        Window.Current.Content = null;
    }

    [Fact]
    public void LaunchShowsMainPageBoundToTheLocatorsSharedViewModel()
    {
        Application.Start(p => new App());

        var frame = Assert.IsType<Frame>(Window.Current.Content);
        var page = Assert.IsType<MainPage>(frame.Content);
        var locator = Assert.IsType<ViewModelLocator>(Application.Current.Resources["Locator"]);
        Assert.Same(locator.Main, page.DataContext);

        Application.Start(p => new App());
        Assert.Same(frame, Window.Current.Content);
        Assert.Same(page, frame.Content);
    }
}
