namespace GALVAFEN.RemoteDisplay
{
    // SHELL (issue 5)
    public class RemoteDeviceHttp
    {
        public void SendCommandStartALVR(string ip) { }
        public void SendCommandFinishALVR(string ip, int code) { }
    }
}
