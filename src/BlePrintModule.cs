/*
 * Finds a Bluetooth LE peripheral by its advertised GATT service and exact device name, connects
 * to it, and gives blocking byte reads and writes over two channels, one for the printer and one
 * for power. open starts an advertisement watcher and waits up to a caller-given time. The
 * watcher's Received handler runs CheckArgs, which connects on its own schedule: it resolves the
 * service and four characteristics, reads the initial values, subscribes to notifications, and
 * sets INIT_FLG last. The write methods split data into 20-byte chunks and send each one
 * synchronously. Printer notifications build up in a shared 2048-byte buffer that read_printer
 * drains under a lock, while power notifications keep only their last byte. Callers open, poll
 * check or check_initialize until ready, do their I/O, then close.
 */
using Windows.Devices.Bluetooth;
using Windows.Devices.Enumeration;
using Windows.Devices.Bluetooth.Advertisement;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Storage.Streams;
using System.Runtime.InteropServices.WindowsRuntime;
using System;
using System.Runtime.InteropServices;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;

using Windows.Media.Capture;
using Windows.UI.Xaml;
using Windows.System.Threading;

using Windows.UI.Xaml.Controls;
using Windows.Media.MediaProperties;
using Windows.Storage;
using System.Windows.Forms;
using System.Threading;
using System.IO.Ports;

namespace AutoKittingToolSM4
{
    /// <summary>
    /// All state is per-instance and is guarded by INIT_FLG. Every read and write method does
    /// nothing and returns 0 or void until CheckArgs has finished a connection.
    /// </summary>
    class BlePrintModule
    {
        /// <summary>
        /// Matched against each advertisement's service UUID list, then used to fetch the GATT
        /// service. The four GUIDs below are looked up only inside that service.
        /// </summary>
        static Guid UUID_PRINTER_SERV = new Guid("D839FC3C-84DD-4C36-9126-187B07255280");
        /// <summary>
        /// The two read characteristics are read once at connect time and then subscribed to for
        /// notifications. The two write characteristics are kept only for outgoing chunks.
        /// </summary>
        static Guid UUID_PRINTER_READ = new Guid("1F6B14C9-97FA-4F1E-AAA6-7E152FDD04F4");
        static Guid UUID_PRINTER_WRITE = new Guid("B378DB85-4EC3-4DAA-828E-1B99607BD6A0");
        static Guid UUID_POWER_READ = new Guid("22FFC547-1BEF-48E2-AA87-B87E23AC0BBD");
        static Guid UUID_POWER_WRITE = new Guid("F953144B-E33A-4079-B202-E3D7C1F3DBB0");

        /// <summary>
        /// Used as milliseconds for the pause after each write_* and before each read. In close it
        /// is a loop count of 10 ms sleeps, so the wait for the watcher to stop lasts up to 100 x
        /// 10 = 1000 ms.
        /// </summary>
        private const int BLE_DELAY = 100;
        /// <summary>
        /// Compared for exact string equality with BluetoothLEDevice.Name in CheckArgs. close sets
        /// it to empty.
        /// </summary>
        private string DeviceName = "";
        /// <summary>
        /// Last byte of the most recent power notification, and 0x00 means no notification yet.
        /// Once it is nonzero, read_power returns it in place of the connect-time value. Only open
        /// sets it back to 0x00.
        /// </summary>
        private byte event_power_port;
        /// <summary>
        /// Set true only as the last step of a successful CheckArgs, and false in open and close.
        /// </summary>
        private bool INIT_FLG;
        /// <summary>
        /// Holds printer notification bytes. read_count_printer is the number of valid bytes,
        /// counted from index 0. Changed_data_printer appends, read_printer removes from the front,
        /// and both change them under lock on this array.
        /// </summary>
        private byte[] read_buffer_printer = new byte[2048];
        private int read_count_printer = 0;

