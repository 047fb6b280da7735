/*
 * Debug window for a tracking device. It streams pose data to the screen and optionally to a log
 * file, shows link statistics received as text, records raw device data to a file, replays a raw
 * file in place of USB input, and toggles packet-loss logging. Each button acts as a toggle: a
 * bool field holds the current state, is tested at the start of its handler and flipped at the
 * end, and the button caption is set to match. Live data arrives through events on
 * TheValrevioManager and TheWifiDevPage. The handlers do their work inside Dispatcher.Invoke, so
 * control updates and log writes happen on the window's thread.
 */
using static GALVAFEN.CoreFiles.TheApp;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;
using NOLOVR;
using ValrevioWpfCommon;

namespace GALVAFEN.Dialogs
{
    /// <summary>
    /// DataOperationWnd.xaml 的交互逻辑
    /// </summary>
    public partial class DataOperationWnd : Window
    {

        public DataOperationWnd()
        {
            InitializeComponent();

            //生成日志文件路径
            string DefaultPath = CommonFun.GetAppDataDir() + "NoloDataLog1.txt";
            // Default locations all sit in the application data directory.
            EditLogDataPath.Text = DefaultPath;

            string strPath2 = CommonFun.GetAppDataDir() + "NoloRawData1.nraw";
            // The save and replay paths default to the same file, so a fresh recording can be
            // replayed without browsing for it.
            EditSaveRawDataPath.Text = strPath2;

            string strPath3 = CommonFun.GetAppDataDir() + "NoloRawData1.nraw";
            EditRunRawDataPath.Text = strPath3;

            EditPackLostPath.Text = CommonFun.GetAppDataDir();
        }
        
        private void OnCloseBtnClicked(object sender , RoutedEventArgs e)
        {
            // Hiding rather than closing keeps this instance alive, so event subscriptions, toggle
            // states and an open log writer all persist until the window is shown again.
            this.Hide();
        }

        /// <summary>
        /// The type is fully qualified because System.Windows.Forms is also imported and declares a
        /// type of the same name.
        /// </summary>
        private void OnMoveWnd(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }


        /// <summary>
        /// True while NewDataCallback is subscribed; it drives the start/stop toggle in
        /// OnStartRecLogClicked.
        /// </summary>
        bool IsListeningData = false;
        /// <summary>
        /// Decided once when listening starts. If it is false, data is only displayed and nothing
        /// is written.
        /// </summary>
        bool NeedRecData = false;
        /// <summary>
        /// The log writer lives from the start of listening to its end. It is null whenever no log
        /// is open.
        /// </summary>
        StreamWriter m_FileStream = null;
        /// <summary>
        /// The first click checks the folder, opens the log and subscribes. The next click
        /// unsubscribes, flushes and closes the log.
        /// </summary>
        private void OnStartRecLogClicked(object sender, RoutedEventArgs e) //记录数据
        {
            if (IsListeningData == false)
            {
                string strPath = EditLogDataPath.Text;

                if (Directory.Exists(Path.GetDirectoryName(strPath)) == false)
                {
                    System.Windows.MessageBox.Show("目标路径不存在，请重新指定目录！2");
                    return;
                }

                try
                {
                    // The StreamWriter(path) constructor overwrites any existing file at that
                    // path.
                    if (m_FileStream == null)
                    {
                        m_FileStream = new StreamWriter(strPath);
                    }
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show("打开文件失败！");
                    return;
                }

                // Logging is enabled only if at least one column is ticked. Which columns are
                // written is still re-read for every row in RecNoloData.
                if(CheckLeftPackNum.IsChecked.Value == true
                    || CheckLeftPosition.IsChecked.Value == true
                    || CheckLeftRotation.IsChecked.Value == true
                    || CheckRightPackNum.IsChecked.Value == true
                    || CheckRightPosition.IsChecked.Value == true
                    || CheckRightRotation.IsChecked.Value == true
                    || CheckHmdPosition.IsChecked.Value == true
                    || CheckHmdRotation.IsChecked.Value == true)
                {
                    NeedRecData = true;
                }
                else
                {
                    NeedRecData = false;
                }
                StartRecDataBtn.Content = "结束监听";
                TheValrevioManager.A_OnNewData += NewDataCallback;
            }
            else
            {
                StartRecDataBtn.Content = "开始监听";
                // Unsubscribing before the writer is released stops new rows being queued.
                // RecNoloData also tolerates a null writer.
                TheValrevioManager.A_OnNewData -= NewDataCallback;

                if (m_FileStream != null)
                {
                    m_FileStream.Flush();
                    m_FileStream.Close();
                    m_FileStream = null;
                }
            }
            // State flips only on the success path. The early returns above leave the button in
            // its "start" state.
            IsListeningData = !IsListeningData;
        }

