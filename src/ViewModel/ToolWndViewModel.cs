/*
 * Shared view model for a tool window that exposes a Wi-Fi connection flag, device name, device IP
 * and network delay text for binding. Each setter notifies by literal name, and only on a real
 * change. The single instance comes from CreateInstance, since the constructor is private.
 */
using GalaSoft.MvvmLight;
using System.Linq.Expressions;

namespace GALVAFEN.ViewModel
{
    public class ToolWndViewModel : ObservableObject
    {
        /// <summary>
        /// Shared by every caller once CreateInstance has run.
        /// </summary>
        private static ToolWndViewModel _Singleton = null;
        private static object SingletonLock = new object();

        private bool _wifiConnect;

        private string _deviceName;
        private string _deviceIp;
        private string _networkdelay;

        public bool WifiConnect
        {
            get { return _wifiConnect; }
            set
            {
                // Setting the flag to the value it already has raises no event, so handlers see
                // only real transitions.
                if (_wifiConnect != value)
                {
                    _wifiConnect = value;
                    RaisePropertyChanged("WifiConnect");
                }

            }
        }


        public string DeviceName
        {
            get { return _deviceName; }
            set
            {
                // Null and empty differ: moving from null to "" still notifies.
                if (_deviceName != value)
                {
                    _deviceName = value;
                    RaisePropertyChanged("DeviceName");
                }

            }
        }
        public string DeviceIp
        {
            get { return _deviceIp; }
            set
            {
                if (_deviceIp != value)
                {
                    _deviceIp = value;
                    RaisePropertyChanged("DeviceIp");
                }

            }
        }
        public string Networkdelay
        {
            get { return _networkdelay; }
            set
            {
                // The delay is kept as display text, so the caller chooses units and formatting.
                if (_networkdelay != value)
                {
                    _networkdelay = value;
                    RaisePropertyChanged("Networkdelay");
                }

            }
        }

        private ToolWndViewModel()
        {

        }

        /// <summary>
        /// The outer check avoids locking after the instance exists, and the inner check, run under
        /// the lock, creates it at most once.
        /// </summary>
        public static ToolWndViewModel CreateInstance()
        {
            if (_Singleton == null)
            {
                lock (SingletonLock)
                {
                    if (_Singleton == null)
                    {
                        _Singleton = new ToolWndViewModel();
                    }
                }
            }
            return _Singleton;

        }
    }
}