        /// <summary>
        /// The whole lookup result is kept. Sends use Characteristics[0] after checking that Count
        /// is greater than 0.
        /// </summary>
        private GattCharacteristicsResult CharPrinterWrite = null;
        private GattCharacteristicsResult CharPowerWrite = null;
        private GattReadResult PrinterReadResult = null;
        /// <summary>
        /// Value read from the power-read characteristic at connect time. read_power returns it
        /// while no nonzero notification byte has arrived.
        /// </summary>
        private GattReadResult PowerReadResult = null;

        /// <summary>
        /// Created anew by each open. CheckArgs stops it once a matching device is found.
        /// </summary>
        private BluetoothLEAdvertisementWatcher advWatcher = null;
        /// <summary>
        /// Also serves as the claim token for CheckArgs: only the caller whose
        /// Interlocked.CompareExchange finds it null goes on to connect.
        /// </summary>
        private BluetoothLEDevice connect_device = null;
        private GattDeviceServicesResult connect_services = null;


        /// <summary>
        /// Resets connection state, starts an active scan and blocks the calling thread while the
        /// connection may complete in the background. The return value is always true and says
        /// nothing about success, so callers must use check or check_initialize afterwards.
        /// </summary>
        public bool open(string name, int delay)
        {
            bool rc = true;

            // Clearing connect_device matters because CheckArgs will only claim a device while
            // this field is null.
            connect_device = null;
            connect_services = null;
            CharPrinterWrite = null;
            CharPowerWrite = null;
            PrinterReadResult = null;
            PowerReadResult = null;
            event_power_port = 0x00;
            INIT_FLG = false;

            DeviceName = name;

            advWatcher = new BluetoothLEAdvertisementWatcher();

            // Active scanning asks peripherals for scan responses as well as plain advertisements.
            advWatcher.ScanningMode = BluetoothLEScanningMode.Active;

            // The filter reports a device once its signal reaches -70 dBm and treats it as out of
            // range after 1000 ms below -75 dBm.
            advWatcher.SignalStrengthFilter.InRangeThresholdInDBm = -70;
            advWatcher.SignalStrengthFilter.OutOfRangeThresholdInDBm = -75;
            advWatcher.SignalStrengthFilter.OutOfRangeTimeout = TimeSpan.FromMilliseconds(1000);
            advWatcher.SignalStrengthFilter.SamplingInterval = TimeSpan.FromSeconds(0);

            // The handler runs on a watcher thread, not the caller's, so CheckArgs can still be
            // working after open returns.
            advWatcher.Received += Watcher_Received;

            DebugData.DebugOut(1, "Start");

            advWatcher.Start();

            DebugData.DebugOut(1, "Delay");
            // The wait is delay / 10 sleeps of 10 ms. For example, delay 3000 gives 300
            // iterations, about 3 s, and a delay under 10 gives no wait at all. The loop ends
            // early when CheckArgs has stopped the watcher after finding the device.
            for (int j = 0; j < (delay / 10); j++)
            {
                if (advWatcher.Status == BluetoothLEAdvertisementWatcherStatus.Stopped)
                {
                    break;
                }
                System.Threading.Thread.Sleep(10);
            }

            // Called whether or not a device was found. A connection that has already started in
            // CheckArgs carries on after this.
            advWatcher.Stop();

            DebugData.DebugOut(1, "Stop");

            return rc;
        }

        /// <summary>
        /// Reports only the flag. check_initialize also checks the write characteristics.
        /// </summary>
        public bool check()
        {
            return INIT_FLG;
        }

