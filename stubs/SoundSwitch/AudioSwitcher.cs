// Stand-in for SoundSwitch.Audio.Manager, the SoundSwitch project's audio-switch library (no NuGet
// package). The real library sets the Windows default audio endpoints through the audio policy
// COM interfaces, a host service; this plain stand-in only keeps the default device it is given
// for each role (system-wide) and for each role and flow (this process).
using System;
using System.Collections.Generic;
using SoundSwitch.Audio.Manager.Interop.Enum;

namespace SoundSwitch.Audio.Manager.Interop.Enum
{
    public enum ERole { eConsole, eMultimedia }
    public enum EDataFlow { eCapture }
}

namespace SoundSwitch.Audio.Manager
{
    public class AudioSwitcher
    {
        public static AudioSwitcher Instance { get; } = new AudioSwitcher();

        private readonly Dictionary<ERole, string> m_SystemDefault = new Dictionary<ERole, string>();
        private readonly Dictionary<Tuple<ERole, EDataFlow>, string> m_ProcessDefault = new Dictionary<Tuple<ERole, EDataFlow>, string>();

        public void SwitchTo(string id, ERole role)
        {
            lock (this)
            {
                m_SystemDefault[role] = id;
            }
        }

        public void ResetProcessDeviceConfiguration()
        {
            lock (this)
            {
                m_ProcessDefault.Clear();
            }
        }

        public void SwitchProcessTo(string id, ERole role, EDataFlow flow)
        {
            lock (this)
            {
                m_ProcessDefault[Tuple.Create(role, flow)] = id;
            }
        }
    }
}
