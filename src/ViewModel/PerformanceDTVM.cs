/*
 * Shared view model for a performance display. It holds five tooltip strings, two groups of five
 * number strings (Num1 to Num5 and Num1_1 to Num5_5) and five SolidColorBrush colors. Each is a
 * field-backed property that raises change notification by a literal name, and only when the new
 * value differs. The private constructor leaves everything null, and callers get the one instance
 * through CreateInstance.
 */
using GalaSoft.MvvmLight;
using System.Linq.Expressions;
using System.Windows.Media;

namespace GALVAFEN.ViewModel
{
    public class PerformanceDTVM : ObservableObject
    {
        /// <summary>
        /// Created lazily by CreateInstance and then shared by every caller.
        /// </summary>
        private static PerformanceDTVM _Singleton = null;
        private static object SingletonLock = new object();

        private string tooltip1;

        /// <summary>
        /// Bindings see null until a caller first assigns this.
        /// </summary>
        public string Tooltip1
        {
            get { return tooltip1; }
            set
            {
                if (tooltip1 != value)
                {
                    tooltip1 = value;
                    // The string passed must equal the property name exactly, or bound views never
                    // refresh.
                    RaisePropertyChanged("Tooltip1");
                }

            }
        }

        private string tooltip2;

        public string Tooltip2
        {
            get { return tooltip2; }
            set
            {

                // Equal strings are skipped by value, so re-sending the same text is free.
                if (tooltip2 != value)
                {
                    tooltip2 = value;
                    RaisePropertyChanged("Tooltip2");
                }

            }
        }
        private string tooltip3;

        public string Tooltip3
        {
            get { return tooltip3; }
            set
            {

                if (tooltip3 != value)
                {
                    tooltip3 = value;
                    // Setting null when the field is already null raises nothing.
                    RaisePropertyChanged("Tooltip3");
                }

            }
        }
        private string tooltip4;

        public string Tooltip4
        {
            get { return tooltip4; }
            set
            {

                if (tooltip4 != value)
                {
                    tooltip4 = value;
                    RaisePropertyChanged("Tooltip4");
                }

            }
        }
        private string tooltip5;

        public string Tooltip5
        {
            get { return tooltip5; }
            set
            {

                if (tooltip5 != value)
                {
                    tooltip5 = value;
                    RaisePropertyChanged("Tooltip5");
                }

            }
        }
        private string num1;

        /// <summary>
        /// Holds text, not a number, so any formatting such as decimal places happens before
        /// assignment.
        /// </summary>
        public string Num1
        {
            get { return num1; }
            set
            {
                if (num1 != value)
                {
                    num1 = value;
                    RaisePropertyChanged("Num1");
                }

            }
        }

        private string num2;

        public string Num2
        {
            get { return num2; }
            set
            {

                // A different string with the same meaning, such as "5" versus "5.0", still
                // notifies.
                if (num2 != value)
                {
                    num2 = value;
                    RaisePropertyChanged("Num2");
                }
            }
        }

        private string num3;

        public string Num3
        {
            get { return num3; }
            set
            {
                if (num3 != value)
                {
                    num3 = value;
                    RaisePropertyChanged("Num3");
                }

            }
        }
        private string num4;

        public string Num4
        {
            get { return num4; }
            set
            {
                // Same guard as the other number properties: only a changed string notifies.
                if (num4 != value)
                {
                    num4 = value;
                    RaisePropertyChanged("Num4");
                }

            }
        }
        private string num5;

        public string Num5
        {
            get { return num5; }
            set
            {
                if (num5 != value)
                {
                    num5 = value;
                    RaisePropertyChanged("Num5");
                }

            }
        }

        private string num1_1;

        /// <summary>
        /// Second group of five, stored and notified the same way as Num1 to Num5.
        /// </summary>
        public string Num1_1
        {
            get { return num1_1; }
            set
            {
                if (num1_1 != value)
                {
                    num1_1 = value;
                    RaisePropertyChanged("Num1_1");
                }

            }
        }

        private string num2_2;

        public string Num2_2
        {
            get { return num2_2; }
            set
            {
                // The notification name keeps the underscore, "Num2_2", matching the property.
                if (num2_2 != value)
                {
                    num2_2 = value;
                    RaisePropertyChanged("Num2_2");
                }

            }
        }
        private string num3_3;

        public string Num3_3
        {
            get { return num3_3; }
            set
            {
                if (num3_3 != value)
                {
                    num3_3 = value;
                    RaisePropertyChanged("Num3_3");
                }

            }
        }
        private string num4_4;

        public string Num4_4
        {
            get { return num4_4; }
            set
            {
                // An unchanged value is ignored, so bound text is not refreshed again.
                if (num4_4 != value)
                {
                    num4_4 = value;
                    RaisePropertyChanged("Num4_4");
                }

            }
        }
        private string num5_5;

        public string Num5_5
        {
            get { return num5_5; }
            set
            {
                if (num5_5 != value)
                {
                    // The field is assigned before the event, so handlers already read the new
                    // value.
                    num5_5 = value;
                    RaisePropertyChanged("Num5_5");
                }

            }
        }




        private SolidColorBrush color1;

        /// <summary>
        /// Starts null, so a bound element shows no brush until this is set.
        /// </summary>
        public SolidColorBrush Color1
        {
            get { return color1; }
            set
            {
                // Brushes compare by reference, so a new brush of the same color still raises the
                // event, while changing the color on the same brush object raises none.
                if (color1!= value)
                {
                    color1 = value;
                    RaisePropertyChanged("Color1");
                }

            }
        }
        private SolidColorBrush color2;

        public SolidColorBrush Color2
        {
            get { return color2; }
            set
            {
                if (color2 != value)
                {
                    // The brush is stored as given, so later changes made through the caller's
                    // reference go to the same object.
                    color2 = value;
                    RaisePropertyChanged("Color2");
                }

            }
        }
        private SolidColorBrush color3;

        public SolidColorBrush Color3
        {
            get { return color3; }
            set
            {
                if (color3 != value)
                {
                    color3 = value;
                    RaisePropertyChanged("Color3");
                }

            }
        }

        private SolidColorBrush color4;

        public SolidColorBrush Color4
        {
            get { return color4; }
            set
            {
                // Assigning the same brush instance again is skipped.
                if (color4 != value)
                {
                    color4 = value;
                    RaisePropertyChanged("Color4");
                }

            }
        }
        private SolidColorBrush color5;

        public SolidColorBrush Color5
        {
            get { return color5; }
            set
            {
                if (color5 != value)
                {
                    // Same pattern as the other colors: store, then notify by literal name.
                    color5 = value;
                    RaisePropertyChanged("Color5");
                }

            }
        }




        private PerformanceDTVM()
        {

        }

        /// <summary>
        /// Double-checked creation: the lock is taken only while the instance is still null, and
        /// the inner check stops a second instance when threads race.
        /// </summary>
        public static PerformanceDTVM CreateInstance()
        {
            if (_Singleton == null)
            {
                lock (SingletonLock)
                {
                    if (_Singleton == null)
                    {
                        _Singleton = new PerformanceDTVM();
                    }
                }
            }
            return _Singleton;

        }
    }
}