        /// <summary>
        /// Does nothing unless a connection finished. Otherwise it waits up to 1 s for the watcher
        /// to report Stopped, clears the flag and buffers, disposes every GATT service and the
        /// device, then blocks for another 4 s before returning.
        /// </summary>
        public void close()
        {
            if (INIT_FLG)
            {
                advWatcher.Stop();
                for (int j = 0; j < BLE_DELAY; j++)
                {
                    if (advWatcher.Status == BluetoothLEAdvertisementWatcherStatus.Stopped)
                    {
                        break;
                    }
                    System.Threading.Thread.Sleep(10);
                }

                // Cleared before the handles are released, so send and read calls arriving
                // meanwhile see the flag down and skip the device.
                INIT_FLG = false;

                DebugData.DebugOut(0, "Close start");


                DeviceName = "";
                PrinterReadResult = null;
                PowerReadResult = null;
                CharPrinterWrite = null;
                CharPowerWrite = null;

                advWatcher = null;
                // Drops any unread printer bytes. A later connection starts with an empty buffer.
                read_count_printer = 0;

                if (connect_services != null)
                {
                    for (int j = 0; j < connect_services.Services.Count; j++)
                    {
                        connect_services.Services[j].Dispose();
                    }
                }
                if (connect_device != null)
                {
                    connect_device.Dispose();
                    connect_device = null;
                }
                // Blocks the caller for a fixed 4000 ms after disposal on every initialized close.
                System.Threading.Thread.Sleep(4000);

                DebugData.DebugOut(0, "Close end");
            }
        }

        /// <summary>
        /// Returns as soon as CheckArgs reaches its first await. The rest of the connection runs as
        /// a continuation.
        /// </summary>
        private void Watcher_Received(BluetoothLEAdvertisementWatcher sender, BluetoothLEAdvertisementReceivedEventArgs args)
        {
            CheckArgs(args);
        }

