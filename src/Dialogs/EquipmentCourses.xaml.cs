/*
 * Shows a draggable guide window with two animated GIFs, one on each of the first two tabs, plus
 * buttons that jump between tabs. The constructor picks each GIF file from the language setting
 * and the device template type, then places the images in the window. Callers get the shared
 * window through CreateInstance. A tab change stops both animations and restarts only the one
 * whose tab is now selected.
 */
using GALVAFEN.Utils;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GALVAFEN.Dialogs
{
    /// <summary>
    /// EquipmentCourse.xaml 的交互逻辑
    /// </summary>
    public partial class EquipmentCourse : Window
    {
        /// <summary>
        /// Only one guide window exists. CreateInstance builds it lazily, and the close button only
        /// hides it, so the same instance and its animations are reused. Closed any other way, the
        /// next CreateInstance builds a new one.
        /// </summary>
        private static EquipmentCourse _Singleton = null;
        private static object SingletonLock = new Object();
        /// <summary>
        /// Animation for tab index 0 (gifbiaogao is for index 1), built once in the constructor and
        /// reused for the life of the window.
        /// </summary>
        private GifImage gifbiaoding;
        private GifImage gifbiaogao;


        public EquipmentCourse()
        {
            InitializeComponent();

            // Language "zh_CN" picks the -zh files and any other value the -en files;
            // DeviceTemplateType "wifi" picks the plain name and any other value the -PC variant.
            // For example, Language "en_US" with type "usb" gives BaseDirectory +
            // "Assets/biaoding-PC-en.gif".
            string sadd = "";
            string sadd2 = "";
            if (GALVAFEN.Properties.Settings.Default.Language == "zh_CN")
            {
                 sadd = System.AppDomain.CurrentDomain.BaseDirectory
                + (Properties.Settings.Default.DeviceTemplateType == "wifi" ? "Assets/biaoding-zh.gif" : "Assets/biaoding-PC-zh.gif");
                 sadd2 = System.AppDomain.CurrentDomain.BaseDirectory
               + (Properties.Settings.Default.DeviceTemplateType == "wifi" ? "Assets/biaogao-zh.gif" : "Assets/biaogao-PC-zh.gif");
            }
            else
            {
                 sadd = System.AppDomain.CurrentDomain.BaseDirectory
                + (Properties.Settings.Default.DeviceTemplateType == "wifi" ? "Assets/biaoding-en.gif" : "Assets/biaoding-PC-en.gif");
                 sadd2 = System.AppDomain.CurrentDomain.BaseDirectory
               + (Properties.Settings.Default.DeviceTemplateType == "wifi" ? "Assets/biaogao-en.gif" : "Assets/biaogao-PC-en.gif");
            }

                gifbiaoding = new Utils.GifImage(sadd
            );
            // Both images get the same fixed 410 by 230 size and become the Content of their host
            // controls, so they show inside those tabs.
            gifbiaoding.Width = 410;
            gifbiaoding.Height = 230;
            gif_biaoding.Content = gifbiaoding;

            gifbiaogao= new Utils.GifImage(sadd2);
            gifbiaogao.Width = 410;
            gifbiaogao.Height = 230;
            gif_biaogao.Content = gifbiaogao;
            this.Closed += (s, e) => _Singleton = null;
        }


        /// <summary>
        /// The outer null test skips the lock once the window exists. The inner test stops two
        /// callers that both saw null from each building a window.
        /// </summary>
        public static EquipmentCourse CreateInstance()
        {
            if (_Singleton == null)
            {
                lock (SingletonLock)
                {
                    if (_Singleton == null)
                    {
                        _Singleton = new EquipmentCourse();
                    }
                }
            }

            return _Singleton;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }


        /// <summary>
        /// Minimize the window.
        /// </summary>
        private void OnMinSizeClicked(object sender, RoutedEventArgs e)
        {
            // Minimize window.
            this.WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Hide the window.
        /// </summary>
        private void OnCloseBtnClicked(object sender, RoutedEventArgs e)
        {

            // Hiding does not raise Closed, so _Singleton still points at this window and the next
            // CreateInstance returns it.
            this.Hide();

        }

        private void OnMouseMoveWindow(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // Begin dragging the window
                this.DragMove();
            }
        }

        /// <summary>
        /// Both animations are stopped first so that at most one runs. Index 0 restarts the first
        /// GIF and index 1 the second; every other index leaves both stopped.
        /// </summary>
        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            gifbiaogao.StopAnimate();
            gifbiaoding.StopAnimate();
            switch (TabControls.SelectedIndex)
            {
                case 0:
                    gifbiaoding.StartAnimate();
                    break;

                case 1:
                    gifbiaogao.StartAnimate();
                    break;
                case 2:

                    Console.WriteLine("11111");
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// These handlers set tab.SelectedIndex to fixed indices from 0 to 4, and several buttons
        /// lead to the same tab: Button_Click and Button_Click_4 both go to index 1.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            tab.SelectedIndex = 1;
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            tab.SelectedIndex = 2;
        }

        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            tab.SelectedIndex = 0;
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            tab.SelectedIndex = 3;
        }

        private void Button_Click_4(object sender, RoutedEventArgs e)
        {
            tab.SelectedIndex = 1;
        }

        private void Button_Click_5(object sender, RoutedEventArgs e)
        {
            tab.SelectedIndex = 4;
        }

        private void Button_Click_6(object sender, RoutedEventArgs e)
        {
            tab.SelectedIndex = 2;
        }

        private void Button_Click_7(object sender, RoutedEventArgs e)
        {
            tab.SelectedIndex = 3;
        }
    }
}