        bool IsListeningData1 = false;
        /// <summary>
        /// Same toggle pattern, but for the statistics text stream. No file is involved.
        /// </summary>
        private void OnStartRecLogClicked1(object sender, RoutedEventArgs e) //记录数据 NewDataCallback1
        {
            if (IsListeningData1 == false)
            {
                StartRecDataBtn1.Content = "结束监听";
                TheWifiDevPage.A_OnNewData += NewDataCallback1;
            }
            else
            {
                StartRecDataBtn1.Content = "开始监听";
                TheWifiDevPage.A_OnNewData -= NewDataCallback1;
            }
            IsListeningData1 = !IsListeningData1;
        }

        private void NewDataCallback(NoloData noloData)
        {
            this.Dispatcher.Invoke(() => {
                ShowNoloData(noloData);

                if (NeedRecData)
                {
                    RecNoloData(noloData);
                }
            });
        }

        /// <summary>
        /// Parses text made of lines in the form "Key value". For example, "PacketRate 120" sets
        /// PacketRate.Text to "120".
        /// </summary>
        private void NewDataCallback1(string data)
        {
            this.Dispatcher.Invoke(() => {
                string[] rows = data.Split("\n".ToCharArray());
                foreach (string row in rows)
                {
                    // Splitting into at most two parts keeps any spaces inside the value.
                    string[] kv = row.Split(" ".ToCharArray(), 2);
                    // Lines without a space, such as empty lines, are skipped.
                    if (kv.Length <= 1)
                    {
                        continue;
                    }
                    // Unrecognised keys are ignored, so extra fields in the text do no harm.
                    switch(kv[0])
                    {
                        case "TotalPackets":
                            TotalPackets.Text = kv[1];
                            break;
                        case "PacketRate":
                            PacketRate.Text = kv[1];
                            break;
                        case "PacketsLostTotal":
                            PacketsLostTotal.Text = kv[1];
                            break;
                        case "PacketsLostInSecond":
                            PacketsLostInSecond.Text = kv[1];
                            break;
                        case "TotalSent":
                            TotalSent.Text = kv[1];
                            break;
                        case "SentRate":
                            SentRate.Text = kv[1];
                            break;
                        case "TotalLatency":
                            TotalLatency.Text = kv[1];
                            break;
                        case "TransportLatency":
                            TransportLatency.Text = kv[1];
                            break;
                        case "DecodeLatency":
                            DecodeLatency.Text = kv[1];
                            break;
                        case "FecPercentage":
                            FecPercentage.Text = kv[1];
                            break;
                        case "FecFailureTotal":
                            FecFailureTotal.Text = kv[1];
                            break;
                        case "FecFailureInSecond":
                            FecFailureInSecond.Text = kv[1];
                            break;
                        default:
                            break;
                    }
                }
            });
        }