        /// <summary>
        /// async void, so callers cannot await it or see its exceptions. The steps are: skip when
        /// already initialized, require the service UUID in the advertisement, resolve the device
        /// by address, claim it if the name matches, then fetch the service and its
        /// characteristics, read the initial values, subscribe, and set INIT_FLG. Each early exit
        /// disposes what it opened and returns with INIT_FLG still false.
        /// </summary>
        public async void CheckArgs(BluetoothLEAdvertisementReceivedEventArgs args)
        {

            if (INIT_FLG == false)
            {
                bool is_found = false;
                // Scans the whole UUID list. One match is enough.
                foreach (Guid uuid in args.Advertisement.ServiceUuids)
                {
                    if (uuid == UUID_PRINTER_SERV)
                    {
                        is_found = true;
                    }
                }

                if (is_found == true)
                {
                    // Opens a device object for every matching advertisement. Each path below that
                    // does not keep it disposes it.
                    BluetoothLEDevice device = await BluetoothLEDevice.FromBluetoothAddressAsync(args.BluetoothAddress);

                    if (device != null)
                    {
                        /* 同じプリンタのアドバタイズが続けて届いても、接続するのは最初の 1 件だけ */
                        if (device.Name == DeviceName && Interlocked.CompareExchange(ref connect_device, device, null) == null)
                        {
                            try
                            {
                                DebugData.DebugOut(1, "Service Find！");

                                // Stopping here is also what lets open's wait loop exit early.
                                advWatcher.Stop();

                                // The CompareExchange above has already stored device when this
                                // line runs, so the field keeps the same reference.
                                connect_device = device;

                                // Only Services[0] is used later, even if several instances of the
                                // service are returned.
                                GattDeviceServicesResult services = await device.GetGattServicesForUuidAsync(UUID_PRINTER_SERV);

                                is_found = false;
                                if (services != null)
                                {
                                    if (services.Services != null)
                                    {
                                        if (services.Services.Count > 0)
                                        {
                                            is_found = true;
                                        }
                                    }
                                }

                                // Resetting connect_device to null lets a later advertisement
                                // claim the device again.
                                if (is_found == false)
                                {
                                    device.Dispose();
                                    connect_device = null;
                                    return;
                                }

                                connect_services = services;

                                DebugData.DebugOut(0, "chk ---- 0.1");
                                // The four lookups run one after another on the same service
                                // instance.
                                GattCharacteristicsResult PrinterReadChar = await services.Services[0].GetCharacteristicsForUuidAsync(UUID_PRINTER_READ);
                                GattCharacteristicsResult PrinterWriteChar = await services.Services[0].GetCharacteristicsForUuidAsync(UUID_PRINTER_WRITE);
                                GattCharacteristicsResult PowerReadChar = await services.Services[0].GetCharacteristicsForUuidAsync(UUID_POWER_READ);
                                GattCharacteristicsResult PowerWriteChar = await services.Services[0].GetCharacteristicsForUuidAsync(UUID_POWER_WRITE);
                                DebugData.DebugOut(0, "chk ---- 0.2");

                                // Only null results are rejected here. A result with a failed
                                // status passes this check. For the read characteristics the
                                // Status tests below handle that case, and for the write ones
                                // check_initialize and the send methods test
                                // Characteristics.Count.
                                if (PrinterWriteChar == null || PowerWriteChar == null || PrinterReadChar == null || PowerReadChar == null)
                                {
                                    for (int j = 0; j < connect_services.Services.Count; j++)
                                    {
                                        connect_services.Services[j].Dispose();
                                    }
                                    connect_services = null;
                                    device.Dispose();
                                    connect_device = null;

                                    return;
                                }

                                CharPrinterWrite = PrinterWriteChar;
                                CharPowerWrite = PowerWriteChar;

                                DebugData.DebugOut(0, "chk ---- 1");
                                // If the lookup status is not Success, this whole block is
                                // skipped. Setup still goes on and sets INIT_FLG, but no printer
                                // notifications will arrive, so read_printer keeps returning 0.
                                if (PrinterReadChar.Status == GattCommunicationStatus.Success)
                                {
                                    // First() throws on an empty sequence. That exception goes to
                                    // the catch below instead of the else branch.
                                    GattCharacteristic prchar = PrinterReadChar.Characteristics.First();
                                    if (prchar != null)
                                    {
                                        PrinterReadResult = await prchar.ReadValueAsync();
                                    }
                                    else
                                    {
                                        for (int j = 0; j < connect_services.Services.Count; j++)
                                        {
                                            connect_services.Services[j].Dispose();
                                        }
                                        connect_services = null;
                                        device.Dispose();
                                        connect_device = null;

                                        return;
                                    }

                                    // Writing Notify to the client configuration descriptor turns
                                    // on notifications. The handler is attached only if that write
                                    // succeeds. If it fails, the connection still completes and
                                    // the printer buffer just stays empty.
                                    if (await prchar.WriteClientCharacteristicConfigurationDescriptorAsync(GattClientCharacteristicConfigurationDescriptorValue.Notify)
                                        == GattCommunicationStatus.Success)
                                    {
                                        prchar.ValueChanged += Changed_data_printer;
                                    }
                                    prchar = null;
                                }
                                DebugData.DebugOut(0, "chk ---- 2");
                                // Same steps as for the printer read characteristic.
                                // PowerReadResult set here becomes read_power's fallback value.
                                if (PowerReadChar.Status == GattCommunicationStatus.Success)
                                {
                                    GattCharacteristic pechar = PowerReadChar.Characteristics.First();
                                    if (pechar != null)
                                    {
                                        PowerReadResult = await pechar.ReadValueAsync();
                                    }
                                    else
                                    {
                                        for (int j = 0; j < connect_services.Services.Count; j++)
                                        {
                                            connect_services.Services[j].Dispose();
                                        }
                                        connect_services = null;
                                        device.Dispose();
                                        connect_device = null;

                                        return;
                                    }

                                    if (await pechar.WriteClientCharacteristicConfigurationDescriptorAsync(GattClientCharacteristicConfigurationDescriptorValue.Notify)
                                        == GattCommunicationStatus.Success)
                                    {
                                        pechar.ValueChanged += Changed_data_power;
                                    }
                                    pechar = null;
                                }

                                DebugData.DebugOut(0, "chk ---- 3");

                                // Set only after every field above is assigned, so methods gated
                                // on INIT_FLG never see a half-built connection.
                                INIT_FLG = true;

                                services = null;
                                PrinterReadChar = null;
                                PowerReadChar = null;
                                PrinterWriteChar = null;
                                PowerWriteChar = null;
                            }
                            catch (Exception e)
                            {
                                // The message is logged and the device disposed. INIT_FLG stays
                                // false, so the instance reports not ready.
                                DebugData.DebugOut(2, "Exception..." + e.Message + ")");
                                device.Dispose();
                            }
                        }
                        else
                        {
                            // Reached when the name differs or another advertisement already
                            // claimed connect_device. The extra device object is released.
                            device.Dispose();
                        }
                    }
                }
            }

            return;
        }

