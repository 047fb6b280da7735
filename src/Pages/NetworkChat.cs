/*
 * Plays headset microphone audio received over UDP. UdpAudioReceiver reads datagrams on a
 * background thread and hands each one to its callback. NetworkAudioPlayer installs itself as that
 * callback, decodes each packet with an INetworkChatCodec and queues the PCM for a WaveOut device.
 * The mu-law codec turns every input byte into one 16-bit sample. A reflection helper builds one
 * instance of each concrete class that implements a given type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using NAudio.Codecs;
using NAudio.Wave;

namespace GALVAFEN.Pages
{
    /// <summary>
    /// 一体机麦克风音频的编解码
    /// </summary>
    public interface INetworkChatCodec : IDisposable
    {
        string Name { get; }
        /// <summary>
        /// 码率，-1为可变码率
        /// </summary>
        int BitsPerSecond { get; }
        /// <summary>
        /// 解码后的PCM格式
        /// </summary>
        WaveFormat RecordFormat { get; }
        byte[] Decode(byte[] data, int offset, int length);
    }

    /// <summary>
    /// G.711 μ-law：一体机发来8kHz单声道、每样本1字节的数据，解成16位PCM
    /// </summary>
    public class MuLawChatCodec : INetworkChatCodec
    {
        public string Name { get { return "G.711 mu-law"; } }
        /// <summary>
        /// 8000 samples per second at one byte each gives 64000 bits per second.
        /// </summary>
        public int BitsPerSecond { get { return RecordFormat.SampleRate * 8; } }
        public WaveFormat RecordFormat { get; } = new WaveFormat(8000, 16, 1);

        public byte[] Decode(byte[] data, int offset, int length)
        {
            // Each input byte becomes two output bytes, so 160 input bytes decode to 320.
            byte[] decoded = new byte[length * 2];
            for (int n = 0; n < length; n++)
            {
                short sample = MuLawDecoder.MuLawToLinearSample(data[offset + n]);
                // The low byte comes first because 16-bit PCM here is little-endian; for example,
                // sample 0x1234 yields 0x34 then 0x12.
                decoded[n * 2] = (byte)(sample & 0xFF);
                decoded[n * 2 + 1] = (byte)(sample >> 8);
            }
            return decoded;
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// 在本机所有地址的port端口接收一体机发来的UDP音频包，在后台线程交给A_OnReceived
    /// </summary>
    public class UdpAudioReceiver : IDisposable
    {
        public Action<byte[]> A_OnReceived;

        private readonly UdpClient m_UdpClient;

        public UdpAudioReceiver(int port)
        {
            m_UdpClient = new UdpClient(new IPEndPoint(IPAddress.Any, port));
            // The thread is a background thread, so a blocked Receive does not keep the process
            // alive at exit. It starts before any callback is set, so packets that arrive before
            // then are dropped.
            Thread thread = new Thread(ReceiveThread) { IsBackground = true, Name = "UdpAudioReceiver" };
            thread.Start();
        }

        private void ReceiveThread()
        {
            try
            {
                while (true)
                {
                    IPEndPoint remote = null;
                    byte[] data = m_UdpClient.Receive(ref remote);
                    // The callback runs on this receive thread, so a slow callback delays the next
                    // Receive.
                    A_OnReceived?.Invoke(data);
                }
            }
            catch (SocketException)
            {
                // Dispose关闭了套接字
            }
            catch (ObjectDisposedException)
            {
            }
        }

        public void Dispose()
        {
            // Closing the socket makes the blocked Receive throw, which ends the receive loop.
            m_UdpClient.Close();
        }
    }

    /// <summary>
    /// 把收到的音频解码后在指定的WaveOut设备上播放；Dispose同时关闭接收
    /// </summary>
    public class NetworkAudioPlayer : IDisposable
    {
        private readonly INetworkChatCodec m_Codec;
        private readonly UdpAudioReceiver m_Receiver;
        private readonly BufferedWaveProvider m_WaveProvider;
        private readonly WaveOut m_WaveOut;

        public NetworkAudioPlayer(INetworkChatCodec codec, int waveOutDeviceNumber, UdpAudioReceiver receiver)
        {
            m_Codec = codec;
            m_Receiver = receiver;
            // 播放跟不上时丢弃新数据，不在接收线程抛异常
            m_WaveProvider = new BufferedWaveProvider(codec.RecordFormat) { DiscardOnBufferOverflow = true };
            m_WaveOut = new WaveOut() { DeviceNumber = waveOutDeviceNumber };
            m_WaveOut.Init(m_WaveProvider);
            m_WaveOut.Play();
            // Plain assignment replaces any earlier callback, so this player becomes the
            // receiver's only consumer.
            m_Receiver.A_OnReceived = OnDataReceived;
        }

        private void OnDataReceived(byte[] compressed)
        {
            byte[] decoded = m_Codec.Decode(compressed, 0, compressed.Length);
            m_WaveProvider.AddSamples(decoded, 0, decoded.Length);
        }

        public void Dispose()
        {
            // The receiver is closed first, so no more packets are queued while the output device
            // is being released.
            m_Receiver.Dispose();
            m_WaveOut.Dispose();
        }
    }

    public static class ReflectionHelper
    {
        /// <summary>
        /// 本程序集中实现T的每个具体类各创建一个实例
        /// </summary>
        public static IEnumerable<T> CreateAllInstancesOf<T>()
        {
            // The query is lazy, so each enumeration of the result creates fresh instances. Every
            // matching class needs a public parameterless constructor, or Activator.CreateInstance
            // throws.
            return typeof(ReflectionHelper).Assembly.GetTypes()
                .Where(t => typeof(T).IsAssignableFrom(t) && t.IsClass && !t.IsAbstract)
                .Select(t => (T)Activator.CreateInstance(t));
        }
    }
}