        private void RecNoloData(NoloData noloData)
        {
            // Guards against callbacks that run after listening has stopped and the writer has
            // been released.
            if (m_FileStream == null)
            {
                return;
            }

            //以2018年1月1日作为参考时间
            DateTime RefTime = new DateTime(2018, 1, 1, 0, 0, 0, 0);

            // DateTime ticks are 100 ns, so dividing by 10000 gives whole milliseconds since the
            // fixed reference time. For example, one second later is 10,000,000 ticks, which gives
            // 1000.
            Int64 tickStep = (DateTime.Now.Ticks - RefTime.Ticks) / 10000; //毫秒单位
            // Each row holds the timestamp, two spaces, then each ticked field followed by one
            // space. Columns always appear in the order left hand, right hand, headset.
            m_FileStream.Write(tickStep + "  ");
            if (CheckLeftPackNum.IsChecked.Value == true)
            {
                m_FileStream.Write(noloData.LeftHand.PackNumber + " ");
            }
            if (CheckLeftPosition.IsChecked.Value == true)
            {
                m_FileStream.Write(noloData.LeftHand.TrackPos.Position + " ");
            }
            if (CheckLeftRotation.IsChecked.Value == true)
            {
                m_FileStream.Write(noloData.LeftHand.TrackPos.Rotation + " ");
            }

            if (CheckRightPackNum.IsChecked.Value == true)
            {
                m_FileStream.Write(noloData.RightHand.PackNumber + " ");
            }
            if (CheckRightPosition.IsChecked.Value == true)
            {
                m_FileStream.Write(noloData.RightHand.TrackPos.Position + " ");
            }
            if (CheckRightRotation.IsChecked.Value == true)
            {
                m_FileStream.Write(noloData.RightHand.TrackPos.Rotation + " ");
            }

            if (CheckHmdPosition.IsChecked.Value == true)
            {
                m_FileStream.Write(noloData.HmdData.TrackPos.Position + " ");
            }
            if (CheckHmdRotation.IsChecked.Value == true)
            {
                m_FileStream.Write(noloData.HmdData.TrackPos.Rotation + " ");
            }

            m_FileStream.WriteLine();
            // Flushing each row keeps the file complete up to the last sample, even if the app
            // stops abruptly.
            m_FileStream.Flush();
        }

        /// <summary>
        /// The display always shows every field, whatever the logging checkboxes say.
        /// </summary>
        private void ShowNoloData(NoloData noloData)
        {
            EditLeftPackNum.Text = noloData.LeftHand.PackNumber.ToString();
            EditLeftPosition.Text = noloData.LeftHand.TrackPos.Position.ToString();
            EditLeftRotation.Text = noloData.LeftHand.TrackPos.Rotation.ToString();

            EditRightPackNum.Text = noloData.RightHand.PackNumber.ToString();
            EditRightPosition.Text = noloData.RightHand.TrackPos.Position.ToString();
            EditRightRotation.Text = noloData.RightHand.TrackPos.Rotation.ToString();

            EditHmdPosition.Text = noloData.HmdData.TrackPos.Position.ToString();
            EditHmdRotation.Text = noloData.HmdData.TrackPos.Rotation.ToString();
        }

        
        /// <summary>
        /// Opens the folder that contains the log path. If the text is not a valid path,
        /// GetDirectoryName throws and the handler returns silently.
        /// </summary>
        private void OnOpenDataLogBtnClicked(object sender, RoutedEventArgs e)
        {
            string strPath = EditLogDataPath.Text;
            string strCheckString = "";
            try
            {
                strCheckString = Path.GetDirectoryName(strPath);
            }
            catch(Exception ex)
            {
                return;
            }
            //目录判断
            if (Directory.Exists(strCheckString) == false)
            {
                System.Windows.MessageBox.Show("目标路径不存在，请重新指定目录！");
                return;
            }
            // Passing a directory to Process.Start lets the shell open it.
            Process.Start(strCheckString);
        }

        /// <summary>
        /// Same folder-opening logic as OnOpenDataLogBtnClicked, applied to the raw recording path.
        /// </summary>
        private void OnOpenRawDataRecPath(object sender, RoutedEventArgs e)
        {
            string strPath = EditSaveRawDataPath.Text;
            string strCheckString = "";
            try
            {
                strCheckString = Path.GetDirectoryName(strPath);
            }
            catch(Exception ex)
            {
                return;
            }

            //目录判断
            if (Directory.Exists(strCheckString) == false)
            {
                System.Windows.MessageBox.Show("目标路径不存在，请重新指定目录！");
                return;
            }
            Process.Start(strCheckString);
        }

