using System;
using GALVAFEN.DataMode;

namespace GALVAFEN.RemoteDisplay
{
    // SHELL (issue 5): PC server for the Wi-Fi headset
    public class ValrevioPcServerTcp
    {
        public Action<string> ASessionConnected;
        public Action ASessionDisConnected;
        public Action<WifiDeviceInfo> TheConncet;
        public TcpSession m_ClientSession;
        public int RemoveAppCode { get; set; }

        public void SendAudioConfig(string config, bool useTcp) { }
        public void CloseSession() { }
        public void TaskSendGameList(bool useTcp) { }
        public void OnHeartBeat(WifiDeviceInfo info) { }
        public bool IsOldVersion() { return false; }
    }
}
