namespace OAuth20_MVVM
{
    /// <summary>
    /// An empty page that can be used on its own or navigated to within a Frame.
    /// </summary>
    public sealed partial class MainPage : Windows.UI.Xaml.Controls.Page
    {
        public MainPage()
        {
            // Loads the page's XAML markup and connects its named elements.
            this.InitializeComponent();
        }
    }
}
