/*
 * A lazily created single instance of a network-delay control bound to the tool view model. Its
 * test button only invokes the TestTime callback, so clicking does nothing until other code
 * assigns it.
 */
using GALVAFEN.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;

namespace GALVAFEN.VALREVIOUserControl.ToolWndUC
{
    /// <summary>
    /// 网络延迟：点击测试时触发TestTime（由ALVRListener测量），显示ToolWndViewModel.Networkdelay
    /// </summary>
    public partial class NetworkDelay : UserControl
    {
        private static NetworkDelay m_Instance;
        public Action TestTime;

        private NetworkDelay()
        {
            InitializeComponent();
            this.DataContext = ToolWndViewModel.CreateInstance();
        }

        public static NetworkDelay CreateInstance()
        {
            // A WPF element can have only one visual parent, so this one shared instance can be
            // hosted in only one place at a time; creation is not synchronized.
            if (m_Instance == null)
            {
                m_Instance = new NetworkDelay();
            }
            return m_Instance;
        }

        private void OnTestClicked(object sender, RoutedEventArgs e)
        {
            TestTime?.Invoke();
        }
    }
}
