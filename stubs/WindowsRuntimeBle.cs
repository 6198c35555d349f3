/* Stand-in: the Windows Runtime Bluetooth LE API that BlePrintModule calls (Windows.Devices.Bluetooth...,
   Windows.Storage.Streams, AsBuffer). Only the types and members BlePrintModule uses; the printers behind
   it are the stand-in SM4 printers of StandInPrinter.cs. Not served for net48, no Bluetooth here. */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using AutoKittingToolSM4;
using Windows.Devices.Bluetooth.GenericAttributeProfile;

/* BlePrintModule の using 行が名指すだけの名前空間 */
namespace Windows.Devices.Enumeration { }
namespace Windows.Media.Capture { }
namespace Windows.Media.MediaProperties { }
namespace Windows.UI.Xaml.Controls { }
namespace Windows.System.Threading { }

namespace Windows.Storage.Streams
{
    public class Buffer
    {
        internal byte[] data;

        internal Buffer(byte[] data)
        {
            this.data = data;
        }

        public uint Length
        {
            get { return (uint)data.Length; }
        }
    }

    public class DataReader
    {
        private Buffer buffer;

        public static DataReader FromBuffer(Buffer buffer)
        {
            DataReader reader = new DataReader();
            reader.buffer = buffer;
            return reader;
        }

        public void ReadBytes(byte[] value)
        {
            // In this stub, ReadBytes always copies from the start of the buffer and does not move
            // ahead, whereas the real DataReader reads from its current position and advances it.
            Array.Copy(buffer.data, value, value.Length);
        }
    }
}

namespace System.Runtime.InteropServices.WindowsRuntime
{
    public static class WindowsRuntimeBufferExtensions
    {
        public static global::Windows.Storage.Streams.Buffer AsBuffer(this byte[] source)
        {
            return new global::Windows.Storage.Streams.Buffer(source);
        }
    }
}

namespace Windows.Devices.Bluetooth
{
    public class BluetoothSignalStrengthFilter
    {
        public short? InRangeThresholdInDBm { get; set; }
        public short? OutOfRangeThresholdInDBm { get; set; }
        public TimeSpan? OutOfRangeTimeout { get; set; }
        public TimeSpan? SamplingInterval { get; set; }
    }

    public class BluetoothLEDevice : IDisposable
    {
        private StandInPrinter printer;

        /* アドレス:StandInPrinter.InRange() の番号 + 1 */
        public static Task<BluetoothLEDevice> FromBluetoothAddressAsync(ulong address)
        {
            BluetoothLEDevice device = new BluetoothLEDevice();
            // An address with no matching printer throws here, whereas the real API returns null.
            device.printer = StandInPrinter.InRange()[(int)address - 1];
            return Task.FromResult(device);
        }

        public string Name
        {
            get { return printer.Name; }
        }

        public Task<GattDeviceServicesResult> GetGattServicesForUuidAsync(Guid uuid)
        {
            List<GattDeviceService> services = new List<GattDeviceService>();
            if (uuid == StandInPrinter.UUID_SERVICE)
            {
                services.Add(new GattDeviceService(printer));
            }
            return Task.FromResult(new GattDeviceServicesResult(services));
        }

        /// <summary>
        /// In this stub, Dispose does nothing, whereas the real device releases its connection.
        /// </summary>
        public void Dispose()
        {
        }
    }
}

namespace Windows.Devices.Bluetooth.Advertisement
{
    public enum BluetoothLEScanningMode { Active }

    public enum BluetoothLEAdvertisementWatcherStatus { Created, Started, Stopped }

    public class BluetoothLEAdvertisement
    {
        public IList<Guid> ServiceUuids { get; } = new List<Guid>();
    }

    public class BluetoothLEAdvertisementReceivedEventArgs
    {
        public ulong BluetoothAddress { get; set; }
        public BluetoothLEAdvertisement Advertisement { get; } = new BluetoothLEAdvertisement();
    }

    public class BluetoothLEAdvertisementWatcher
    {
        public BluetoothLEScanningMode ScanningMode { get; set; }
        /// <summary>
        /// This stub ignores the signal strength filter and the scanning mode.
        /// </summary>
        public Windows.Devices.Bluetooth.BluetoothSignalStrengthFilter SignalStrengthFilter { get; } = new Windows.Devices.Bluetooth.BluetoothSignalStrengthFilter();
        public BluetoothLEAdvertisementWatcherStatus Status { get; private set; }
        public event Action<BluetoothLEAdvertisementWatcher, BluetoothLEAdvertisementReceivedEventArgs> Received;