        /// <summary>
        /// Stricter than check: it also requires both write results and at least one characteristic
        /// in each. Each failure logs a different step number, so the log shows which condition
        /// failed.
        /// </summary>
        public bool check_initialize()
        {
            if (!INIT_FLG)
            {
                DebugData.DebugOut(1, "check_initialize ---- 1");
                return false;
            }
            if (CharPrinterWrite == null)
            {
                DebugData.DebugOut(1, "check_initialize ---- 2");
                return false;
            }
            if (CharPowerWrite == null)
            {
                DebugData.DebugOut(1, "check_initialize ---- 3");
                return false;
            }
            if (CharPrinterWrite.Characteristics.Count == 0)
            {
                DebugData.DebugOut(1, "check_initialize ---- 4");
                return false;
            }
            if (CharPowerWrite.Characteristics.Count == 0)
            {
                DebugData.DebugOut(1, "check_initialize ---- 5");
                return false;
            }
            DebugData.DebugOut(1, "check_initialize ---- OK");
            return true;
        }

        /// <summary>
        /// Sends one buffer and blocks the calling thread until WriteValueAsync completes, which
        /// keeps chunks from write_printer in order. It does nothing when not initialized. Any
        /// exception, including a null data, is caught and only logged, so the caller gets no
        /// failure signal.
        /// </summary>
        public void send_data_byte_printer(byte[] data)
        {
            try
            {
                if (INIT_FLG)
                {
                    DebugData.DebugOut(0, "send_data_byte_printer data size = " + data.Length.ToString());
                    if (CharPrinterWrite != null)
                    {
                        if (CharPrinterWrite.Characteristics.Count > 0)
                        {
                            /* 書き込みが終わるまで待ち、チャンクを順に送る */
                            CharPrinterWrite.Characteristics[0].WriteValueAsync
                                (data.AsBuffer(), GattWriteOption.WriteWithoutResponse).GetAwaiter().GetResult();
                        }
                        else
                        {
                            DebugData.DebugOut(0, "send_data_byte_printer -- NG1");
                        }
                    }
                    else
                    {
                        DebugData.DebugOut(0, "send_data_byte_printer -- NG2");
                    }
                }
            }
            catch
            {
                DebugData.DebugOut(0, "send_data_byte_printer -- exception");
            }

            return;
        }

        /// <summary>
        /// Power-channel twin of send_data_byte_printer. It blocks on each write, logs instead of
        /// throwing, and skips silently when not initialized.
        /// </summary>
        public void send_data_byte_power(byte[] data)
        {
            try
            {
                if (INIT_FLG)
                {
                    DebugData.DebugOut(0, "send_data_byte_power data size = " + data.Length.ToString());
                    if (CharPowerWrite != null)
                    {
                        if (CharPowerWrite.Characteristics.Count > 0)
                        {
                            /* 書き込みが終わるまで待ち、チャンクを順に送る */
                            CharPowerWrite.Characteristics[0].WriteValueAsync
                                (data.AsBuffer(), GattWriteOption.WriteWithoutResponse).GetAwaiter().GetResult();
                        }
                        else
                        {
                            DebugData.DebugOut(0, "send_data_byte_power -- NG1");
                        }
                    }
                    else
                    {
                        DebugData.DebugOut(0, "send_data_byte_power -- NG2");
                    }
                }
            }
            catch
            {
                DebugData.DebugOut(0, "send_data_byte_power -- exception");
            }

            return;
        }

