// Stand-in for the Windows Runtime's XAML controls (Windows.UI.Xaml.Controls): a frame that shows
// pages, and a page whose DataContext comes from the binding in its .xaml.
using System;
using System.Text.RegularExpressions;

namespace Windows.UI.Xaml.Controls
{
    public sealed class Frame
    {
        public int CacheSize { get; set; }

        public object Content { get; private set; }

        /// <summary>
        /// Creates the page and shows it.
        /// </summary>
        public bool Navigate(Type sourcePageType, object parameter)
        {
            Content = Activator.CreateInstance(sourcePageType);
            return Content != null;
        }
    }

    public class Page
    {
        public object DataContext { get; set; }

        /// <summary>
        /// Does what the XAML compiler generates for the one binding that pages use here:
        /// DataContext="{Binding Path, Source={StaticResource Key}}".
        /// </summary>
        protected void InitializeComponent()
        {
            var dataContext = (string)Application.LoadXaml(this).Attribute("DataContext") ?? "";
            var binding = Regex.Match(dataContext, @"^\{Binding (\w+), Source=\{StaticResource (\w+)\}\}$");
            if (binding.Success)
            {
                var source = Application.Current.Resources[binding.Groups[2].Value];
                DataContext = source.GetType().GetProperty(binding.Groups[1].Value).GetValue(source);
            }
        }
    }
}