        bool IsRecRawData = false;
        /// <summary>
        /// Recording itself is handled by ValrevioDevice. This handler only passes the path and
        /// tracks the toggle state. The path is not checked here.
        /// </summary>
        private void OnRecRawDataBtnClicked(object sender , RoutedEventArgs e)
        {
            if (IsRecRawData == true)
            {
                ValrevioDevice.StopRecRawData();
                RecRawDataBtn.Content = "记录原始数据";
            }
            else
            {
                ValrevioDevice.StartRecRawData(EditSaveRawDataPath.Text);            
                RecRawDataBtn.Content = "停止记录数据";
            }
            IsRecRawData = !IsRecRawData;
        }

        private void OnSelectRawDataFileClicked(object sender , RoutedEventArgs e)
        {
            // This is the Windows Forms dialog, which is why the result is compared with the Forms
            // DialogResult.
            OpenFileDialog dalog = new OpenFileDialog();
            dalog.InitialDirectory = CommonFun.GetAppDataDir();
            dalog.Filter = "Nolo原始文件(*.nraw)|*.nraw";
            dalog.CheckPathExists = true;
            // Requiring an existing .nraw file keeps replay from starting on a path that does not
            // exist.
            dalog.CheckFileExists = true;

            if(dalog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string strFilePath = dalog.FileName;
                EditRunRawDataPath.Text = strFilePath;
            }
        }

        bool IsRunRawData = false;
        /// <summary>
        /// Stopping replay switches the device back to USB input. Starting replay switches input to
        /// the chosen raw file.
        /// </summary>
        private void OnRunRawDataBtnClicked(object sender , RoutedEventArgs e)
        {
            if(IsRunRawData == true)
            {
                ValrevioDevice.EnableUsbDataMode();
                Console.WriteLine("使用USB 模式接收数据2");
                RunRawDataBtn.Content = "开始运行";
            }
            else
            {
                if (File.Exists(EditRunRawDataPath.Text) == false)
                {
                    // With a missing file, the state is not flipped, so the next click tries to
                    // start again.
                    return;
                }

                ValrevioDevice.EnalebFileDataMode(EditRunRawDataPath.Text);
                RunRawDataBtn.Content = "停止运行";
            }
            IsRunRawData = !IsRunRawData;
        }

        bool IsLogPackLost = false;
        /// <summary>
        /// Starting turns on both the packet-loss flag and debug output. Stopping clears only the
        /// flag, so debug output stays enabled.
        /// </summary>
        private void OnLogPackLostClicked(object sender , RoutedEventArgs e)
        {
            if(IsLogPackLost == true)
            {
                ValrevioDevice.SetConfig_Bool("bLogPackLost", false);
                LogPackLostBtn.Content = "统计丢包";
            }
            else
            {
                ValrevioDevice.SetConfig_Bool("bLogPackLost", true);
                ValrevioDevice.SetEnableNoloDebug(true);              
                LogPackLostBtn.Content = "停止统计";
            }
            IsLogPackLost = !IsLogPackLost;
        }

        
        /// <summary>
        /// Same folder-opening logic, applied to the packet-loss path. GetDirectoryName takes the
        /// parent of the final segment of the text.
        /// </summary>
        private void OnOpenPacklostClicked(object sender , RoutedEventArgs e)
        {
            string strPath = EditPackLostPath.Text;
            string strCheckString = "";
            try
            {
                strCheckString = Path.GetDirectoryName(strPath);
            }
            catch(Exception ex)
            {
                return;
            }
            //目录判断
            if (Directory.Exists(strCheckString) == false)
            {
                System.Windows.MessageBox.Show("目标路径不存在，请重新指定目录！");
                return;
            }
            Process.Start(strCheckString);
        }
        
    }
}