        /// <summary>
        /// Sends data in 20-byte slices in order, then pauses BLE_DELAY ms. For example, 45 bytes
        /// go out as 20, 20 and 5. An empty array sends nothing but still pauses. A null array
        /// throws here, outside any try.
        /// </summary>
        public void write_printer(byte[] data)
        {
            if (INIT_FLG)
            {
                DebugData.DebugOut(0, "Write_printer1 start");


                int data_count = 0;

                while (data_count < data.Length) 
                {
                    byte[] tmp_buffer;
                    int diff = data.Length - data_count;
                    // Only the final slice can be shorter than 20 bytes, and it always ends the
                    // loop.
                    if(diff < 20)
                    {
                        tmp_buffer = new byte[diff];
                        for(int j = 0; j < diff; j++)
                        {
                            tmp_buffer[j] = data[data_count + j];
                        }
                        send_data_byte_printer(tmp_buffer);
                        data_count += diff;
                    }
                    else
                    {
                        tmp_buffer = new byte[20];
                        for(int j = 0; j < 20; j++) 
                        {
                            tmp_buffer[j] = data[data_count + j];
                        }
                        send_data_byte_printer(tmp_buffer);
                        data_count += 20;
                    }
                }
                System.Threading.Thread.Sleep(BLE_DELAY);

                DebugData.DebugOut(0, "Write_printer1 end");
            }
        }

        /// <summary>
        /// Copies data[off .. off+length) into a new array, then chunks it like write_printer. For
        /// example, off 10 and length 25 send 20 bytes then 5. A range past the end of data throws
        /// IndexOutOfRangeException, which is not caught here. Start and end are logged even when
        /// not initialized.
        /// </summary>
        public void write_printer(byte[] data, int off, int length)
        {
            DebugData.DebugOut(0, "Write_printer2 start");

            if (INIT_FLG)
            {
                byte[] tmp_data = new byte[length];
                for (int j = 0; j < length; j++)
                {
                    tmp_data[j] = data[off + j];
                }

                int data_count = 0;

                while (data_count < tmp_data.Length)
                {
                    byte[] tmp_buffer;
                    int diff = tmp_data.Length - data_count;
                    if (diff < 20)
                    {
                        tmp_buffer = new byte[diff];
                        for (int j = 0; j < diff; j++)
                        {
                            tmp_buffer[j] = tmp_data[data_count + j];
                        }
                        send_data_byte_printer(tmp_buffer);
                        data_count += diff;
                    }
                    else
                    {
                        tmp_buffer = new byte[20];
                        for (int j = 0; j < 20; j++)
                        {
                            tmp_buffer[j] = tmp_data[data_count + j];
                        }
                        send_data_byte_printer(tmp_buffer);
                        data_count += 20;
                    }
                }
                System.Threading.Thread.Sleep(BLE_DELAY);
            }

            DebugData.DebugOut(0, "Write_printer2 end");
        }

        /// <summary>
        /// Same 20-byte chunking as write_printer, but on the power characteristic through
        /// send_data_byte_power, followed by a BLE_DELAY pause.
        /// </summary>
        public void write_power(byte[] data)
        {
            DebugData.DebugOut(0, "Write_power1 start");
            if (INIT_FLG)
            {
                int data_count = 0;

                while (data_count < data.Length)
                {
                    byte[] tmp_buffer;
                    int diff = data.Length - data_count;
                    if (diff < 20)
                    {
                        tmp_buffer = new byte[diff];
                        for (int j = 0; j < diff; j++)
                        {
                            tmp_buffer[j] = data[data_count + j];
                        }
                        send_data_byte_power(tmp_buffer);
                        data_count += diff;
                    }
                    else
                    {
                        tmp_buffer = new byte[20];
                        for (int j = 0; j < 20; j++)
                        {
                            tmp_buffer[j] = data[data_count + j];
                        }
                        send_data_byte_power(tmp_buffer);
                        data_count += 20;
                    }
                }
                System.Threading.Thread.Sleep(BLE_DELAY);
            }

            DebugData.DebugOut(0, "Write_power1 end");
        }

