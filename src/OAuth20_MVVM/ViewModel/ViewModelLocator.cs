/*
 * Registers MainViewModel in the default SimpleIoc container and hands it out through the common
 * service locator for binding.
 */
using GalaSoft.MvvmLight.Ioc;
using CommonServiceLocator;

namespace OAuth20_MVVM.ViewModel
{
    public class ViewModelLocator
    {
        public ViewModelLocator()
        {
            // Must run before Main is read, because ServiceLocator.Current resolves through this
            // provider.
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);

            SimpleIoc.Default.Register<MainViewModel>();
        }

        public MainViewModel Main
        {
            get
            {
                return ServiceLocator.Current.GetInstance<MainViewModel>();
            }
        }

        public static void Cleanup()
        {
        }
    }
}
