/*
 * Downloads an installer with WebClient into the temp folder, mirrors progress in the window, and
 * launches the installer on success before closing the app. StartDownLoad resets the display and
 * starts an asynchronous download. The completion handler either reports a failure, which reveals
 * the retry button, or starts the installer. Retry replays StartDownLoad with the stored version
 * and force flag. Cancel stops the download and then either closes the app or returns to the main
 * window, depending on that flag.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Input;

namespace GALVAFEN.Dialogs
{
    /// <summary>
    /// 下载新版本安装包并显示进度，下载完成后运行安装包并关闭应用。
    /// 取消：强制更新时关闭应用，否则回到主界面
    /// </summary>
    public partial class UpdateWnd : Window
    {
        /// <summary>
        /// Stored so that retry can restart with the same version and force setting.
        /// </summary>
        private VersionInfo m_VersionInfo;
        private bool m_bForce;
        private WebClient m_WebClient;
        private string m_strSetupFile;

        public UpdateWnd()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 在UI线程调用，进度和完成事件也在UI线程触发
        /// </summary>
        public void StartDownLoad(VersionInfo versionInfo, bool force)
        {
            // Reset the label, status, retry button, bar and percentage so that a retry starts
            // from a fresh display.
            m_VersionInfo = versionInfo;
            m_bForce = force;
            VersionLabel.Text = "V" + versionInfo.versionname;
            StatusText.SetResourceReference(System.Windows.Controls.TextBlock.TextProperty, "UpdateDownloading");
            RetryBtn.Visibility = Visibility.Collapsed;
            DownloadProgress.Value = 0;
            PercentText.Text = "0%";
            try
            {
                // For example, versionname 2.1 gives GALVAFEN_V2.1.exe in the user's temp folder.
                m_strSetupFile = Path.Combine(Path.GetTempPath(), "GALVAFEN_V" + versionInfo.versionname + ".exe");
                m_WebClient = new WebClient();
                m_WebClient.DownloadProgressChanged += OnDownloadProgressChanged;
                m_WebClient.DownloadFileCompleted += OnDownloadFileCompleted;
                m_WebClient.DownloadFileAsync(new Uri(versionInfo.downloadurl), m_strSetupFile);
            }
            catch (Exception ex)
            {
                // An invalid download URL makes the Uri constructor throw here, so it is reported
                // the same way as a failed download.
                OnDownloadFailed(ex);
            }
        }

        private void OnDownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            DownloadProgress.Value = e.ProgressPercentage;
            PercentText.Text = e.ProgressPercentage + "%";
        }

        private void OnDownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (e.Cancelled)
            {
                // Cancellation comes from the cancel button, which already handles closing or
                // returning, so nothing more is done here.
                return;
            }
            if (e.Error != null)
            {
                OnDownloadFailed(e.Error);
                return;
            }
            try
            {
                // If the downloaded installer cannot be started, the failure path shows retry
                // instead of closing the app.
                Process.Start(m_strSetupFile);
            }
            catch (Exception ex)
            {
                OnDownloadFailed(ex);
                return;
            }
            CoreFiles.TheApp.TheMainWindow.CloseTheApp();
        }

        private void OnDownloadFailed(Exception ex)
        {
            LogHelper.WriteLog("下载新版本失败", ex);
            StatusText.SetResourceReference(System.Windows.Controls.TextBlock.TextProperty, "UpdateDownloadFailed");
            RetryBtn.Visibility = Visibility.Visible;
        }

        private void OnRetryClicked(object sender, RoutedEventArgs e)
        {
            StartDownLoad(m_VersionInfo, m_bForce);
        }

        private void OnCancelClicked(object sender, RoutedEventArgs e)
        {
            m_WebClient?.CancelAsync();
            if (m_bForce)
            {
                CoreFiles.TheApp.TheMainWindow.CloseTheApp();
                return;
            }
            CoreFiles.TheApp.TheSettingPage.isupdating = false;
            Close();
            CoreFiles.TheApp.TheMainWindow.ShowMainWindow();
        }

        private void OnMouseMoveWindow(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }
    }
}