        /// <summary>
        /// Offset and length form of write_power. It copies the range first, so an out-of-range
        /// slice throws before any chunk is sent.
        /// </summary>
        public void write_power(byte[] data, int off, int length)
        {
            DebugData.DebugOut(0, "Write_power2 start");

            if (INIT_FLG)
            {
                byte[] tmp_data = new byte[length];
                for (int j = 0; j < length; j++)
                {
                    tmp_data[j] = data[off + j];
                }

                int data_count = 0;

                while (data_count < tmp_data.Length)
                {
                    byte[] tmp_buffer;
                    int diff = tmp_data.Length - data_count;
                    if (diff < 20)
                    {
                        tmp_buffer = new byte[diff];
                        for (int j = 0; j < diff; j++)
                        {
                            tmp_buffer[j] = tmp_data[data_count + j];
                        }
                        send_data_byte_power(tmp_buffer);
                        data_count += diff;
                    }
                    else
                    {
                        tmp_buffer = new byte[20];
                        for (int j = 0; j < 20; j++)
                        {
                            tmp_buffer[j] = tmp_data[data_count + j];
                        }
                        send_data_byte_power(tmp_buffer);
                        data_count += 20;
                    }
                }
                System.Threading.Thread.Sleep(BLE_DELAY);
            }

            DebugData.DebugOut(0, "Write_power2 end");
        }

        /// <summary>
        /// Waits BLE_DELAY ms for notifications to arrive, then takes up to data.Length bytes from
        /// the front of the buffer. For example, with 30 bytes buffered and a 20-byte array, it
        /// returns 20 and leaves 10. Returns 0 when nothing is buffered or not initialized.
        /// </summary>
        public int read_printer(ref byte[] data)
        {
            int j;
            int rc = 0;

            DebugData.DebugOut(0, "Read_printer1 start");
            if (INIT_FLG)
            {
                System.Threading.Thread.Sleep(BLE_DELAY);

                if (read_count_printer > 0)
                {
                    int get_length;

                    if (read_count_printer > data.Length)
                    {
                        get_length = data.Length;
                    }
                    else
                    {
                        get_length = read_count_printer;
                    }
                    rc = get_length;
                    for(j = 0; j < get_length; j++)
                    {
                        data[j] = read_buffer_printer[j];
                    }
                    // Takes the same lock as Changed_data_printer, so the shift and the count
                    // change cannot interleave with a notification append.
                    lock (read_buffer_printer)
                    {
                        /* 読み残しを先頭へ詰める */
                        for (j = get_length; j < read_count_printer; j++)
                        {
                            // Moves the unread tail to index 0. In the 30/20 example, bytes 20..29
                            // move to 0..9 and the count becomes 10.
                            read_buffer_printer[j - get_length] = read_buffer_printer[j];
                        }
                        read_count_printer -= get_length;
                    }
                }
            }

            DebugData.DebugOut(0, "Read_printer1 end");

            return rc;
        }

        /// <summary>
        /// The amount taken is bounded by length, not by the space left in data after off. The
        /// caller must make sure off + length fits in data.
        /// </summary>
        public int read_printer(ref byte[] data, int off, int length)
        {
            int j;
            int rc = 0;

            DebugData.DebugOut(0, "Read_printer2 start");
            if (INIT_FLG)
            {
                System.Threading.Thread.Sleep(BLE_DELAY);
                if (read_count_printer > 0)
                {
                    int get_length;

                    if (read_count_printer > length)
                    {
                        get_length = length;
                    }
                    else
                    {
                        get_length = read_count_printer;
                    }
                    rc = get_length;
                    for (j = 0; j < get_length; j++)
                    {
                        data[off + j] = read_buffer_printer[j];
                    }
                    lock (read_buffer_printer)
                    {
                        /* 読み残しを先頭へ詰める */
                        for (j = get_length; j < read_count_printer; j++)
                        {
                            read_buffer_printer[j - get_length] = read_buffer_printer[j];
                        }
                        read_count_printer -= get_length;
                    }
                }
            }

            DebugData.DebugOut(0, "Read_printer2 end");

            return rc;
        }

