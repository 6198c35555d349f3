/*
 * Runs a kitting station for SM4 printers over Bluetooth LE. On load it reads the init file into
 * global settings, creates default memory-switch and WiFi setting files when they are absent, and
 * loads them; the two "..." buttons let another setting file be chosen. The kitting button walks
 * each serial from serial_start to serial_end: it connects by BT name, reads the printer's
 * battery, memory switches and WiFi record, writes the loaded settings, reads them back and logs
 * both reads. The check button walks the same serials and only records each printer's power state.
 * All of this runs synchronously on the UI thread through one shared BlePrintModule.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace AutoKittingToolSM4
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Shared by every handler below. Each serial opens it through Connect, and every path that
        /// got past Connect closes it before the next serial, so only one printer is talked to at a
        /// time.
        /// </summary>
        private BlePrintModule ble = new BlePrintModule();

        public Form1()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Order matters here. The init file must be read first because SettingFileDefault picks
        /// its defaults from printer_type and country_japanese, and the default files must exist
        /// before SettingOpen loads them. If the init file cannot be read, the form shows an error
        /// and closes itself without touching any setting file.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            this.Text = "AutoKittingToolSM4 Ver." + define.VERSION;
            button7.Text = global.BUTTON7_START;
            button1.Text = global.BUTTON1_START;
            if (!InitFileRead())
            {
                MessageBox.Show(global.MESSAGE_INITFILEERR_STRING, global.MESSAGE_TYPE_ERROR_STRING, MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.Close();
                return;
            }
            SettingFileDefault();
            SettingOpen(textBox1, define.MEMORY_SETTING_FILE_NAME, false);
            SettingOpen(textBox2, define.WIFI_SETTING_FILE_NAME, true);
        }

        /* 初期化ファイル読み込み (1行1値、1/0 は Enable/Disable) */
        private bool InitFileRead()
        {
            // Each line of the init file holds one integer, in this fixed order: printer type,
            // country (1 = Japanese), log on/off, first serial, last serial, BT name digits,
            // discovery time, discovery check time, delay after the WiFi write, and the power
            // check option. A missing file, fewer than ten lines or a non-integer line all throw
            // and become false, and values parsed before the failing line stay in global. For the
            // flags only 1 counts as enabled; any other integer means disabled.
            try
            {
                string[] line = File.ReadAllLines(define.INIT_FILE_NAME);
                global.printer_type = int.Parse(line[0]);
                global.country_japanese = (int.Parse(line[1]) == 1);
                global.kitting_log = (int.Parse(line[2]) == 1);
                global.serial_start = int.Parse(line[3]);
                global.serial_end = int.Parse(line[4]);
                global.btname_digits = int.Parse(line[5]);
                global.discovery_time = int.Parse(line[6]);
                global.discovery_check_time = int.Parse(line[7]);
                global.delay_time = int.Parse(line[8]);
                global.power_check_option = (int.Parse(line[9]) == 1);
            }
            catch
            {
                return false;
            }
            return true;
        }

        /* デフォルト設定ファイルが無ければ、プリンタタイプと仕向けのデフォルト値で作成 */
        private void SettingFileDefault()
        {
            // Only absent files are created, so an existing file is never replaced. Any
            // printer_type other than PRINTER_SM4_31 gets the SM4-21 image, and country_japanese
            // then picks the JP or US variant.
            if (!File.Exists(define.MEMORY_SETTING_FILE_NAME))
            {
                byte[] mem = global.country_japanese ? global.DEFAULT_21JP_MEM : global.DEFAULT_21US_MEM;
                if (global.printer_type == define.PRINTER_SM4_31)
                {
                    mem = global.country_japanese ? global.DEFAULT_31JP_MEM : global.DEFAULT_31US_MEM;
                }
                FileData.SettingWriteData(define.MEMORY_SETTING_FILE_NAME, mem, define.MEMORY_SETTING_FILE_LENGTH);
            }
            // The WiFi defaults are staged into global.wifi_setting_str before
            // WifiSettingWriteData writes the file. On a first run, the in-memory WiFi settings
            // therefore already hold the defaults before the file is read back.
            if (!File.Exists(define.WIFI_SETTING_FILE_NAME))
            {
                global.wifi_setting_str[define.pos_IP] = global.DEFAULT_IPADDRESS;
                global.wifi_setting_str[define.pos_SUBNET] = global.DEFAULT_SUBNETMASK;
                global.wifi_setting_str[define.pos_GATEWAY] = global.DEFAULT_GATEWAY;
                global.wifi_setting_str[define.pos_DHCP] = global.DEFAULT_DHCP;
                global.wifi_setting_str[define.pos_PORT] = global.DEFAULT_PORT;
                global.wifi_setting_str[define.pos_MODE] = global.DEFAULT_CONNECT_MODE;
                global.wifi_setting_str[define.pos_CHANNEL] = global.DEFAULT_CHANNEL;
                global.wifi_setting_str[define.pos_REGION] = global.DEFAULT_REGION;
                global.wifi_setting_str[define.pos_SSID] = global.DEFAULT_SSID;
                global.wifi_setting_str[define.pos_POWER] = global.DEFAULT_POWER;
                global.wifi_setting_str[define.pos_ENCRYPT] = global.DEFAULT_ENCRYPT;
                global.wifi_setting_str[define.pos_PASSWORD] = global.DEFAULT_PASSWORD;
                global.wifi_setting_str[define.pos_DIRECT_IP] = global.DEFAULT_DIRECT_IP;
                global.wifi_setting_str[define.pos_DIRECT_PORT] = global.DEFAULT_DIRECT_PORT;
                global.wifi_setting_str[define.pos_DIRECT_NAME] = global.DEFAULT_DIRECT_SSID;
                global.wifi_setting_str[define.pos_DIRECT_PASSWORD] = global.DEFAULT_DIRECT_PASSWORD;
                FileData.WifiSettingWriteData(define.WIFI_SETTING_FILE_NAME);
            }
        }

        /* 設定ファイル読み込み (wifi true:WiFi設定 false:メモリスイッチ設定) 戻り値:エラーメッセージ (正常時 null) */
        internal string SettingRead(string file, bool wifi)
        {
            // WiFi files are handled entirely by FileData.WifiSettingReadData. Only its pass/fail
            // result is turned into a message here.
            if (wifi)
            {
                return FileData.WifiSettingReadData(file) ? null : global.MESSAGE_FILEREADERR_STRING;
            }
            // The buffer has room for one byte more than a valid file. An over-long file can then
            // report a size above MEMORY_SETTING_FILE_LENGTH and be refused as a data error
            // instead of being cut to fit. The tests check both a file one byte short and one byte
            // long.
            byte[] buff = new byte[define.MEMORY_SETTING_FILE_LENGTH + 1];
            int size;
            try
            {
                size = FileData.SettingReadData(file, buff, buff.Length);
            }
            catch
            {
                return global.MESSAGE_FILEREADERR_STRING;
            }
            // A negative size is treated like an exception, meaning the file could not be read.
            if (size < 0)
            {
                return global.MESSAGE_FILEREADERR_STRING;
            }
            if (size != define.MEMORY_SETTING_FILE_LENGTH)
            {
                return global.MESSAGE_DATAERR_STRING;
            }
            // global.memory_setting is replaced only after every check passes, so a refused file
            // leaves the previously loaded settings in place.
            Array.Copy(buff, global.memory_setting, define.MEMORY_SETTING_FILE_LENGTH);
            return null;
        }

        private void SettingOpen(TextBox box, string file, bool wifi)
        {
            // The text box shows the file name only when the read succeeded. After an error it
            // keeps the name of the last file that loaded.
            string message = SettingRead(file, wifi);
            if (message != null)
            {
                MessageBox.Show(message, global.MESSAGE_TYPE_ERROR_STRING, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            box.Text = file;
        }

        private void SettingSelect(TextBox box, bool wifi)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = global.FilterAllFileString;
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                SettingOpen(box, dialog.FileName, wifi);
            }
        }

        private void button2_Click(object sender, EventArgs e)
        {
            SettingSelect(textBox1, false);
        }

        private void button3_Click(object sender, EventArgs e)
        {
            SettingSelect(textBox2, true);
        }

        /* キッティング開始 */
        private void button7_Click(object sender, EventArgs e)
        {
            // Application.DoEvents lets the new button text paint before the loop below. The loop
            // runs synchronously on the UI thread, and the form stays unresponsive until every
            // serial is done.
            button7.Text = global.BUTTON7_PROC;
            Application.DoEvents();
            // Serials are inclusive at both ends. If serial_start is above serial_end, nothing
            // runs and only the button text flips. A failure on one printer is logged and the loop
            // moves on to the next serial.
            for (int serial = global.serial_start; serial <= global.serial_end; serial++)
            {
                // KittingLog reads kitting_bt_name, so it must be set before any log call for this
                // serial.
                global.kitting_bt_name = PrinterName(serial);
                if (!Connect(global.kitting_bt_name))
                {
                    // The log codes used in this loop are: 2 connect error, 4 read error, 0 the
                    // read before writing, 1 the read after writing, and 3 power not confirmed
                    // off.
                    KittingLog(2);
                    continue;
                }
                if (global.power_check_option)
                {
                    // The result of switching on is not checked. If the printer stays off, the
                    // PrinterRead below fails and the serial is logged as a read error.
                    PowerControl(0x31, define.POWER_ON_DELAY);
                }
                ble.write_printer(global.PRINTER_INIT);
                ble.write_printer(global.PRINTER_PRESENTER_INIT);
                // This first read fills the global battery, memory-switch and WiFi log values with
                // the printer's state before kitting, which KittingLog(0) then records.
                if (!PrinterRead())
                {
                    KittingLog(4);
                    ble.close();
                    continue;
                }
                KittingLog(0);
                /* メモリスイッチと WiFi 設定の書き込み (WiFi 設定は ',' 区切り、0x00 終端) */
                MemorySwitch(define.MEMSW_SET, global.memory_setting);
                // string.Join takes pos_DIRECT_PASSWORD entries starting at pos_IP. The trailing
                // NUL gives the record the same 0x00 end that ReadAnswer waits for when the record
                // is read back.
                byte[] record = Encoding.ASCII.GetBytes(string.Join(",", global.wifi_setting_str, define.pos_IP, define.pos_DIRECT_PASSWORD) + "\0");
                WriteCommand(global.wifi_write_cmd, record, 0, record.Length);
                // Thread.Sleep waits delay_time milliseconds (taken from the init file) before the
                // settings are read back. The second read is then logged as post-kitting (1) or
                // read error (4).
                Thread.Sleep(global.delay_time);
                KittingLog(PrinterRead() ? 1 : 4);
                // Switching off is checked only when the option is on. A printer that does not
                // report off within POWER_CHECK_COUNT polls is logged with code 3, but the serial
                // still ends normally.
                if (global.power_check_option && !PowerControl(0x30, define.POWER_OFF_DELAY))
                {
                    KittingLog(3);
                }
                ble.close();
            }
            button7.Text = global.BUTTON7_START;
        }

        /* 電源チェック開始 */
        private void button1_Click(object sender, EventArgs e)
        {
            // Walks the same serials as kitting, but writes results to POWER_CHECK_NAME through
            // FileData.PowerCheckOut whatever kitting_log says, and does not use kitting_bt_name.
            button1.Text = global.BUTTON1_PROC;
            Application.DoEvents();
            for (int serial = global.serial_start; serial <= global.serial_end; serial++)
            {
                string name = PrinterName(serial);
                if (!Connect(name))
                {
                    FileData.PowerCheckOut(define.POWER_CHECK_NAME, name, 2);
                    continue;
                }
                /* 電源の状態が読めなければ接続エラー */
                byte[] data = new byte[1];
                // If read_power returns 0, the result is a connection error (2). Otherwise 0x31
                // gives 1 (on) and any other byte gives 0 (off).
                FileData.PowerCheckOut(define.POWER_CHECK_NAME, name, (ble.read_power(ref data) == 0) ? 2 : (data[0] == 0x31) ? 1 : 0);
                ble.close();
            }
            button1.Text = global.BUTTON1_START;
        }

        /* BT名 (先頭キーワード + シリアル番号) */
        private string PrinterName(int serial)
        {
            // The prefix is chosen by printer_type, as in SettingFileDefault. The serial is
            // formatted with BTNAME_FORMAT[btname_digits - 1], so btname_digits must be from 1 to
            // the number of formats or the indexing throws. With btname_digits 4, as in the tests,
            // serial 1 ends in 0001.
            string name = define.BT_NAME_SM4_21;
            if (global.printer_type == define.PRINTER_SM4_31)
            {
                name = define.BT_NAME_SM4_31;
            }
            return name + serial.ToString(global.BTNAME_FORMAT[global.btname_digits - 1]);
        }

        /* プリンタ接続 */
        private bool Connect(string name)
        {
            // Makes up to OPEN_RETRY attempts. Each attempt starts a discovery for discovery_time
            // and polls ble.check() every OPEN_RETRY_DELAY ms for about discovery_check_time. It
            // then gives check_initialize OPEN_CHECK_RETRY chances. The poll count uses integer
            // division, so a check time shorter than the delay gives no polls at all.
            for (int i = 0; i < define.OPEN_RETRY; i++)
            {
                ble.open(name, global.discovery_time);
                for (int j = 0; j < global.discovery_check_time / define.OPEN_RETRY_DELAY && !ble.check(); j++)
                {
                    Thread.Sleep(define.OPEN_RETRY_DELAY);
                }
                for (int j = 0; j < define.OPEN_CHECK_RETRY; j++)
                {
                    if (ble.check_initialize())
                    {
                        // Once initialization is seen, it waits OPEN_INIT_DELAY before the caller
                        // starts sending commands.
                        Thread.Sleep(define.OPEN_INIT_DELAY);
                        return true;
                    }
                    Thread.Sleep(define.OPEN_RETRY_DELAY);
                }
            }
            return false;
        }

        /* 電源制御 (value 0x31:ON 0x30:OFF) 戻り値:true 指定の状態になった */
        private bool PowerControl(byte value, int delay)
        {
            // The first read only decides whether a write is needed; if the printer already
            // reports value, no command is sent. Either way the state is then polled up to
            // POWER_CHECK_COUNT times, OPEN_RETRY_DELAY apart. The method returns true as soon as
            // value is seen.
            byte[] data = new byte[1];
            ble.read_power(ref data);
            if (data[0] != value)
            {
                ble.write_power(new byte[] { value });
                Thread.Sleep(delay);
            }
            for (int i = 0; i < define.POWER_CHECK_COUNT; i++)
            {
                ble.read_power(ref data);
                if (data[0] == value)
                {
                    return true;
                }
                Thread.Sleep(define.OPEN_RETRY_DELAY);
            }
            return false;
        }

        /* キッティングログ出力 (kitting_log 有効時のみ) */
        private void KittingLog(int info)
        {
            if (global.kitting_log)
            {
                FileData.LogDataOut(define.LOG_FILE_NAME, global.kitting_bt_name, info);
            }
        }

        private void WriteCommand(byte[] cmd, byte[] data, int offset, int length)
        {
            // Command and payload go out in a single write_printer call. For example, a 3-byte
            // command with length 2 sends 5 bytes: the command, then data[offset] and data[offset
            // + 1].
            byte[] buff = new byte[cmd.Length + length];
            cmd.CopyTo(buff, 0);
            Array.Copy(data, offset, buff, cmd.Length, length);
            ble.write_printer(buff);
        }

        /* コマンド送信と応答受信 (length 応答長、0:0x00 終端まで) 戻り値:応答 (失敗時 null) */
        private byte[] ReadAnswer(byte[] cmd, int length)
        {
            // Each attempt re-sends cmd and fills data from index 0 again, so bytes from a failed
            // attempt are overwritten. With length above 0 it stops once at least length bytes
            // have arrived, so the result may be longer than asked. With length 0 it stops when
            // the last byte received is 0x00. If neither happens in BLE_READ_RETRY reads on any of
            // the DATA_READ_RETRY attempts, null is returned.
            byte[] data = new byte[2048];
            for (int i = 0; i < define.DATA_READ_RETRY; i++)
            {
                ble.write_printer(cmd);
                int count = 0;
                for (int j = 0; j < define.BLE_READ_RETRY; j++)
                {
                    count += ble.read_printer(ref data, count, data.Length - count);
                    if ((length > 0 && count >= length) || (length == 0 && count > 0 && data[count - 1] == 0x00))
                    {
                        // Trims the 2048-byte buffer to the bytes actually received. Callers rely
                        // on this: PrinterRead drops the last byte as the NUL.
                        Array.Resize(ref data, count);
                        return data;
                    }
                }
            }
            return null;
        }

        /* メモリスイッチ読み書き (mode define.MEMSW_GET/MEMSW_SET、image 13バイトのメモリイメージ) */
        private bool MemorySwitch(int mode, byte[] image)
        {
            // The three tables run in parallel: entry i pairs a read command, a write command and
            // the number of image bytes it covers. The offset grows by each length, so with L =
            // MEMSW_DATA_LENGTH the segments start at 0, L, L+1, L+2, L+4, L+5 and L+6, and the
            // image must hold L + 7 bytes.
            byte[][] read_cmd = { global.MEMSW_READ, global.MEMSW_ACT_FOR_READ, global.MEMSW_CORE_SIZE_READ, global.MEMSW_PRINT_READ,
                                  global.MEMSW_MOBILE1_READ, global.MEMSW_MOBILE2_READ, global.MEMSW_MOBILE3_READ };
            byte[][] write_cmd = { global.MEMSW_WRITE, global.MEMSW_ACT_FOR_WRITE, global.MEMSW_CORE_SIZE_WRITE, global.MEMSW_PRINT_WRITE,
                                   global.MEMSW_MOBILE1_WRITE, global.MEMSW_MOBILE2_WRITE, global.MEMSW_MOBILE3_WRITE };
            int[] length = { define.MEMSW_DATA_LENGTH, 1, 1, 2, 1, 1, 1 };
            int offset = 0;
            for (int i = 0; i < read_cmd.Length; i++)
            {
                if (mode == define.MEMSW_SET)
                {
                    // In set mode nothing is read back, so the method returns true. Checking what
                    // arrived is left to the later PrinterRead.
                    WriteCommand(write_cmd[i], image, offset, length[i]);
                }
                else
                {
                    byte[] data = ReadAnswer(read_cmd[i], length[i]);
                    if (data == null)
                    {
                        return false;
                    }
                    // Only length[i] bytes are copied, even when ReadAnswer returned more. A
                    // failed read returns false at once and leaves the image partly filled.
                    Array.Copy(data, 0, image, offset, length[i]);
                }
                offset += length[i];
            }
            return true;
        }

        /* バッテリー、メモリスイッチ、WiFi 設定の読み込み */
        private bool PrinterRead()
        {
            // Everything is read and checked before any global is written. A failure therefore
            // leaves the values from the previous successful read unchanged.
            byte[] image = new byte[define.MEMORY_SETTING_FILE_LENGTH];
            byte[] battery = ReadAnswer(global.PRINTER_BATTERY_CAPACITY, 1);
            if (battery == null || !MemorySwitch(define.MEMSW_GET, image))
            {
                return false;
            }
            byte[] wifi = ReadAnswer(global.wifi_read_cmd, 0);
            if (wifi == null)
            {
                return false;
            }
            // ReadAnswer with length 0 only returns data that ends in 0x00, so Length - 1 is never
            // negative and drops exactly that terminator before the split on commas.
            string[] field = Encoding.ASCII.GetString(wifi, 0, wifi.Length - 1).Split(',');
            // The loop below reads field[i - 1] up to i = pos_DIRECT_PASSWORD, so field needs at
            // least pos_DIRECT_PASSWORD entries. Any extra fields are ignored.
            if (field.Length < define.pos_DIRECT_PASSWORD)
            {
                return false;
            }
            global.battery_capacity = battery[0];
            /* メモリイメージ
               b0 bit0 command_mode, bit1 paper_feed, bit2 offline_busy, bit3 mark_detection
               b1 - 0x30 character_table
               b2 bit0-2 paper_density, bit3-4 mechanism_speed
               b3 paper_feed_value
               b6 act_for_driver
               b10 bit0 sound_mode, bit1 enable_wlan, bit2 wlan_mode, bit3-4 density_type
               b11 bit0-3 auto_off_time, bit4-7 standby_time
               b12 bit0 quality_mode, bit1 usb_class, bit2 enable_usb */
            global.mem_command_mode = image[0] & 0x01;
            // Each value is shifted down to its bit position and masked to its width. For example,
            // image[0] = 0x02 gives paper_feed (0x02 >> 1) & 1 = 1 and command_mode 0.
            global.mem_paper_feed = (image[0] >> 1) & 0x01;
            global.mem_offline_busy = (image[0] >> 2) & 0x01;
            global.mem_mark_detection = (image[0] >> 3) & 0x01;
            // The table byte is stored as an offset from 0x30, so 0x32 gives 2.
            global.mem_character_table = image[1] - 0x30;
            global.mem_paper_density = image[2] & 0x07;
            global.mem_mechanism_speed = (image[2] >> 3) & 0x03;
            global.mem_paper_feed_value = image[3];
            global.mem_act_for_driver = image[6];
            global.mem_sound_mode = image[10] & 0x01;
            global.mem_enable_wlan = (image[10] >> 1) & 0x01;
            global.mem_wlan_mode = (image[10] >> 2) & 0x01;
            global.mem_density_type = (image[10] >> 3) & 0x03;
            // For example, image[11] = 0x21 gives auto_off_time 1 and standby_time 2.
            global.mem_auto_off_time = image[11] & 0x0F;
            global.mem_standby_time = (image[11] >> 4) & 0x0F;
            global.mem_quality_mode = image[12] & 0x01;
            global.mem_usb_class = (image[12] >> 1) & 0x01;
            global.mem_enable_usb = (image[12] >> 2) & 0x01;
            // wifi_log_str keeps the printer's own WiFi record for the log. It is separate from
            // wifi_setting_str, which holds what gets written.
            for (int i = define.pos_IP; i <= define.pos_DIRECT_PASSWORD; i++)
            {
                global.wifi_log_str[i] = field[i - 1];
            }
            return true;
        }
    }
}
