/*
 * Grades a device's debug counters and shows the results. The constructor binds the window to the
 * shared PerformanceDTVM and calls test. test reads run data from the device and, if that holds no
 * samples, from a saved JSON file. Without usable data it shows the no-data panel. Otherwise it
 * writes five min/average/max tooltips and grades each average through GetCase into a rating text,
 * a description and a brush. The window is a singleton that is cleared on close, so reopening it
 * rebuilds it and reads the data again.
 */
using GALVAFEN.ViewModel;
using System;
using System.IO;
using System.Windows;

namespace GALVAFEN.Dialogs
{
    /// <summary>
    /// PerformanceDiagnosticTool.xaml 的交互逻辑
    /// </summary>
    public partial class PerformanceDiagnosticTool : Window
    {
        /// <summary>
        /// Static lock that makes GetCase calls write to the shared view model one at a time,
        /// across every instance of this window.
        /// </summary>
        private static object GetStr = new object();

        public PerformanceDiagnosticTool()
        {
            InitializeComponent();
            // test and GetCase write through PerformanceDTVM.CreateInstance(), so their values
            // land on the same object the bindings read from.
            this.DataContext = PerformanceDTVM.CreateInstance();
            // However the window is closed, the next CreateInstance builds a fresh one.
            this.Closed += (s, e) => _Singleton = null;
            // The data is loaded once, during construction. Later device samples appear only in a
            // newly built window.
            test();
        }

      

        private void test()
        {
            // A DataCount of 0 from the device means there are no live samples, and only then is
            // the saved file tried.
            NOLOVR.ResultHandData ResultHandData = NOLOVR.ValrevioDevice.GetRunDbgData();
            if (ResultHandData.DataCount == 0)
            {
                // The fallback file is GALVAFEN/ResultHandData.json under the local application
                // data folder. If it is missing, the no-data panel is shown.
                string loaddata = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "/GALVAFEN/ResultHandData.json";
                if (File.Exists(loaddata))
                {
                    // An empty file reads as null and a damaged one throws; both show as no data.
                    try
                    {
                        ResultHandData = Newtonsoft.Json.JsonConvert.DeserializeObject<NOLOVR.ResultHandData>(File.ReadAllText(loaddata));
                    }
                    catch (Newtonsoft.Json.JsonException)
                    {
                        ResultHandData = null;
                    }
                    // A file whose DataCount is 0 also counts as no data. So past this point
                    // DataCount is never zero, and the divisions below never divide by zero.
                    if (ResultHandData == null || ResultHandData.DataCount == 0)
                    {
                        NODATA();
                        return;
                    }
                }
                else
                {
                    NODATA();
                    return;
                }
            }
            // Both data sources meet here with a nonzero DataCount. The result panel replaces the
            // no-data tip.
            this.nodatatip.Visibility = Visibility.Collapsed;
            this.hasdata.Visibility = Visibility.Visible;
            // Each tooltip is a heading resource followed by the minimum, average and maximum
            // lines, each line closed by a PDT5, PDT4 or PDT6 resource. The loss figure averages
            // PackLost and SyncLost together: min and max are halved, and the average divides the
            // totals by DataCount * 2. For example, totals of 40 and 20 over 3 samples give 60 / 6
            // = 10.
            PerformanceDTVM.CreateInstance().Tooltip1 = (FindResource("PDT3") as string) + "\r\n" + (ResultHandData.MinDbgCtrData.PackLost + ResultHandData.MinDbgCtrData.SyncLost) / 2 + FindResource("PDT5") + "\r\n"
                + (ResultHandData.TotalDbgCtrData.PackLost + ResultHandData.TotalDbgCtrData.SyncLost) / (ResultHandData.DataCount * 2) + FindResource("PDT4") + "\r\n"
                + (ResultHandData.MaxDbgCtrData.PackLost + ResultHandData.MaxDbgCtrData.SyncLost) / 2 + FindResource("PDT6");

            // Tooltips 2 to 5 follow the same pattern for a single counter each, with the average
            // being the total divided by DataCount.
            PerformanceDTVM.CreateInstance().Tooltip2 = (FindResource("PDT7") as string) + "\r\n" + ResultHandData.MinDbgCtrData.UdpTimeLast + FindResource("PDT5") + "\r\n"
                + ResultHandData.TotalDbgCtrData.UdpTimeLast / ResultHandData.DataCount + FindResource("PDT4") + "\r\n"
                + ResultHandData.MaxDbgCtrData.UdpTimeLast + FindResource("PDT6");

            PerformanceDTVM.CreateInstance().Tooltip3 = (FindResource("PDT8") as string) + "\r\n" + ResultHandData.MinDbgCtrData.USBLost + FindResource("PDT5") + "\r\n"
                + ResultHandData.TotalDbgCtrData.USBLost / ResultHandData.DataCount + FindResource("PDT4") + "\r\n"
                + ResultHandData.MaxDbgCtrData.USBLost + FindResource("PDT6");

            PerformanceDTVM.CreateInstance().Tooltip4 = (FindResource("PDT9") as string) + "\r\n" + ResultHandData.MinDbgCtrData.NavProcessTime + FindResource("PDT5") + "\r\n"
                + ResultHandData.TotalDbgCtrData.NavProcessTime / ResultHandData.DataCount + FindResource("PDT4") + "\r\n"
                + ResultHandData.MaxDbgCtrData.NavProcessTime + FindResource("PDT6");

            PerformanceDTVM.CreateInstance().Tooltip5 = (FindResource("PDT10") as string) + "\r\n" + ResultHandData.MinDbgCtrData.RawNavDistance + FindResource("PDT5") + "\r\n"
                + ResultHandData.TotalDbgCtrData.RawNavDistance / ResultHandData.DataCount + FindResource("PDT4") + "\r\n"
                + ResultHandData.MaxDbgCtrData.RawNavDistance + FindResource("PDT6");


            // Slot numbers match the tooltips: 1 is the combined loss, 2 UdpTimeLast, 3 USBLost, 4
            // NavProcessTime, 5 RawNavDistance. The averages passed in are computed the same way
            // as in the tooltips. The two numbers are the upper bounds of the first and second
            // tier; for loss, up to 300 is the first tier, up to 1000 the second, and above that
            // the third.
            GetCase(1, (ResultHandData.TotalDbgCtrData.PackLost + ResultHandData.TotalDbgCtrData.SyncLost) / (ResultHandData.DataCount * 2), 300, 1000);
            GetCase(3, ResultHandData.TotalDbgCtrData.USBLost / ResultHandData.DataCount, 50, 500);
            GetCase(2, ResultHandData.TotalDbgCtrData.UdpTimeLast / ResultHandData.DataCount, 50, 500);
            GetCase(4, ResultHandData.TotalDbgCtrData.NavProcessTime / ResultHandData.DataCount, 2, 4);
            GetCase(5, ResultHandData.TotalDbgCtrData.RawNavDistance / ResultHandData.DataCount, 2000, 6000);
        }

