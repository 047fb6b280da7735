using System;
using System.Collections.Generic;

namespace GALVAFEN.Pages
{
    // SHELL (issue 6): headset microphone streaming
    public interface INetworkChatCodec : IDisposable
    {
        string Name { get; }
        int BitsPerSecond { get; }
    }

    public class UdpAudioReceiver : IDisposable
    {
        public UdpAudioReceiver(int port) { }
        public void Dispose() { }
    }

    public class NetworkAudioPlayer : IDisposable
    {
        public NetworkAudioPlayer(INetworkChatCodec codec, int waveOutDeviceNumber, UdpAudioReceiver receiver) { }
        public void Dispose() { }
    }

    public static class ReflectionHelper
    {
        public static IEnumerable<T> CreateAllInstancesOf<T>() { return new T[0]; }
    }
}
