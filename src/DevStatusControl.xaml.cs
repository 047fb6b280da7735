/*
 * Shows connection state and battery level for four devices (head-mounted display, left and right
 * controllers, base station) in a user control. The constructor subscribes to battery and
 * connection events from TheApp.TheValrevioManager. Each handler scales or filters the data, then
 * runs its UI work through the control's dispatcher. m_PreConnectedDevice holds the last reported
 * device type. Connect reports with the same type are ignored, and battery reports are dropped
 * unless that type is eHmd. A phone-disconnect event, subscribed on load, resets the field along
 * with every label and energy level. Hovering a device fills the tooltip view model with its
 * version from ValrevioDevice.GetDevVersion.
 */
using GalaSoft.MvvmLight;
using GALVAFEN.CoreFiles;
using GALVAFEN.ViewModel;
using NOLOVR;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace GALVAFEN
{
    public partial class DevStatusControl : UserControl
    {
        /// <summary>
        /// Last device type accepted by SetDevConnected; it starts as eUnknownDevice, and
        /// ClearAllBattery sets it back.
        /// </summary>
        private ENoloDeviceType m_PreConnectedDevice = ENoloDeviceType.eUnknownDevice;

        public DevStatusControl()
        {
            // Must run before InitControlType, which touches named elements that
            // InitializeComponent creates.
            InitializeComponent();
            InitControlType();
            // These handlers do not touch controls directly; they go through Dispatcher.Invoke.
            TheApp.TheValrevioManager.F_OnDevBaterry += SetDeviceBaterry;
            TheApp.TheValrevioManager.F_OnDevConnected += SetDevConnected;
            this.DataContext = DeviceToolTipVM.CreateInstance();
        }

        private void InitControlType()
        {
            // Tells each marker control which device type it represents.
            HMDMarkerControl.Devicetype = ENoloDeviceType.eHmd;
            LeftHandControl.Devicetype = ENoloDeviceType.eLeftController;
            RightHandControl.Devicetype = ENoloDeviceType.eRightController;
            baseStationControl.Devicetype = ENoloDeviceType.eBaseStation;
        }

        public void SetDeviceBaterry(int station, int leftHand, int rightHand)
        {
            // Readings are applied only while the last connect report was eHmd; otherwise they are
            // dropped, not queued.
            if (m_PreConnectedDevice != ENoloDeviceType.eHmd)
            {
                return;
            }
            // Rounds up to steps of 13 and caps at 8, the same level ImpSetDevConnected gives a
            // newly connected station: 0 gives 0, 50 gives 62/13 = 4, and 100 gives 112/13 = 8.
            int ConvertStation = (station + 12) / 13;
            if (ConvertStation > 8)
            {
                ConvertStation = 8;
            }
            // Controllers use steps of 7 capped at 14: 50 gives 56/7 = 8, and 100 gives 106/7 =
            // 15, which is clamped to 14.
            int ConvertLeft = (leftHand + 6) / 7;
            if (ConvertLeft > 14)
            {
                ConvertLeft = 14;
            }
            int ConvertRight = (rightHand + 6) / 7;
            if (ConvertRight > 14)
            {
                ConvertRight = 14;
            }
            // Exceptions from the dispatched update are caught and ignored, so they do not
            // propagate back to whoever raised the battery event.
            try
            {
                this.Dispatcher.Invoke(() => { ImpSetDeviceBaterry(ConvertStation, ConvertLeft, ConvertRight); });
            }
            catch (Exception)
            {
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Hooks the main page's phone-disconnect event so that ClearAllBattery resets the
            // whole display.
            TheApp.TheMainPage.F_PhonDisConnected += ClearAllBattery;
        }

        private void ClearAllBattery()
        {
            // Raised outside the control's own handlers, so it runs on the UI thread via the
            // dispatcher. The last reported type is forgotten, so the next connect report redraws
            // and battery readings wait for it.
            m_PreConnectedDevice = ENoloDeviceType.eUnknownDevice;
            // Resets all four labels to the false state and all four energy levels to 0.
            this.Dispatcher.Invoke(() =>
            {
                int battery = 0;
                SetLabelConnectImg(LabelHmd, false);
                this.HMDMarkerControl.CurrentEnergy = battery;
                SetLabelConnectImg(LabelStation, false);
                this.LeftHandControl.CurrentEnergy = battery;
                SetLabelConnectImg(LabelLeftHand, false);
                this.RightHandControl.CurrentEnergy = battery;
                SetLabelConnectImg(LabelRightHand, false);
                this.baseStationControl.CurrentEnergy = battery;
            });
        }

        /// <summary>
        /// Receives values already scaled by SetDeviceBaterry. The head-mounted display's label and
        /// energy are not touched here.
        /// </summary>
        private void ImpSetDeviceBaterry(int station, int leftHand, int rightHand)
        {
            SetLabelBattery(ENoloDeviceType.eBaseStation, station);
            SetLabelBattery(ENoloDeviceType.eLeftController, leftHand);
            SetLabelBattery(ENoloDeviceType.eRightController, rightHand);
            this.baseStationControl.CurrentEnergy = station;
            this.LeftHandControl.CurrentEnergy = leftHand;
            this.RightHandControl.CurrentEnergy = rightHand;
        }

        private void SetLabelBattery(ENoloDeviceType type, int battery)
        {
            // Callers pass only the station and the two controllers, so the null that
            // GetDeviceLable returns for eUnknownDevice does not arise here.
            Label labelToSet = GetDeviceLable(type);
            string stringPre = Application.Current.Resources["Onlyhave"] as string;
            string stringPost = Application.Current.Resources["UserBoot12_11"] as string;
            // The text shows half the scaled level between the Onlyhave and UserBoot12_11 resource
            // strings: 7 gives 3.5, and 8 gives 4.
            float fData = (float)battery / 2;
            string strToset = stringPre + fData.ToString() + stringPost;

            // Levels 0 and 1 bypass the formatted text. Level 0 uses the same key that
            // SetLabelConnectImg applies for false, and level 1 uses the low-battery string.
            if (battery == 0)
            {
                labelToSet.SetResourceReference(ContentProperty, "UserBoot12_7");
            }
            else if (battery == 1)
            {
                labelToSet.SetResourceReference(ContentProperty, "StrMainPageLowBattery");
            }
            else
            {
                labelToSet.Content = strToset;
            }
        }

        /// <summary>
        /// Maps a device type to its status label; eUnknownDevice and any unlisted value give null.
        /// </summary>
        private Label GetDeviceLable(ENoloDeviceType type)
        {
            Label labelToSet = null;
            switch (type)
            {
                case ENoloDeviceType.eUnknownDevice:
                    labelToSet = null;
                    break;
                case ENoloDeviceType.eHmd:
                    labelToSet = this.LabelHmd;
                    break;
                case ENoloDeviceType.eLeftController:
                    labelToSet = this.LabelLeftHand;
                    break;
                case ENoloDeviceType.eRightController:
                    labelToSet = this.LabelRightHand;
                    break;
                case ENoloDeviceType.eBaseStation:
                    labelToSet = this.LabelStation;
                    break;
                default:
                    break;
            }
            return labelToSet;
        }

        public void SetDevConnected(ENoloDeviceType deviceType)
        {
            // A repeated report of the same type is ignored, so the display is redrawn only when
            // the reported device changes.
            if (m_PreConnectedDevice == deviceType)
            {
                return;
            }

            m_PreConnectedDevice = deviceType;
            this.Dispatcher.Invoke(() => { ImpSetDevConnected(deviceType); });
            // A connect report of any new type, eUnknownDevice included, sets includenolo to "1"
            // on both tally objects.
            TheApp.TheSaveTallyHttpClient.saveTallyGame.includenolo = "1";
            TheApp.TheSaveTallyHttpClient.TheSaveTallyEquipment.includenolo = "1";
        }

        private void ImpSetDevConnected(ENoloDeviceType deviceType)
        {
            // Only one device is shown as connected at a time. The others are reset first, then
            // the reported one gets its label and full energy: 8 for the head-mounted display and
            // station, 14 for controllers, matching SetDeviceBaterry's caps. eUnknownDevice leaves
            // all four reset.
            ClearConnectStatusBut(deviceType);
            switch (deviceType)
            {
                case ENoloDeviceType.eUnknownDevice:
                    break;
                case ENoloDeviceType.eHmd:
                    SetLabelConnectImg(LabelHmd);
                    this.HMDMarkerControl.CurrentEnergy = 8;
                    break;
                case ENoloDeviceType.eLeftController:
                    SetLabelConnectImg(LabelLeftHand);
                    this.LeftHandControl.CurrentEnergy = 14;
                    break;
                case ENoloDeviceType.eRightController:
                    SetLabelConnectImg(LabelRightHand);
                    this.RightHandControl.CurrentEnergy = 14;
                    break;
                case ENoloDeviceType.eBaseStation:
                    SetLabelConnectImg(LabelStation);
                    this.baseStationControl.CurrentEnergy = 8;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// SetResourceReference keeps the label content tied to the resource object. That lets the
        /// mouse-enter handlers compare it with FindResource by reference.
        /// </summary>
        private void SetLabelConnectImg(Label theLabel, bool bSet = true)
        {
            if (bSet)
            {
                theLabel.SetResourceReference(ContentProperty, "UserBoot12_9");
            }
            else
            {
                theLabel.SetResourceReference(ContentProperty, "UserBoot12_7");
            }
        }
        /// <summary>
        /// Sets the label to the false state and the energy to 0 for each device except DeveType;
        /// passing eUnknownDevice resets all four.
        /// </summary>
        public void ClearConnectStatusBut(ENoloDeviceType DeveType)
        {
            int battery = 0;
            if (DeveType != ENoloDeviceType.eHmd)
            {
                SetLabelConnectImg(LabelHmd, false);
                this.HMDMarkerControl.CurrentEnergy = battery;
            }
            if (DeveType != ENoloDeviceType.eLeftController)
            {
                SetLabelConnectImg(LabelLeftHand, false);
                this.LeftHandControl.CurrentEnergy = battery;
            }
            if (DeveType != ENoloDeviceType.eRightController)
            {
                SetLabelConnectImg(LabelRightHand, false);
                this.RightHandControl.CurrentEnergy = battery;
            }
            if (DeveType != ENoloDeviceType.eBaseStation)
            {
                SetLabelConnectImg(LabelStation, false);
                this.baseStationControl.CurrentEnergy = battery;
            }
        }

        private void OnAboutusClicked(object sender, RoutedEventArgs e)
        {
            string busiurl = "";
            // Chooses between two store pages by whether the saved language setting is zh_CN.
            if (Properties.Settings.Default.Language == "zh_CN")
            {
                busiurl = "https://shop.example/store-zh";
            }
            else
            {
                busiurl = "https://shop.example/store-en";
            }
            TheApp.ProcessStart(busiurl);
        }

        private void HMDMarkerControl_OnMouseEnter(object sender, MouseEventArgs e)
        {
            // Compares by object reference with the resource. The head-mounted display checks for
            // the UserBoot12_9 key, while the other three handlers check for anything but
            // UserBoot12_7.
            if (this.LabelHmd.Content == this.FindResource("UserBoot12_9"))
            {
                short version, subVersion;
                ValrevioDevice.GetDevVersion(ENoloDeviceType.eHmd, out version, out subVersion);
                // A version of 0.0 leaves the tooltip text as it was. Otherwise the text reads,
                // for example, V2.5 for version 2 and subversion 5.
                if (version != 0 || subVersion != 0)
                {
                    DeviceToolTipVM.CreateInstance().Hmd = String.Format("V{0}.{1}", version, subVersion);
                    return;
                }
            }
            else if (DeviceToolTipVM.CreateInstance().Hmd != null)
            {
                // Clears the tooltip text when the label is not in the UserBoot12_9 state.
                DeviceToolTipVM.CreateInstance().Hmd = null;
            }
        }

        private void BaseStationControl_OnMouseEnter(object sender, MouseEventArgs e)
        {
            // Same pattern as the head-mounted display handler, but tests for not being
            // UserBoot12_7 and writes the Base property.
            if (this.LabelStation.Content != this.FindResource("UserBoot12_7"))
            {
                short version, subVersion;
                ValrevioDevice.GetDevVersion(ENoloDeviceType.eBaseStation, out version, out subVersion);
                if (version != 0 || subVersion != 0)
                {
                    DeviceToolTipVM.CreateInstance().Base = String.Format("V{0}.{1}", version, subVersion);
                    return;
                }
            }
            else if (DeviceToolTipVM.CreateInstance().Base != null)
            {
                DeviceToolTipVM.CreateInstance().Base = null;
            }
        }

        private void LeftHandControl_OnMouseEnter(object sender, MouseEventArgs e)
        {
            // Same pattern, writing Controler1 for the left controller.
            if (this.LabelLeftHand.Content != this.FindResource("UserBoot12_7"))
            {
                short version, subVersion;
                ValrevioDevice.GetDevVersion(ENoloDeviceType.eLeftController, out version, out subVersion);
                if (version != 0 || subVersion != 0)
                {
                    DeviceToolTipVM.CreateInstance().Controler1 = String.Format("V{0}.{1}", version, subVersion);
                    return;
                }
            }
            else if (DeviceToolTipVM.CreateInstance().Controler1 != null)
            {
                DeviceToolTipVM.CreateInstance().Controler1 = null;
            }
        }

        private void RightHandControl_OnMouseEnter(object sender, MouseEventArgs e)
        {
            // Same pattern, writing Controler2 for the right controller.
            if (this.LabelRightHand.Content != this.FindResource("UserBoot12_7"))
            {
                short version, subVersion;
                ValrevioDevice.GetDevVersion(ENoloDeviceType.eRightController, out version, out subVersion);
                if (version != 0 || subVersion != 0)
                {
                    DeviceToolTipVM.CreateInstance().Controler2 = String.Format("V{0}.{1}", version, subVersion);
                    return;
                }
            }
            else if (DeviceToolTipVM.CreateInstance().Controler2 != null)
            {
                DeviceToolTipVM.CreateInstance().Controler2 = null;
            }
        }

        private void BtnTeach_Click(object sender, RoutedEventArgs e)
        {
            Dialogs.EquipmentCourse.CreateInstance().Show();
        }
    }
}
