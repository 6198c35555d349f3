using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AutoKittingToolSM4
{
    /* メインウィンドウのボタンから、スタンドインのプリンタに対して実行する */
    public class Form1Tests : IDisposable
    {
        private Form1 form;

        /* init.txt (BT名 4桁、探索 300ms、ログ有効) と printers.txt だけの作業フォルダ */
        private static void Folder(int printer_type, int japanese, int serial_end, int power_check, string printers)
        {
            // Form1 uses relative file names, so switching the current directory to a new
            // GUID-named folder gives each test its own init, setting and log files.
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            Directory.SetCurrentDirectory(dir);
            Init(printer_type, japanese, serial_end, power_check);
            File.WriteAllText(StandInPrinter.PRINTERS_FILE_NAME, printers);
        }

        private static void Init(int printer_type, int japanese, int serial_end, int power_check)
        {
            // The lines follow InitFileRead's order: printer type, country, log enabled, first
            // serial 1, last serial, BT name digits 4, discovery 300, discovery check 300, delay
            // 100, power check option.
            File.WriteAllText(define.INIT_FILE_NAME, printer_type + "\n" + japanese + "\n1\n1\n" + serial_end + "\n4\n300\n300\n100\n" + power_check + "\n");
        }

        private void Open(string lang)
        {
            // SelectLang is set before global.Initialize, and the first test shows the button
            // texts follow it. Show raises Load, which reads the init file and loads the setting
            // files as at start-up.
            global.SelectLang = lang;
            global.Initialize();
            form = new Form1();
            form.Show();
        }

        private Button Button(string name)
        {
            // Searches only the form's direct children, which is where the designer adds the
            // buttons.
            return (Button)form.Controls.Find(name, false)[0];
        }

        /* ログを空行区切りの項目に分ける */
        private static string[] Entries(string file)
        {
            // Line ends are normalised to \n first, so splitting on an empty line works whichever
            // line end the log writer used.
            return File.ReadAllText(file).Replace("\r\n", "\n").Trim().Split(new string[] { "\n\n" }, StringSplitOptions.None);
        }

        public void Dispose()
        {
            // xUnit makes a new instance for each test, so this disposes the form the test opened
            // last. Tests that open a second form dispose the first one themselves.
            form?.Dispose();
        }

        [Fact]
        public void Start_ShowsItsTextsInEnglishAndInJapanese()
        {
            Folder(define.PRINTER_SM4_21, 1, 1, 0, "");
            Open("en-US");
            Assert.Contains(define.VERSION, form.Text);
            Assert.Equal("KITTING START", Button("button7").Text);
            Assert.Equal("CHECK START", Button("button1").Text);
            form.Dispose();

            Open("ja-JP");
            Assert.Equal("キッティング開始", Button("button7").Text);
            Assert.Equal("チェック開始", Button("button1").Text);
        }

        [Fact]
        public void Settings_DefaultsForTypeAndCountryAreWrittenAndRead()
        {
            // Zeroed first so the final check proves the load copied the defaults in, rather than
            // an earlier test having left them there.
            global.memory_setting = new byte[define.MEMORY_SETTING_FILE_LENGTH];
            // Type SM4-31 with country 0 makes SettingFileDefault select DEFAULT_31US_MEM.
            Folder(define.PRINTER_SM4_31, 0, 1, 0, "");
            Open("en-US");

            Assert.Equal(global.DEFAULT_31US_MEM, File.ReadAllBytes(define.MEMORY_SETTING_FILE_NAME));
            Assert.Equal(global.DEFAULT_31US_MEM, global.memory_setting);
            Assert.Equal(new string[] { global.DEFAULT_IPADDRESS, global.DEFAULT_SUBNETMASK, global.DEFAULT_GATEWAY, global.DEFAULT_DHCP,
                                        global.DEFAULT_PORT, global.DEFAULT_CONNECT_MODE, global.DEFAULT_CHANNEL, global.DEFAULT_REGION,
                                        global.DEFAULT_REGION, global.DEFAULT_SSID, global.DEFAULT_POWER, global.DEFAULT_ENCRYPT,
                                        global.DEFAULT_PASSWORD, global.DEFAULT_DIRECT_IP, global.DEFAULT_DIRECT_PORT,
                                        global.DEFAULT_DIRECT_SSID, global.DEFAULT_DIRECT_PASSWORD },
                         File.ReadAllLines(define.WIFI_SETTING_FILE_NAME));
        }

        [Fact]
        public void Settings_UnreadableOrWrongLengthFileIsRefusedAndSettingsKept()
        {
            Folder(define.PRINTER_SM4_21, 1, 1, 0, "");
            Open("en-US");
            byte[] memory = (byte[])global.memory_setting.Clone();
            // These files are one byte short and one byte long of a valid memory file, and both
            // must give the data error. Missing files, memory or WiFi, give the read error
            // instead.
            File.WriteAllBytes("short.dat", new byte[define.MEMORY_SETTING_FILE_LENGTH - 1]);
            File.WriteAllBytes("long.dat", new byte[define.MEMORY_SETTING_FILE_LENGTH + 1]);

            Assert.Equal(global.MESSAGE_DATAERR_STRING, form.SettingRead("short.dat", false));
            Assert.Equal(global.MESSAGE_DATAERR_STRING, form.SettingRead("long.dat", false));
            Assert.Equal(global.MESSAGE_FILEREADERR_STRING, form.SettingRead("none.dat", false));
            Assert.Equal(global.MESSAGE_FILEREADERR_STRING, form.SettingRead("none.txt", true));
            // The snapshot equals the JP SM4-21 default, which shows the load worked, and it stays
            // unchanged after every refused read.
            Assert.Equal(global.DEFAULT_21JP_MEM, memory);
            Assert.Equal(memory, global.memory_setting);
            Assert.Equal(global.DEFAULT_SSID, global.wifi_setting_str[define.pos_SSID]);
        }

        [Fact]
        public void Kitting_WritesSettingsFilesIntoPresentPrinterAndLogsAbsentOne()
        {
            // Serials run 1 to 2 with only the first printer listed. The second gives a connect
            // error, so the log holds three entries: before kitting, after kitting, and the error.
            Folder(define.PRINTER_SM4_21, 1, 2, 0, "SM4-21_0001 1 1\n");
            File.WriteAllBytes(define.MEMORY_SETTING_FILE_NAME, new byte[] { 0x02, 0x32, 0x1a, 0x05, 0, 0, 0x01, 0, 0, 0, 0x1e, 0x21, 0x04 });
            File.WriteAllText(define.WIFI_SETTING_FILE_NAME, "C0A80164\nFFFFFF00\nC0A80101\nS\n238C\n0\n06\n3\n3\nkitting-ssid\n0\n\nkitting-pass\nC0A87B7B\n238C\nwww\nabc\n");
            Open("en-US");
            Button("button7").PerformClick();

            string[] log = Entries(define.LOG_FILE_NAME);
            Assert.Equal(3, log.Length);
            Assert.Contains("BATTERY 50% - 74%\nPre-kitting information.\nBT NAME = [SM4-21_0001]", log[0]);
            Assert.Contains("PAPER FEED        = OFF", log[0]);
            Assert.Contains("WLAN SSID         = STANDIN", log[0]);
            Assert.Contains("Post-kitting information.\nBT NAME = [SM4-21_0001]", log[1]);
            Assert.Contains("PAPER FEED        = ON", log[1]);
            Assert.Contains("PAPER FEED VALUE  = 5", log[1]);
            Assert.Contains("CHARACTER TABLE   = PC850", log[1]);
            Assert.Contains("ACT. FOR DRIVER   = VALID", log[1]);
            Assert.Contains("AUTO OFF TIME     = 2min", log[1]);
            Assert.Contains("STANDBY TIME      = 30sec", log[1]);
            Assert.Contains("ENABLE USB        = ENABLE", log[1]);
            Assert.Contains("WLAN IP ADDRESS   = 192.168.1.100", log[1]);
            Assert.Contains("WLAN SSID         = kitting-ssid", log[1]);
            Assert.Contains("WLAN PASSWORD     = kitting-pass", log[1]);
            Assert.EndsWith("BT NAME = [SM4-21_0002]\nBLE CONNECT ERROR", log[2]);
            Assert.Equal(global.BUTTON7_START, Button("button7").Text);
        }

        [Fact]
        public void Kitting_PrinterThatIsOffIsReadErrorUnlessPowerCheckOptionSwitchesIt()
        {
            // Without the power check option, the printer that is off answers no command, so only
            // the read error is logged.
            Folder(define.PRINTER_SM4_21, 1, 1, 0, "SM4-21_0001 0 0\n");
            Open("en-US");
            Button("button7").PerformClick();
            string[] log = Entries(define.LOG_FILE_NAME);
            Assert.Single(log);
            Assert.EndsWith("BT NAME = [SM4-21_0001]\nBLE READ ERROR", log[0]);
            form.Dispose();

            File.Delete(define.LOG_FILE_NAME);
            Init(define.PRINTER_SM4_21, 1, 1, 1);
            Open("en-US");
            Button("button7").PerformClick();
            log = Entries(define.LOG_FILE_NAME);
            Assert.Equal(2, log.Length);
            Assert.Contains("Pre-kitting information.", log[0]);
            Assert.Contains("Post-kitting information.", log[1]);
            Assert.Contains("CHARACTER TABLE   = KATAKANA", log[1]);
            Assert.False(StandInPrinter.InRange()[0].Power);
        }

        /* 応答をバッファより小さく分けて読むと、続きが順に読める */
        [Fact]
        public void Kitting_AnswerReadInPiecesComesInOrder()
        {
            Folder(define.PRINTER_SM4_21, 1, 1, 0, "SM4-21_0001 1 0\n");
            // Uses BlePrintModule directly, without the form, to see how read_printer hands out
            // one answer in pieces.
            BlePrintModule ble = new BlePrintModule();
            ble.open("SM4-21_0001", 300);
            for (int i = 0; i < 30 && !ble.check(); i++)
            {
                System.Threading.Thread.Sleep(100);
            }
            ble.write_printer(global.wifi_read_cmd);
            byte[] head = new byte[8];
            byte[] rest = new byte[12];

            // The first 8 bytes fill head. The next call writes the following 8 into rest starting
            // at index 2, so the answer continues where the first read stopped.
            Assert.Equal(8, ble.read_printer(ref head));
            Assert.Equal(8, ble.read_printer(ref rest, 2, 8));
            Assert.Equal("C0A80A0A", System.Text.Encoding.ASCII.GetString(head));
            Assert.Equal(",FFFFFF0", System.Text.Encoding.ASCII.GetString(rest, 2, 8));
        }

        [Fact]
        public void PowerCheck_WritesOnOffAndConnectErrorInSerialOrder()
        {
            // Serials 1 to 3: the first printer is on, the second is off and the third is absent,
            // giving ON, OFF and a connect error in serial order.
            Folder(define.PRINTER_SM4_21, 1, 3, 0, "SM4-21_0001 1 0\nSM4-21_0002 0 3\n");
            Open("en-US");
            Button("button1").PerformClick();

            string[] power = Entries(define.POWER_CHECK_NAME);
            Assert.Equal(3, power.Length);
            Assert.EndsWith("BT NAME = [SM4-21_0001]\nPRINTER POWER = ON", power[0]);
            Assert.EndsWith("BT NAME = [SM4-21_0002]\nPRINTER POWER = OFF", power[1]);
            Assert.EndsWith("BT NAME = [SM4-21_0003]\nBLE CONNECT ERROR", power[2]);
            Assert.Equal(global.BUTTON1_START, Button("button1").Text);
        }
    }
}
