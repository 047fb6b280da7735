using GALVAFEN.CoreFiles;
using GALVAFEN.DataMode;

namespace GALVAFEN.VRDriver
{
    // SHELL (issue 4): SteamVR driver manager
    public class DriverManager
    {
        public EDriverError CheckSteamVREnv() { return EDriverError.NONE; }
        public EDriverError InstallDriver(EDevType devType) { return EDriverError.NONE; }
        public void RecoverOtherDriver() { }
        public void SetCursorPos() { }
    }
}