        /* アドバタイズは実 API と同じく別スレッドで届く */
        public void Start()
        {
            Status = BluetoothLEAdvertisementWatcherStatus.Started;
            Thread thread = new Thread(Advertise);
            thread.IsBackground = true;
            thread.Start();
        }

        public void Stop()
        {
            Status = BluetoothLEAdvertisementWatcherStatus.Stopped;
        }

        private void Advertise()
        {
            // Until Stop, this stub reports every in-range printer every 100 ms, not real received
            // advertisements.
            while (Status == BluetoothLEAdvertisementWatcherStatus.Started)
            {
                List<StandInPrinter> printers = StandInPrinter.InRange();
                for (int i = 0; i < printers.Count && Status == BluetoothLEAdvertisementWatcherStatus.Started; i++)
                {
                    BluetoothLEAdvertisementReceivedEventArgs args = new BluetoothLEAdvertisementReceivedEventArgs();
                    args.BluetoothAddress = (ulong)(i + 1);
                    args.Advertisement.ServiceUuids.Add(StandInPrinter.UUID_SERVICE);
                    Received?.Invoke(this, args);
                }
                Thread.Sleep(100);
            }
        }
    }
}

namespace Windows.Devices.Bluetooth.GenericAttributeProfile
{
    public enum GattCommunicationStatus { Success }

    public enum GattClientCharacteristicConfigurationDescriptorValue { Notify }

    public enum GattWriteOption { WriteWithoutResponse }

    public class GattDeviceServicesResult
    {
        internal GattDeviceServicesResult(IReadOnlyList<GattDeviceService> services)
        {
            Services = services;
        }

        public IReadOnlyList<GattDeviceService> Services { get; private set; }
    }

    public class GattDeviceService : IDisposable
    {
        private StandInPrinter printer;

        internal GattDeviceService(StandInPrinter printer)
        {
            this.printer = printer;
        }

        public Task<GattCharacteristicsResult> GetCharacteristicsForUuidAsync(Guid uuid)
        {
            List<GattCharacteristic> characteristics = new List<GattCharacteristic>();
            if (Array.IndexOf(StandInPrinter.UUID_CHARACTERISTICS, uuid) >= 0)
            {
                characteristics.Add(new GattCharacteristic(printer, uuid));
            }
            return Task.FromResult(new GattCharacteristicsResult(characteristics));
        }

        public void Dispose()
        {
        }
    }

    public class GattCharacteristicsResult
    {
        internal GattCharacteristicsResult(IReadOnlyList<GattCharacteristic> characteristics)
        {
            Characteristics = characteristics;
        }

        /// <summary>
        /// This Status is never set, so it always reads Success.
        /// </summary>
        public GattCommunicationStatus Status { get; private set; }
        public IReadOnlyList<GattCharacteristic> Characteristics { get; private set; }
    }

    public class GattReadResult
    {
        public Windows.Storage.Streams.Buffer Value { get; internal set; }
    }

    public class GattValueChangedEventArgs
    {
        public Windows.Storage.Streams.Buffer CharacteristicValue { get; internal set; }
    }

    public class GattCharacteristic
    {
        private StandInPrinter printer;
        private Guid uuid;

        internal GattCharacteristic(StandInPrinter printer, Guid uuid)
        {
            this.printer = printer;
            this.uuid = uuid;
        }

        public event Action<GattCharacteristic, GattValueChangedEventArgs> ValueChanged;

        public Task<GattReadResult> ReadValueAsync()
        {
            GattReadResult result = new GattReadResult();
            result.Value = new Windows.Storage.Streams.Buffer(printer.Read(uuid));
            return Task.FromResult(result);
        }

        /* 通知を有効にすると、プリンタはこのキャラクタリスティックへ通知する */
        public Task<GattCommunicationStatus> WriteClientCharacteristicConfigurationDescriptorAsync(GattClientCharacteristicConfigurationDescriptorValue value)
        {
            // This stub ignores the value argument and always subscribes, so None or Indicate
            // cannot be set here.
            printer.Subscribe(uuid, this);
            return Task.FromResult(GattCommunicationStatus.Success);
        }

        /* 書き込みは戻る前に順に処理される */
        public Task<GattCommunicationStatus> WriteValueAsync(Windows.Storage.Streams.Buffer value, GattWriteOption option)
        {
            // The write option is ignored.
            printer.Write(uuid, value.data);
            return Task.FromResult(GattCommunicationStatus.Success);
        }

        internal void Notify(byte[] data)
        {
            GattValueChangedEventArgs args = new GattValueChangedEventArgs();
            args.CharacteristicValue = new Windows.Storage.Streams.Buffer(data);
            ValueChanged?.Invoke(this, args);
        }
    }
}
