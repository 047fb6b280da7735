/*
 * Single shared view model with four tooltip strings for bindings. Each setter raises change
 * notification by a literal property name, and only when the value differs, so repeated identical
 * updates cause no refresh. Callers get the instance only through CreateInstance, since the
 * constructor is private.
 */
using GalaSoft.MvvmLight;
using System.Linq.Expressions;

namespace GALVAFEN.ViewModel
{
    public class DeviceToolTipVM : ObservableObject
    {
        /// <summary>
        /// Stays null until the first CreateInstance call; after that, every caller gets this same
        /// object.
        /// </summary>
        private static DeviceToolTipVM _Singleton = null;
        private static object SingletonLock = new object();

        private string _hmd;
        private string _base;
        private string _controler1;
        private string _controler2;
        public string Hmd
        {
            get { return _hmd; }
            set
            {
                // String != compares contents, so setting an equal string, or null over null,
                // raises nothing.
                if (_hmd != value)
                {
                    _hmd = value;
                    // The literal must match the property name exactly, or bindings to Hmd never
                    // refresh.
                    RaisePropertyChanged("Hmd");
                }

            }
        }
        public string Base
        {
            get { return _base; }
            set
            {
                if (_base != value)
                {
                    _base = value;
                    RaisePropertyChanged("Base");
                }

            }
        }
        public string Controler1
        {
            get { return _controler1; }
            set
            {
                if (_controler1 != value)
                {
                    _controler1 = value;
                    RaisePropertyChanged("Controler1");
                }

            }
        }
        public string Controler2
        {
            get { return _controler2; }
            set
            {
                if (_controler2 != value)
                {
                    _controler2 = value;
                    RaisePropertyChanged("Controler2");
                }

            }
        }

        private DeviceToolTipVM()
        {

        }

        /// <summary>
        /// The outer check skips the lock once the instance exists. The inner check stops two
        /// racing threads from each creating one.
        /// </summary>
        public static DeviceToolTipVM CreateInstance()
        {
            if (_Singleton == null)
            {
                lock (SingletonLock)
                {
                    if (_Singleton == null)
                    {
                        _Singleton = new DeviceToolTipVM();
                    }
                }
            }
            return _Singleton;

        }
    }
}