        /// <summary>
        /// Returns the latest notified power byte in data[0] if it is nonzero. Otherwise it returns
        /// the whole connect-time value. Returns 0 when neither is available or not initialized.
        /// </summary>
        public int  read_power(ref byte[] data)
        {
            int rc = 0;

            DebugData.DebugOut(0, "Read_power1 start");

            if (INIT_FLG)
            {
                if (event_power_port != 0x00)
                {
                    data[0] = event_power_port;
                    // Returns at once, skipping the BLE_DELAY pause and the end log.
                    return 1;
                }
                else if (PowerReadResult != null)
                {
                    System.Threading.Thread.Sleep(BLE_DELAY);

                    // Because data is passed by ref, the caller's variable now points at a new
                    // array sized to the value, not at the array it passed in.
                    data = new byte[PowerReadResult.Value.Length];
                    DataReader.FromBuffer(PowerReadResult.Value).ReadBytes(data);

                    rc = data.Length;
                }
            }

            DebugData.DebugOut(0, "Read_power1 end");


            return rc;
        }

        /// <summary>
        /// Same order of choice as read_power, but it copies into data at offset. At most length
        /// bytes are copied, yet the full value length is returned. For example, an 8-byte value
        /// with length 4 copies 4 bytes and returns 8.
        /// </summary>
        public int read_power(ref byte[] data, int offset, int length)
        {
            int j;
            int rc = 0;

            DebugData.DebugOut(0, "Read_power2 start");
            if (INIT_FLG)
            {
                if (event_power_port != 0x00)
                {
                    data[offset] = event_power_port;
                    return 1;
                }
                else if (PowerReadResult != null)
                {
                    System.Threading.Thread.Sleep(BLE_DELAY);

                    byte[] tmp_data = new byte[PowerReadResult.Value.Length];
                    DataReader.FromBuffer(PowerReadResult.Value).ReadBytes(tmp_data);
                    rc = tmp_data.Length;

                    int get_length;
                    if(rc > length)
                    {
                        get_length = length;
                    }
                    else
                    {
                        get_length = rc;
                    }
                    for (j = 0; j < get_length; j++)
                    {
                        data[offset + j] = tmp_data[j];
                    }
                }
            }

            DebugData.DebugOut(0, "Read_power2 end");

            return rc;
        }

        /// <summary>
        /// Appends each notified byte at read_count_printer under the buffer lock. When the count
        /// reaches 2048 it goes back to 0, so later bytes are written from index 0 again and the
        /// bytes before them are no longer counted.
        /// </summary>
        public void Changed_data_printer(GattCharacteristic sender, GattValueChangedEventArgs eventArgs)
        {
            int j;
            DebugData.DebugOut(0, "Changed_data_printer start");

            byte[] data = new byte[eventArgs.CharacteristicValue.Length];
            DataReader.FromBuffer(eventArgs.CharacteristicValue).ReadBytes(data);

            lock (read_buffer_printer)
            {
                for (j = 0; j < data.Length; j++)
                {
                    read_buffer_printer[read_count_printer] = data[j];
                    read_count_printer++;
                    if(read_count_printer >= read_buffer_printer.Length)
                    {
                        read_count_printer = 0;
                    }
                }
            }

            DebugData.DebugOut(0, "Changed_data_printer end");
        }

        /// <summary>
        /// Logs every byte in hex and keeps only the last one in event_power_port. An empty
        /// notification value would index -1 and throw.
        /// </summary>
        public void Changed_data_power(GattCharacteristic sender, GattValueChangedEventArgs eventArgs)
        {
            DebugData.DebugOut(0, "Changed_data_power start");

            byte[] data = new byte[eventArgs.CharacteristicValue.Length];
            DataReader.FromBuffer(eventArgs.CharacteristicValue).ReadBytes(data);
            for (int j = 0; j < data.Length; j++)
            {
                DebugData.DebugOut(0, "data[" + j.ToString() + "] = " + data[j].ToString("X2"));
            }

            // A last byte of 0x00 is stored too. read_power then treats it as no event and falls
            // back to PowerReadResult.
            event_power_port = data[data.Length - 1];

            DebugData.DebugOut(0, "Changed_data_power end");
        }
    }
}
