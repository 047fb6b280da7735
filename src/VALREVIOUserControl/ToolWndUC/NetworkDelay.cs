using System;
using System.Windows.Controls;

namespace GALVAFEN.VALREVIOUserControl.ToolWndUC
{
    // SHELL (issue 5)
    public partial class NetworkDelay : UserControl
    {
        private static NetworkDelay m_Instance;
        public Action TestTime;

        public static NetworkDelay CreateInstance()
        {
            if (m_Instance == null)
            {
                m_Instance = new NetworkDelay();
            }
            return m_Instance;
        }
    }
}