        /// <summary>
        /// Shows the no-data tip and hides the result panel. The view-model fields keep whatever
        /// they held.
        /// </summary>
        private void NODATA()
        {
            nodatatip.Visibility = Visibility.Visible;
            hasdata.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Sorts nums into three tiers: at most Min is the first, above Min and at most Max is the
        /// second, and anything else is the third. That includes NaN, since every comparison with
        /// it is false. For example, GetCase(4, 3.5f, 2, 4) lands in the second tier, and a value
        /// exactly equal to Min counts as first.
        /// </summary>
        private void GetCase(int num, float nums, int Min, int Max)
        {
            lock (GetStr)
            {
                bool isgood = false;
                bool isnomal = false;
                if (nums <= Min)
                {
                    isgood = true;
                }
                else if (Min < nums && nums <= Max)
                {
                    isnomal = true;
                }
                // Slot N sets NumN to the tier text (PDT11, PDT12 or PDT13), NumN_N to a
                // description and ColorN to a brush. The first two tiers are white and the third
                // uses #FF8A00. The second and third tiers share one description resource per
                // slot, slots 4 and 5 share PDT20 for the first tier, and an unknown slot writes
                // nothing.
                switch (num)
                {
                    case 1:
                        if (isgood)
                        {
                            PerformanceDTVM.CreateInstance().Num1 = FindResource("PDT11") as string;
                            PerformanceDTVM.CreateInstance().Num1_1 = FindResource("PDT14") as string;
                            PerformanceDTVM.CreateInstance().Color1 = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
                        }
                        else if (isnomal)
                        {
                            PerformanceDTVM.CreateInstance().Num1 = FindResource("PDT12") as string;
                            PerformanceDTVM.CreateInstance().Num1_1 = FindResource("PDT15") as string;
                            PerformanceDTVM.CreateInstance().Color1 = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
                        }
                        else
                        {
                            PerformanceDTVM.CreateInstance().Num1 = FindResource("PDT13") as string;
                            PerformanceDTVM.CreateInstance().Num1_1 = FindResource("PDT15") as string;
                            PerformanceDTVM.CreateInstance().Color1 = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF8A00"));
                        }
                        break;
                    case 2:
                        if (isgood)
                        {
                            PerformanceDTVM.CreateInstance().Num2 = FindResource("PDT11") as string;
                            PerformanceDTVM.CreateInstance().Num2_2 = FindResource("PDT16") as string;
                            PerformanceDTVM.CreateInstance().Color2 = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
                        }
                        else if (isnomal)
                        {
                            PerformanceDTVM.CreateInstance().Num2 = FindResource("PDT12") as string;
                            PerformanceDTVM.CreateInstance().Num2_2 = FindResource("PDT17") as string;
                            PerformanceDTVM.CreateInstance().Color2 = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
                        }
                        else
                        {
                            PerformanceDTVM.CreateInstance().Num2 = FindResource("PDT13") as string;
                            PerformanceDTVM.CreateInstance().Num2_2 = FindResource("PDT17") as string;
                            PerformanceDTVM.CreateInstance().Color2 = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF8A00"));
                        }
                        break;
                    case 3:
                        if (isgood)
                        {
                            PerformanceDTVM.CreateInstance().Num3 = FindResource("PDT11") as string;
                            PerformanceDTVM.CreateInstance().Num3_3 = FindResource("PDT18") as string;
                            PerformanceDTVM.CreateInstance().Color3 = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
                        }
                        else if (isnomal)
                        {
                            PerformanceDTVM.CreateInstance().Num3 = FindResource("PDT12") as string;
                            PerformanceDTVM.CreateInstance().Num3_3 = FindResource("PDT19") as string;
                            PerformanceDTVM.CreateInstance().Color3 = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
                        }
                        else
                        {
                            PerformanceDTVM.CreateInstance().Num3 = FindResource("PDT13") as string;
                            PerformanceDTVM.CreateInstance().Num3_3 = FindResource("PDT19") as string;
                            PerformanceDTVM.CreateInstance().Color3 = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF8A00"));
                        }
                        break;
                    case 4:
                        if (isgood)
                        {
                            PerformanceDTVM.CreateInstance().Num4 = FindResource("PDT11") as string;
                            PerformanceDTVM.CreateInstance().Num4_4 = FindResource("PDT20") as string;
                            PerformanceDTVM.CreateInstance().Color4 = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
                        }
                        else if (isnomal)
                        {
                            PerformanceDTVM.CreateInstance().Num4 = FindResource("PDT12") as string;
                            PerformanceDTVM.CreateInstance().Num4_4 = FindResource("PDT21") as string;
                            PerformanceDTVM.CreateInstance().Color4 = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
                        }
                        else
                        {
                            PerformanceDTVM.CreateInstance().Num4 = FindResource("PDT13") as string;
                            PerformanceDTVM.CreateInstance().Num4_4 = FindResource("PDT21") as string;
                            PerformanceDTVM.CreateInstance().Color4 = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF8A00"));
                        }
                        break;
                    case 5:
                        if (isgood)
                        {
                            PerformanceDTVM.CreateInstance().Num5 = FindResource("PDT11") as string;
                            PerformanceDTVM.CreateInstance().Num5_5 = FindResource("PDT20") as string;
                            PerformanceDTVM.CreateInstance().Color5 = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
                        }
                        else if (isnomal)
                        {
                            PerformanceDTVM.CreateInstance().Num5 = FindResource("PDT12") as string;
                            PerformanceDTVM.CreateInstance().Num5_5 = FindResource("PDT22") as string;
                            PerformanceDTVM.CreateInstance().Color5 = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
                        }
                        else
                        {
                            PerformanceDTVM.CreateInstance().Num5 = FindResource("PDT13") as string;
                            PerformanceDTVM.CreateInstance().Num5_5 = FindResource("PDT22") as string;
                            PerformanceDTVM.CreateInstance().Color5 = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF8A00"));
                        }
                        break;

                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// A closed WPF window cannot be shown again. The singleton is therefore cleared, here and
        /// by the Closed handler, so the next CreateInstance builds a fresh window that re-reads
        /// the data.
        /// </summary>
        private void OnCloseBtnClicked(object sender, RoutedEventArgs e)
        {
                    this.Close();
            _Singleton = null;

        }

        /// <summary>
        /// Dragging with the left button held moves the borderless window.
        /// </summary>
        private void OnDragMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
                DragMove();
        }

        #region singleton
        /// <summary>
        /// Holds the open window. It is null before the first CreateInstance and again after the
        /// window closes.
        /// </summary>
        private static PerformanceDiagnosticTool _Singleton = null;
        private static object SingletonLock = new Object();
        /// <summary>
        /// Double-checked creation. The instance lives until the window is closed.
        /// </summary>
        public static PerformanceDiagnosticTool CreateInstance()
        {
            // The unlocked test is the fast path once a window exists. The locked re-test keeps
            // two concurrent first callers from each building a window.
            if (_Singleton == null)
            {
                lock (SingletonLock)
                {
                    if (_Singleton == null)
                    {
                        _Singleton = new PerformanceDiagnosticTool();
                    }
                }
            }

            return _Singleton;
        }
        #endregion singleton
    }
}
