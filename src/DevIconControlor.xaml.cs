/*
 * A WPF user control that shows one device icon, chosen by device type and by whether the device's
 * energy value is nonzero. Assigning a new CurrentEnergy calls SetEnergyImg, which picks a
 * connected or not-connected asset for the current Devicetype and paints it as an ImageBrush on
 * the Foreground of the element named userControl. Set Devicetype before changing the energy,
 * because the picture is only chosen when the energy changes.
 */
using NOLOVR;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace GALVAFEN
{
    /// <summary>
    /// DevIconControlor.xaml 的交互逻辑
    /// </summary>
    public partial class DevIconControlor : UserControl
    {

        public DevIconControlor()
        {
            InitializeComponent();
            // The field already starts at 0, so assigning 0 first returns early and sets no image
            // until a nonzero value arrives.
            _CurrentEnergy = 0;
        }

        ENoloDeviceType type;
        /// <summary>
        /// The setter only stores the value and does not redraw, so a type change shows up at the
        /// next energy change.
        /// </summary>
        public ENoloDeviceType Devicetype
        {
            get
            {
                return this.type;
            }
            set
            {
                this.type = value;
            }
        }

        private int _CurrentEnergy;
        public int CurrentEnergy
        {
            get
            {
                return _CurrentEnergy;
            }

            set
            {
                // An unchanged value returns here, so repeated updates do not reload the bitmap.
                if (this._CurrentEnergy == value)
                {
                    return;
                }
                this._CurrentEnergy = value;
                // Any nonzero value, negative included, counts as having energy: 37 selects the
                // connected picture and 0 selects the not-connected one.
                SetEnergyImg(this._CurrentEnergy != 0);
            }

        }

        void SetEnergyImg(bool bHasEnergy)
        {
            string imgpath = "";
            if (bHasEnergy)
            {
                switch (Devicetype)
                {
                    case ENoloDeviceType.eHmd:
                        {
                            imgpath = "DevConHmd.png";
                        } break;

                    // Both controllers share one picture in each state.
                    case ENoloDeviceType.eLeftController:
                    case ENoloDeviceType.eRightController:
                        {
                            imgpath = "DevConController.png";
                        } break;

                    case ENoloDeviceType.eBaseStation:
                        {
                            imgpath = "DevConBStation.png";
                        } break;
                }
            }
            else
            {
                switch (Devicetype)
                {
                    case ENoloDeviceType.eHmd:
                        {
                            imgpath = "DevNotConHmd.png";
                        } break;

                    case ENoloDeviceType.eLeftController:
                    case ENoloDeviceType.eRightController:
                        {
                            imgpath = "DevNotConController.png";
                        } break;

                    case ENoloDeviceType.eBaseStation:
                        {
                            imgpath = "DevNotConBStation.png";
                        } break;
                }
            }

            // The pack URI points to a resource under the application's Assets folder.
            ImageBrush imgb = new ImageBrush(new BitmapImage(new Uri($"pack://application:,,,/Assets/" + imgpath, UriKind.Absolute)));
            userControl.Foreground = imgb;
        }
    }




}
