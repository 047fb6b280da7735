/*
 * Sets up the WPF application's lifecycle. Startup merges the language dictionary, optionally
 * configures log4net, allows only one running instance through a named mutex, registers firewall
 * exceptions and then calls TheApp.InitTheApp. The mutex taken at startup stays in APPmutex until
 * exit, which releases it and ends the process. Exceptions off the UI thread are logged and shown,
 * and shut the app down when the runtime is terminating. Exceptions on the UI thread are logged,
 * shown and marked handled.
 */
using ValrevioWpfCommon;
using System;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace GALVAFEN
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        //probject Mutex
        Mutex APPmutex;

        public App()
        {
            //Ui线程未捕获异常处理事件（UI主线程）
            this.Startup += new StartupEventHandler(App_Startup);
            this.Exit += new ExitEventHandler(App_Exit);
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(App_UnHandled);
            // Application.Current already refers to this instance here, because the base
            // Application constructor has run.
            System.Windows.Application.Current.DispatcherUnhandledException += new DispatcherUnhandledExceptionEventHandler(App_DispatcherUnHandled);
        }

        /// <summary>
        /// 未捕获异常--非UI主线程的异常
        /// 应用程序将关闭，所以需要记录此日志
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void App_UnHandled(object sender, UnhandledExceptionEventArgs e)
        {
            Exception ex = e.ExceptionObject as Exception;

            LogHelper.WriteLog("UnHandled ShutDown!", ex);

            CommonFun.ShowExceptionDlg(ex);

            LogHelper.WriteLog(ex.StackTrace);
            // When IsTerminating is true the runtime ends the process anyway; Shutdown only lets
            // the app close first. It must run on the UI thread.
            if (e.IsTerminating)
            {
                Dispatcher.Invoke(() => Shutdown());
            }
        }

        /// <summary>
        /// UI线程上未捕获异常处理事件。这是一个依赖程序的问题。
        /// 通过这个事件，主线程能够不会崩溃
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void App_DispatcherUnHandled(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            Exception ex = e.Exception as Exception;
            LogHelper.WriteLog("App_DispatcherUnHandled", ex);

            CommonFun.ShowExceptionDlg(ex);
            // Marking the exception handled stops WPF from ending the app, so the UI keeps running
            // after the dialog.
            e.Handled = true;
        }

        /// <summary>
        /// 应用程序启动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void App_Startup(object sender, StartupEventArgs e)
        {
            // 语言资源：须在任何窗口和设置页读取资源之前合并
            Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = new Uri("pack://application:,,,/Lang/" + GALVAFEN.Properties.Settings.Default.Language + ".xaml") });

            //应用程序绝对路径
            if (System.Configuration.ConfigurationManager.AppSettings["IsWriteLog"] == "1")
            {
                // The config file path is the application base directory joined with the "log4net"
                // setting. Logging is configured only when IsWriteLog is exactly "1".
                log4net.Config.XmlConfigurator.Configure(new FileInfo(AppDomain.CurrentDomain.SetupInformation.ApplicationBase + System.Configuration.ConfigurationManager.AppSettings["log4net"]));
            }
         
            //防止重复运行
            bool createNew;
            APPmutex = new Mutex(true, "ValrevioVR{65F1E9FC-01A7-4C46-AA77-C06FE6CA5E0F}", out createNew);//Mutex是线程同步对象
            // A second instance goes on only if it can acquire the mutex within 1000 ms, for
            // example when the first instance releases it while closing. Otherwise it exits.
            if (!(createNew == true || APPmutex.WaitOne(1000, false)))
            {
                NativeInterfaces.ShowWnd("VALREVIO HOME");
                Environment.Exit(0);
            }

            //将GalvaFen.exe添加到防火墙例外，否则防火墙会弹出提示
            try
            {
                // Registration failures are swallowed, so startup continues without the firewall
                // entries.
                Utils.FireWallHelper.NetFwAddApps("GALVAFEN", AppDomain.CurrentDomain.BaseDirectory + "GALVAFEN.exe");
                Utils.FireWallHelper.NetFwAddApps("VR Server", ValrevioWpfCommon.CommonFun.GetSteamPath() + @"steamapps\common\steamvr\bin\win64\vrserver.exe");
            }
            catch (Exception)
            {
            }

            // Runs last, after resources, logging and the single-instance check are in place.
            CoreFiles.TheApp.InitTheApp();
        }


        /// <summary>
        /// 应用程序关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void App_Exit(object sender, ExitEventArgs e)
        {
            if (APPmutex != null)
            {
                // ReleaseMutex must be called by the owning thread. Exit runs on the UI thread
                // that acquired the mutex in Startup.
                APPmutex.ReleaseMutex();
            }

            //进程完全关闭：防止GalvaFenProcess还在
            Environment.Exit(0);
        }

    }
}
