/*
 * Spinner control whose up and down buttons step the Value dependency property by 0.001 and then
 * copy it into one axis of a vector passed to NOLOVR.ValrevioDevice.SetHmdTrackingCenter.
 * CoordinateType picks the axis: 1 is x, 2 is y, 3 is z, and any other number leaves the vector
 * unchanged but still sends it. Typed text changes Value through the binding, but it reaches the
 * device only on the next button click.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace GALVAFEN.ControlElement
{
    /// <summary>
    /// NumericSpinner.xaml 的交互逻辑
    /// </summary>
    public partial class NumericSpinner : UserControl
    {
        /// <summary>
        /// Each new spinner starts at 0.001, which need not match the axis value the constructor
        /// places in the shared vector.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(double), typeof(NumericSpinner), new PropertyMetadata(0.001));

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public int CoordinateType
        {
            get;set;
        }
        public NumericSpinner()
        {
            InitializeComponent();

            // With the PropertyChanged trigger, each keystroke writes Value, and text that cannot
            // convert to double leaves Value as it was.
            tb_main.SetBinding(TextBox.TextProperty, new Binding("Value") { ElementName = "root_numeric_spinner", Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });

            // Vect is static, so building any spinner resets the vector that all spinners share to
            // (0, 0.081, 0.091).
            Vect = new NOLOVR.NVector3();
            Vect.x = 0.000000f;
            Vect.y = 0.081000f;
            Vect.z = 0.091000f;
        }

        static NOLOVR.NVector3 Vect;

        private void cmdUp_Click(object sender, RoutedEventArgs e)
        {
            // Steps add in double and are cast to float before sending, so ten clicks from 0.001
            // give about 0.011, not exactly.
            this.Value += 0.001;
            switch (CoordinateType)
            {
                case 1:
                    {
                        Vect.x = (float)Value;
                    }
                    break;
                case 2:
                    {
                        Vect.y = (float)Value;
                    }
                    break;
                case 3:
                    {
                        Vect.z = (float)Value;
                    }
                    break;
            }
            NOLOVR.ValrevioDevice.SetHmdTrackingCenter(ref Vect);
        }

        private void cmdDown_Click(object sender, RoutedEventArgs e)
        {
            this.Value -= 0.001;
            switch (CoordinateType)
            {
                case 1:
                    {
                        Vect.x = (float)Value;
                    }
                    break;
                case 2:
                    {
                        Vect.y = (float)Value;
                    }
                    break;
                case 3:
                    {
                        Vect.z = (float)Value;
                    }
                    break;
            }
            NOLOVR.ValrevioDevice.SetHmdTrackingCenter(ref Vect);
        }
    }
}
