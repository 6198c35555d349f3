/* Stand-in: the SII SM4-21 / SM4-31 printers in range, behind the Bluetooth LE stand-in (WindowsRuntimeBle.cs).
   They are listed in printers.txt in the working folder, one a line: BT name, power 1/0, battery level 0-3.
   Each keeps its 13-byte memory image, WiFi record and power state in memory and answers the printer
   commands of ../shared/design.md ("The wire"). A printer that is off answers no printer command. */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Windows.Devices.Bluetooth.GenericAttributeProfile;

namespace AutoKittingToolSM4
{
    class StandInPrinter
    {
        public const string PRINTERS_FILE_NAME = "printers.txt";

        internal static readonly Guid UUID_SERVICE = new Guid("D839FC3C-84DD-4C36-9126-187B07255280");
        internal static readonly Guid UUID_PRINTER_READ = new Guid("1F6B14C9-97FA-4F1E-AAA6-7E152FDD04F4");
        internal static readonly Guid UUID_PRINTER_WRITE = new Guid("B378DB85-4EC3-4DAA-828E-1B99607BD6A0");
        internal static readonly Guid UUID_POWER_READ = new Guid("22FFC547-1BEF-48E2-AA87-B87E23AC0BBD");
        internal static readonly Guid UUID_POWER_WRITE = new Guid("F953144B-E33A-4079-B202-E3D7C1F3DBB0");
        internal static readonly Guid[] UUID_CHARACTERISTICS = { UUID_PRINTER_READ, UUID_PRINTER_WRITE, UUID_POWER_READ, UUID_POWER_WRITE };

        /* メモリスイッチ番号 n と、13バイトのメモリイメージ内の位置と長さ */
        private static readonly byte[] SWITCH_NUMBER = { 0x00, 0x08, 0x0C, 0x0B, 0x0E, 0x0F, 0x10 };
        private static readonly int[] SWITCH_OFFSET = { 0, 6, 7, 8, 10, 11, 12 };
        private static readonly int[] SWITCH_LENGTH = { define.MEMSW_DATA_LENGTH, 1, 1, 2, 1, 1, 1 };

        private static string printers_text;
        private static List<StandInPrinter> printers = new List<StandInPrinter>();

        public string Name;
        public bool Power;
        private int battery;
        public byte[] Memory = new byte[define.MEMORY_SETTING_FILE_LENGTH];
        public string Wifi = "C0A80A0A,FFFFFF00,C0A80A01,S,2391,0,0B,1,STANDIN,1,3,,standin-pass,C0A80B0B,2392,STANDIN-DIRECT,direct-pass";
        private List<byte> received = new List<byte>();
        private Dictionary<Guid, GattCharacteristic> notify = new Dictionary<Guid, GattCharacteristic>();

        /* printers.txt が変わったときだけ読み直す (それまでの状態は保たれる) */
        internal static List<StandInPrinter> InRange()
        {
            lock (printers)
            {
                string text = File.Exists(PRINTERS_FILE_NAME) ? File.ReadAllText(PRINTERS_FILE_NAME) : "";
                if (text != printers_text)
                {
                    printers_text = text;
                    printers.Clear();
                    foreach (string line in text.Split('\n'))
                    {
                        string[] item = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                        if (item.Length == 3)
                        {
                            StandInPrinter printer = new StandInPrinter();
                            printer.Name = item[0];
                            printer.Power = (item[1] == "1");
                            printer.battery = int.Parse(item[2]);
                            printers.Add(printer);
                        }
                    }
                }
                return new List<StandInPrinter>(printers);
            }
        }

        internal void Subscribe(Guid uuid, GattCharacteristic characteristic)
        {
            notify[uuid] = characteristic;
        }

        internal byte[] Read(Guid uuid)
        {
            if (uuid == UUID_POWER_READ)
            {
                return new byte[] { (byte)(Power ? 0x31 : 0x30) };
            }
            return new byte[0];
        }

        internal void Write(Guid uuid, byte[] data)
        {
            if (uuid == UUID_POWER_WRITE)
            {
                byte value = data[data.Length - 1];
                if (value == 0x31 || value == 0x30)
                {
                    Power = (value == 0x31);
                    Answer(UUID_POWER_READ, new byte[] { value });
                }
            }
            else if (uuid == UUID_PRINTER_WRITE && Power)
            {
                received.AddRange(data);
                int used = 1;
                while (received.Count > 0 && used > 0)
                {
                    used = Command(received.ToArray());
                    received.RemoveRange(0, used);
                }
            }
        }

        /* 先頭のコマンドを処理する 戻り値:使ったバイト数 (0:続きを待つ) */
        private int Command(byte[] b)
        {
            if (b[0] == 0x12 && b.Length >= 3 && (b[1] == 0x52 || b[1] == 0x4B))
            {
                int i = Array.IndexOf(SWITCH_NUMBER, b[2]);
                if (i < 0)
                {
                    return 1;
                }
                if (b[1] == 0x52)
                {
                    byte[] answer = new byte[SWITCH_LENGTH[i]];
                    Array.Copy(Memory, SWITCH_OFFSET[i], answer, 0, answer.Length);
                    Answer(UUID_PRINTER_READ, answer);
                    return 3;
                }
                if (b.Length < 3 + SWITCH_LENGTH[i])
                {
                    return 0;
                }
                Array.Copy(b, 3, Memory, SWITCH_OFFSET[i], SWITCH_LENGTH[i]);
                return 3 + SWITCH_LENGTH[i];
            }
            if (Starts(b, global.PRINTER_BATTERY_CAPACITY))
            {
                Answer(UUID_PRINTER_READ, new byte[] { (byte)(0x30 + battery) });
                return global.PRINTER_BATTERY_CAPACITY.Length;
            }
            if (Starts(b, global.wifi_read_cmd))
            {
                Answer(UUID_PRINTER_READ, Encoding.ASCII.GetBytes(Wifi + "\0"));
                return global.wifi_read_cmd.Length;
            }
            if (Starts(b, global.wifi_write_cmd))
            {
                int end = Array.IndexOf(b, (byte)0x00, global.wifi_write_cmd.Length);
                if (end < 0)
                {
                    return 0;
                }
                Wifi = Encoding.ASCII.GetString(b, global.wifi_write_cmd.Length, end - global.wifi_write_cmd.Length);
                return end + 1;
            }
            /* 初期化コマンドなど、答えのないものは読み捨て */
            return 1;
        }

        private static bool Starts(byte[] b, byte[] command)
        {
            if (b.Length < command.Length)
            {
                return false;
            }
            for (int i = 0; i < command.Length; i++)
            {
                if (b[i] != command[i])
                {
                    return false;
                }
            }
            return true;
        }

        private void Answer(Guid uuid, byte[] data)
        {
            GattCharacteristic characteristic;
            if (notify.TryGetValue(uuid, out characteristic))
            {
                characteristic.Notify(data);
            }
        }
    }
}
