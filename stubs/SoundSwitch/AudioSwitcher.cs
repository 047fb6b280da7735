using SoundSwitch.Audio.Manager.Interop.Enum;

namespace SoundSwitch.Audio.Manager.Interop.Enum
{
    public enum ERole { eConsole, eMultimedia }
    public enum EDataFlow { eCapture }
}

namespace SoundSwitch.Audio.Manager
{
    // SHELL (issue 6): stand-in for the audio-switch library
    public class AudioSwitcher
    {
        public static AudioSwitcher Instance { get; } = new AudioSwitcher();
        public void SwitchTo(string id, ERole role) { }
        public void ResetProcessDeviceConfiguration() { }
        public void SwitchProcessTo(string id, ERole role, EDataFlow flow) { }
    }
}
