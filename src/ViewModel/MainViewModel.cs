/*
 * ViewModelLocator points the service locator at MvvmLight's SimpleIoc and registers
 * MainViewModel. Main then resolves it through that locator, and SimpleIoc returns the same
 * default instance each time. MainViewModel carries a single TCP-connected flag for binding.
 */
using System.Linq.Expressions;
using GalaSoft.MvvmLight;

using GALVAFEN.CoreFiles;
using GalaSoft.MvvmLight.Ioc;
using CommonServiceLocator;

namespace GALVAFEN.ViewModel
{
    public class ViewModelLocator
    {
        public ViewModelLocator()
        {
            // The provider must be set before Main is read, or ServiceLocator.Current has nothing
            // to resolve from.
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

        /// <summary>
        /// Empty, so calling it releases nothing.
        /// </summary>
        public static void Cleanup()
        {
        }
    }

    public class MainViewModel : ViewModelBase
    {
        private bool _bTcpConnected;

        public bool BTcpConnected
        {
            get { return _bTcpConnected; }
            set
            {
                // Unlike the other view models' setters, this one notifies even when the value is
                // unchanged.
                _bTcpConnected = value;
                // The lambda form takes the property name from the expression, so a rename cannot
                // leave a stale string.
                RaisePropertyChanged(() => BTcpConnected);
            }
        }
    }
}
