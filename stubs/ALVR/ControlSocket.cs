using System.Threading.Tasks;
using GALVAFEN.DataMode;

namespace ALVR
{
    // SHELL (issue 5): stand-in for the streaming driver's control classes
    public class ControlSocket
    {
        public bool Connected { get; private set; }
        public void Update() { }
        public Task<string> SendCommand(string command) { return Task.FromResult(""); }
    }

    public class ServerConfig
    {
        public bool Save(EWifiRemoteDevType devType, string channel) { return false; }
    }
}
