/*
 * Drives ValrevioManager through static ValrevioDevice hooks that set the attached device type,
 * battery levels and queued samples. The manager's events are collected into blocking collections
 * and read back with timeouts. Each test stops the manager and resets the attached device to
 * eUnknownDevice with zero levels in finally, because that state is static and would otherwise
 * carry into the next test.
 */
using System.Collections.Concurrent;
using System.Threading;
using GALVAFEN.CoreFiles;
using NOLOVR;
using Xunit;

namespace GALVAFEN.Tests
{
    public class ValrevioManagerTests
    {
        [Fact]
        public void ConnectedDeviceChangeIsRaisedOnce()
        {
            ValrevioManager manager = new ValrevioManager();
            BlockingCollection<ENoloDeviceType> connected = new BlockingCollection<ENoloDeviceType>();
            manager.F_OnDevConnected += connected.Add;
            manager.StartValrevioDevice();
            try
            {
                ValrevioDevice.SetAttachedDevice(ENoloDeviceType.eHmd, 0, 0, 0);
                // The change must be reported within two seconds, and the same device must not be
                // reported again within the next 300 ms.
                Assert.True(connected.TryTake(out ENoloDeviceType first, 2000));
                Assert.Equal(ENoloDeviceType.eHmd, first);
                Assert.False(connected.TryTake(out _, 300));

                ValrevioDevice.SetAttachedDevice(ENoloDeviceType.eUnknownDevice, 0, 0, 0);
                Assert.True(connected.TryTake(out ENoloDeviceType second, 2000));
                Assert.Equal(ENoloDeviceType.eUnknownDevice, second);
            }
            finally
            {
                manager.StopValrevioDevice();
                ValrevioDevice.SetAttachedDevice(ENoloDeviceType.eUnknownDevice, 0, 0, 0);
            }
        }

        [Fact]
        public void BatteryOnlyWhileCheckedAndEverySampleIsPassedOn()
        {
            ValrevioManager manager = new ValrevioManager();
            BlockingCollection<int[]> battery = new BlockingCollection<int[]>();
            BlockingCollection<NoloData> samples = new BlockingCollection<NoloData>();
            manager.F_OnDevBaterry += (s, l, r) => battery.Add(new[] { s, l, r });
            manager.A_OnNewData += samples.Add;
            // Levels are set before starting. None may be reported within 1.5 s while
            // BCheckButerry is false, and 80, 50 and 20 must arrive within three seconds once it
            // is set.
            ValrevioDevice.SetAttachedDevice(ENoloDeviceType.eHmd, 80, 50, 20);
            manager.StartValrevioDevice();
            try
            {
                Assert.False(battery.TryTake(out _, 1500));

                manager.BCheckButerry = true;
                Assert.True(battery.TryTake(out int[] levels, 3000));
                Assert.Equal(new[] { 80, 50, 20 }, levels);

                // Samples must come out in the order they were added and as the very same
                // instances.
                NoloData a = new NoloData(), b = new NoloData();
                ValrevioDevice.AddNoloData(a);
                ValrevioDevice.AddNoloData(b);
                Assert.True(samples.TryTake(out NoloData got, 2000));
                Assert.Same(a, got);
                Assert.True(samples.TryTake(out got, 2000));
                Assert.Same(b, got);
            }
            finally
            {
                manager.StopValrevioDevice();
                ValrevioDevice.SetAttachedDevice(ENoloDeviceType.eUnknownDevice, 0, 0, 0);
            }
        }
    }
}
