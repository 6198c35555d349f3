/*
 * Moves printer settings between disk and the program's shared static state, and appends readable
 * reports to text logs. Memory-switch settings travel as raw byte buffers that the caller owns.
 * Wi-Fi settings are read into and written from global.wifi_setting_str, one line per field, in
 * one fixed field order both ways. LogDataOut turns the decoded global mem_* values and the
 * strings in global.wifi_log_str into a timestamped block, and PowerCheckOut writes a shorter
 * block about power state. Both logging methods append, so repeated calls build up entries in one
 * file.
 */
using System;
using System.IO;
using System.Text;

namespace AutoKittingToolSM4
{
    /// <summary>
    /// Only static helpers; it keeps no state of its own and reads and writes the fields of global
    /// for Wi-Fi and memory-switch values.
    /// </summary>
    class FileData
    {
        /// <summary>
        /// メモリスイッチ設定ファイル読み込み処理
        /// </summary>
        /// <param name="file">読み込み設定ファイル名</param>
        /// <param name="buff">読み込みバッファ</param>
        /// <param name="size">設定ファイルサイズ</param>
        /// <returns>-1:NG 0以上:OK(読み込みバイト数)</returns>
        public static int SettingReadData(string file, byte[] buff, int size)
        {
            FileStream fs;
            int file_size;
            int ret;
            int value = 0;

            // FileMode.Open throws when the file does not exist, and nothing here catches it, so
            // the exception reaches the caller instead of becoming -1.
            fs = new FileStream(file, FileMode.Open, FileAccess.Read);
            // Reads at most size bytes, so a longer file is cut short: a 20-byte file with size 13
            // yields 13 bytes and the rest is ignored. buff must hold at least the clamped count.
            file_size = (int)fs.Length;
            if (file_size > size)
            {
                file_size = size;
            }
            // A single Read call is trusted to deliver the whole count; any shortfall is reported
            // as -1 rather than retried.
            ret = fs.Read(buff, 0, file_size); /* 読み込み */
            // -1 comes only from a short read, while open failures throw, so callers need to
            // handle both outcomes.
            if (file_size != ret)
            {
                value = -1; /* ファイル読み込みエラー */
            }
            else
            {
                // On success the result is the number of bytes actually placed in buff, which can
                // be less than size when the file is shorter; an empty file returns 0.
                value = file_size; /* ファイル読み込み正常 */
            }
            fs.Dispose();
            return value;
        }

        /// <summary>
        /// Fills global.wifi_setting_str from a text file, one line per field in the order below,
        /// which WifiSettingWriteData writes in the same order. Any exception, such as a missing
        /// file, yields false, and fields assigned before the failure keep their new values. A file
        /// with fewer lines leaves the later fields null, because ReadLine returns null at end of
        /// stream, and the method still returns true.
        /// </summary>
        public static bool WifiSettingReadData(string file)
        {
            bool value = false;

            try
            {
                // Encoding.ASCII turns any byte above 0x7F into '?', so non-ASCII text in the file
                // does not survive the read.
                StreamReader sr = new StreamReader(file, Encoding.ASCII);
                // Values are stored as raw text with no format check.
                global.wifi_setting_str[define.pos_IP] = sr.ReadLine(); 				/* IPアドレス設定取得 */
                global.wifi_setting_str[define.pos_SUBNET] = sr.ReadLine(); 			/* サブネットマスク設定取得 */
                global.wifi_setting_str[define.pos_GATEWAY] = sr.ReadLine(); 			/* ゲートウェイ設定取得 */
                global.wifi_setting_str[define.pos_DHCP] = sr.ReadLine(); 				/* DHCP設定取得 */
                global.wifi_setting_str[define.pos_PORT] = sr.ReadLine(); 				/* PORT設定取得 */
                global.wifi_setting_str[define.pos_MODE] = sr.ReadLine(); 				/* MODE設定取得 */
                global.wifi_setting_str[define.pos_CHANNEL] = sr.ReadLine(); 			/* CHANNEL設定取得 */
                global.wifi_setting_str[define.pos_REGION] = sr.ReadLine(); 			/* REGION設定取得 */
                global.wifi_setting_str[define.pos_REGION] = sr.ReadLine(); 			/* REGION設定取得 */
                global.wifi_setting_str[define.pos_SSID] = sr.ReadLine(); 				/* SSID設定取得 */
                global.wifi_setting_str[define.pos_POWER] = sr.ReadLine(); 				/* POWER設定取得 */
                global.wifi_setting_str[define.pos_ENCRYPT] = sr.ReadLine(); 			/* ENCRYPT設定取得 */
                global.wifi_setting_str[define.pos_PASSWORD] = sr.ReadLine(); 			/* PASSWORD設定取得 */
                global.wifi_setting_str[define.pos_DIRECT_IP] = sr.ReadLine(); 			/* DIRECT_IP設定取得 */
                global.wifi_setting_str[define.pos_DIRECT_PORT] = sr.ReadLine(); 		/* DIRECT_PORT設定取得 */
                global.wifi_setting_str[define.pos_DIRECT_NAME] = sr.ReadLine(); 		/* DEVICE_NAME設定取得 */
                global.wifi_setting_str[define.pos_DIRECT_PASSWORD] = sr.ReadLine(); 	/* DEVICE_PASSWORD設定取得 */
                sr.Close();
                // true only means that every ReadLine call finished; it says nothing about whether
                // the fields are non-null or well formed.
                value = true;
            }
            catch
            {
                value = false;
            }
            return value;
        }

        /// <summary>
        /// メモリスイッチ設定ファイル書き込み処理
        /// </summary>
        /// <param name="file">設定ファイル名</param>
        /// <param name="buff">書き込みバッファ</param>
        /// <param name="size">書き込みサイズ</param>
        public static void SettingWriteData(string file, byte[] buff, int size)
        {
            // FileMode.Create truncates an existing file or creates a new one, so the result holds
            // exactly the first size bytes of buff; a size larger than buff.Length throws.
            FileStream fs;

            /* メモリスイッチ設定ファイル出力 */
            fs = new FileStream(file, FileMode.Create, FileAccess.Write);
            fs.Write(buff, 0, size); /* 書き込み */
            fs.Dispose();
        }

        /// <summary>
        /// Writes global.wifi_setting_str out one field per line, in the order WifiSettingReadData
        /// consumes, so a write followed by a read restores the same entries. A null entry is
        /// written as an empty line, which reads back as an empty string rather than null. Any
        /// exception, such as an unwritable path, yields false.
        /// </summary>
        public static bool WifiSettingWriteData(string file)
        {
            bool value = false;

            try
            {
                /* WiFi設定ファイル出力 */
                StreamWriter sw = new StreamWriter(file, false, Encoding.ASCII);
                sw.WriteLine(global.wifi_setting_str[define.pos_IP]);
                sw.WriteLine(global.wifi_setting_str[define.pos_SUBNET]);
                sw.WriteLine(global.wifi_setting_str[define.pos_GATEWAY]);
                sw.WriteLine(global.wifi_setting_str[define.pos_DHCP]);
                sw.WriteLine(global.wifi_setting_str[define.pos_PORT]);
                sw.WriteLine(global.wifi_setting_str[define.pos_MODE]);
                sw.WriteLine(global.wifi_setting_str[define.pos_CHANNEL]);
                sw.WriteLine(global.wifi_setting_str[define.pos_REGION]);
                sw.WriteLine(global.wifi_setting_str[define.pos_REGION]);
                sw.WriteLine(global.wifi_setting_str[define.pos_SSID]);
                sw.WriteLine(global.wifi_setting_str[define.pos_POWER]);
                sw.WriteLine(global.wifi_setting_str[define.pos_ENCRYPT]);
                sw.WriteLine(global.wifi_setting_str[define.pos_PASSWORD]);
                sw.WriteLine(global.wifi_setting_str[define.pos_DIRECT_IP]);
                sw.WriteLine(global.wifi_setting_str[define.pos_DIRECT_PORT]);
                sw.WriteLine(global.wifi_setting_str[define.pos_DIRECT_NAME]);
                sw.WriteLine(global.wifi_setting_str[define.pos_DIRECT_PASSWORD]);
                // Close flushes the buffered text to disk; if the method returned before this
                // point, the file could be left incomplete.
                sw.Close();
                value = true;
            }
            catch
            {
                value = false;
            }
            return value;
        }

        /// <summary>
        /// 通信ログ出力処理
        /// </summary>
        /// <param name="info">指定情報ログ(0:Pre,1:Post,2:BLE接続NG,3:POWER OFF NG,4:BLE READ NG)</param>
        public static void LogDataOut(string file, string bt_name, int info)
        {
            // The log is opened for appending (second argument true) in Shift_JIS, so earlier
            // entries are kept.
            System.Text.Encoding enc = System.Text.Encoding.GetEncoding("Shift_JIS");

            // The using block disposes the writer even when a parse below throws, so the lines
            // already written are flushed before the exception leaves the method, leaving a
            // partial entry in the file.
            using (System.IO.StreamWriter sw = new System.IO.StreamWriter(file, true, enc))
            {
                string get_str;
                string buff;
                string str;
                int wk;

                // Each entry starts with the current local time, formatted by the current culture.
                sw.WriteLine(DateTime.Now);
                /* BATTERY REMAIN表示([0] Pre-Kitting情報の場合) */
                if (info == 0)
                {
                    // Only the four codes 0x30 to 0x33 are mapped, and only for info 0; any other
                    // battery_capacity value, including the initial 0, writes no battery line.
                    if (global.battery_capacity == ( 0x30 + 0 ))
                    {
                        sw.WriteLine("BATTERY 75% - 100%");
                    }
                    else if (global.battery_capacity == ( 0x30 + 1 ))
                    {
                        sw.WriteLine("BATTERY 50% - 74%");
                    }
                    else if (global.battery_capacity == ( 0x30 + 2 ))
                    {
                        sw.WriteLine("BATTERY 25% - 49%");
                    }
                    else if (global.battery_capacity == ( 0x30 + 3 ))
                    {
                        sw.WriteLine("BATTERY 0% - 24%");
                    }
                }
                /* Pre-Kitting情報, Post-Kitting情報表示([0]Pre-Kitting情報、[1]Post-Kitting情報の場合) */
                if (info == 0)
                {
                    // For info 2 to 4 neither header is written, and the entry goes straight from
                    // the time to BT NAME.
                    sw.WriteLine("Pre-kitting information.");
                }
                else if (info == 1)
                {
                    sw.WriteLine("Post-kitting information.");
                }
                // bt_name is written between brackets for every info value, so an empty name shows
                // as [].
                sw.WriteLine("BT NAME = [" + bt_name + "]");
                /* BLUETOOTH DATA表示([0]Pre-Kitting情報、[1]Post-Kitting情報の場合) */
                if (info < 2)
                {
                    /* PAPER FEED表示 */
                    if (global.mem_paper_feed == 0)
                    {
                        // In the settings block (info 0 or 1, or any negative info) every value
                        // comes from the global mem_* fields as last stored; here zero means OFF
                        // and any non-zero value means ON.
                        sw.WriteLine("PAPER FEED        = OFF");
                    }
                    else
                    {
                        sw.WriteLine("PAPER FEED        = ON");
                    }
                    /* PAPER FEED VALUE表示 */
                    sw.WriteLine("PAPER FEED VALUE  = " + global.mem_paper_feed_value.ToString());
                    /* OFFLINE BUSY表示 */
                    if (global.mem_offline_busy == 0)
                    {
                        // The mapping is inverted here: zero means ON and any non-zero value means
                        // OFF.
                        sw.WriteLine("OFFLINE BUSY      = ON");
                    }
                    else
                    {
                        sw.WriteLine("OFFLINE BUSY      = OFF");
                    }
                    /* BLACK MARK MODE表示 */
                    if (global.mem_mark_detection == 0)
                    {
                        sw.WriteLine("BLACK MARK MODE   = OFF");
                    }
                    else
                    {
                        sw.WriteLine("BLACK MARK MODE   = ON");
                    }
                    /* CHARACTER TABLE表示 */
                    if (global.mem_character_table == 0)
                    {
                        // Codes 0 to 20 each have a label; a value outside that range writes no
                        // CHARACTER TABLE line, so the block is one line shorter.
                        sw.WriteLine("CHARACTER TABLE   = PC437");
                    }
                    else if (global.mem_character_table == 1)
                    {
                        sw.WriteLine("CHARACTER TABLE   = KATAKANA");
                    }
                    else if (global.mem_character_table == 2)
                    {
                        sw.WriteLine("CHARACTER TABLE   = PC850");
                    }
                    else if (global.mem_character_table == 3)
                    {
                        sw.WriteLine("CHARACTER TABLE   = PC852");
                    }
                    else if (global.mem_character_table == 4)
                    {
                        sw.WriteLine("CHARACTER TABLE   = PC857");
                    }
                    else if (global.mem_character_table == 5)
                    {
                        sw.WriteLine("CHARACTER TABLE   = PC858");
                    }
                    else if (global.mem_character_table == 6)
                    {
                        sw.WriteLine("CHARACTER TABLE   = PC863");
                    }
                    else if (global.mem_character_table == 7)
                    {
                        sw.WriteLine("CHARACTER TABLE   = PC865");
                    }
                    else if (global.mem_character_table == 8)
                    {
                        sw.WriteLine("CHARACTER TABLE   = PC866");
                    }
                    else if (global.mem_character_table == 9)
                    {
                        sw.WriteLine("CHARACTER TABLE   = WPC1252");
                    }
                    else if (global.mem_character_table == 10)
                    {
                        sw.WriteLine("CHARACTER TABLE   = PC860");
                    }
                    else if (global.mem_character_table == 11)
                    {
                        sw.WriteLine("CHARACTER TABLE   = WPC1252_2");
                    }
                    else if (global.mem_character_table == 12)
                    {
                        sw.WriteLine("CHARACTER TABLE   = PC862");
                    }
                    else if (global.mem_character_table == 13)
                    {
                        sw.WriteLine("CHARACTER TABLE   = WPC1254");
                    }
                    else if (global.mem_character_table == 14)
                    {
                        sw.WriteLine("CHARACTER TABLE   = WPC1250");
                    }
                    else if (global.mem_character_table == 15)
                    {
                        sw.WriteLine("CHARACTER TABLE   = WPC1251");
                    }
                    else if (global.mem_character_table == 16)
                    {
                        sw.WriteLine("CHARACTER TABLE   = PC864");
                    }
                    else if (global.mem_character_table == 17)
                    {
                        sw.WriteLine("CHARACTER TABLE   = reserve");
                    }
                    else if (global.mem_character_table == 18)
                    {
                        sw.WriteLine("CHARACTER TABLE   = PC737");
                    }
                    else if (global.mem_character_table == 19)
                    {
                        sw.WriteLine("CHARACTER TABLE   = USER");
                    }
                    else if (global.mem_character_table == 20)
                    {
                        sw.WriteLine("CHARACTER TABLE   = PC1253");
                    }
                    /* PRINT DENSITY表示 */
                    if (global.mem_paper_density == 0)
                    {
                        // Codes 0 to 7 are labelled; any other value skips the line.
                        sw.WriteLine("PRINT DENSITY     = 60 %");
                    }
                    else if (global.mem_paper_density == 1)
                    {
                        sw.WriteLine("PRINT DENSITY     = 75 %");
                    }
                    else if (global.mem_paper_density == 2)
                    {
                        sw.WriteLine("PRINT DENSITY     = 90 %");
                    }
                    else if (global.mem_paper_density == 3)
                    {
                        sw.WriteLine("PRINT DENSITY     = 100 %");
                    }
                    else if (global.mem_paper_density == 4)
                    {
                        sw.WriteLine("PRINT DENSITY     = 120 %");
                    }
                    else if (global.mem_paper_density == 5)
                    {
                        sw.WriteLine("PRINT DENSITY     = 140 %");
                    }
                    else if (global.mem_paper_density == 6)
                    {
                        sw.WriteLine("PRINT DENSITY     = 160 %");
                    }
                    else if (global.mem_paper_density == 7)
                    {
                        sw.WriteLine("PRINT DENSITY     = reserve");
                    }
                    /* MECHANISM SPEED表示 */
                    if (global.mem_mechanism_speed == 0)
                    {
                        // Only codes 0 to 3 produce a line.
                        sw.WriteLine("MECHANISM SPEED   = 25 mm / s");
                    }
                    else if (global.mem_mechanism_speed == 1)
                    {
                        sw.WriteLine("MECHANISM SPEED   = 37 mm / s");
                    }
                    else if (global.mem_mechanism_speed == 2)
                    {
                        sw.WriteLine("MECHANISM SPEED   = 50 mm / s");
                    }
                    else if (global.mem_mechanism_speed == 3)
                    {
                        sw.WriteLine("MECHANISM SPEED   = 80 mm / s");
                    }
                    /* ACT. FOR DRIVER表示 */
                    if (global.mem_act_for_driver == 0)
                    {
                        sw.WriteLine("ACT. FOR DRIVER   = INVALID");
                    }
                    else
                    {
                        sw.WriteLine("ACT. FOR DRIVER   = VALID");
                    }
                    /* ENABLE SOUND表示 */
                    if (global.mem_sound_mode == 0)
                    {
                        sw.WriteLine("ENABLE SOUND      = DISABLE");
                    }
                    else
                    {
                        sw.WriteLine("ENABLE SOUND      = ENABLE");
                    }
                    /* ENABLE WLAN表示 */
                    if (global.mem_enable_wlan == 0)
                    {
                        sw.WriteLine("ENABLE WLAN       = DISABLE");
                    }
                    else
                    {
                        sw.WriteLine("ENABLE WLAN       = ENABLE");
                    }
                    /* WLAN MODE表示 */
                    if (global.mem_wlan_mode == 0)
                    {
                        sw.WriteLine("WLAN MODE         = ROUTER");
                    }
                    else
                    {
                        sw.WriteLine("WLAN MODE         = WLAN DIRECT");
                    }
                    /* DENSITY TYPE表示 */
                    if (global.mem_density_type == 0)
                    {
                        // Unlike the other lists, this one has a catch-all: 0 gives 1, 1 gives 2,
                        // and every other value, negatives included, gives 3.
                        sw.WriteLine("DENSITY TYPE      = 1");
                    }
                    else if (global.mem_density_type == 1)
                    {
                        sw.WriteLine("DENSITY TYPE      = 2");
                    }
                    else
                    {
                        sw.WriteLine("DENSITY TYPE      = 3");
                    }
                    /* AUTO OFF TIME表示 */
                    if (global.mem_auto_off_time == 0)
                    {
                        // Codes 0 to 8 are labelled, with 0 meaning disabled; higher values write
                        // nothing.
                        sw.WriteLine("AUTO OFF TIME     = Disabled");
                    }
                    else if (global.mem_auto_off_time == 1)
                    {
                        sw.WriteLine("AUTO OFF TIME     = 2min");
                    }
                    else if (global.mem_auto_off_time == 2)
                    {
                        sw.WriteLine("AUTO OFF TIME     = 5min");
                    }
                    else if (global.mem_auto_off_time == 3)
                    {
                        sw.WriteLine("AUTO OFF TIME     = 10min");
                    }
                    else if (global.mem_auto_off_time == 4)
                    {
                        sw.WriteLine("AUTO OFF TIME     = 15min");
                    }
                    else if (global.mem_auto_off_time == 5)
                    {
                        sw.WriteLine("AUTO OFF TIME     = 20min");
                    }
                    else if (global.mem_auto_off_time == 6)
                    {
                        sw.WriteLine("AUTO OFF TIME     = 30min");
                    }
                    else if (global.mem_auto_off_time == 7)
                    {
                        sw.WriteLine("AUTO OFF TIME     = 45min");
                    }
                    else if (global.mem_auto_off_time == 8)
                    {
                        sw.WriteLine("AUTO OFF TIME     = 60min");
                    }
                    /* STANDBY TIME表示 */
                    if (global.mem_standby_time == 0)
                    {
                        // Follows the same pattern as AUTO OFF TIME with its own table; codes
                        // above 8 write nothing.
                        sw.WriteLine("STANDBY TIME      = Disabled");
                    }
                    else if (global.mem_standby_time == 1)
                    {
                        sw.WriteLine("STANDBY TIME      = 10sec");
                    }
                    else if (global.mem_standby_time == 2)
                    {
                        sw.WriteLine("STANDBY TIME      = 30sec");
                    }
                    else if (global.mem_standby_time == 3)
                    {
                        sw.WriteLine("STANDBY TIME      = 100sec");
                    }
                    else if (global.mem_standby_time == 4)
                    {
                        sw.WriteLine("STANDBY TIME      = 120sec");
                    }
                    else if (global.mem_standby_time == 5)
                    {
                        sw.WriteLine("STANDBY TIME      = 180sec");
                    }
                    else if (global.mem_standby_time == 6)
                    {
                        sw.WriteLine("STANDBY TIME      = 300sec");
                    }
                    else if (global.mem_standby_time == 7)
                    {
                        sw.WriteLine("STANDBY TIME      = 600sec");
                    }
                    else if (global.mem_standby_time == 8)
                    {
                        sw.WriteLine("STANDBY TIME      = 1800sec");
                    }
                    /* PRINT QUALITY表示 */
                    if (global.printer_type == define.PRINTER_SM4_31)
                    {
                        // The quality line appears only when global.printer_type equals
                        // define.PRINTER_SM4_31, so an SM4-21 entry has no PRINT QUALITY line.
                        if (global.mem_quality_mode == 0)
                        {
                            sw.WriteLine("PRINT QUALITY     = NORMAL");
                        }
                        else
                        {
                            sw.WriteLine("PRINT QUALITY     = HIGH SPEED");
                        }
                    }
                    /* ENABLE USB表示 */
                    if (global.mem_enable_usb == 0)
                    {
                        sw.WriteLine("ENABLE USB        = DISABLE");
                    }
                    else
                    {
                        sw.WriteLine("ENABLE USB        = ENABLE");
                    }
                    /* USB DEVICE CLASS表示 */
                    if (global.mem_usb_class == 0)
                    {
                        sw.WriteLine("USB DEVICE CLASS  = PRINTER");
                    }
                    else
                    {
                        sw.WriteLine("USB DEVICE CLASS  = SERIAL");
                    }
                    /* WLAN CONNECT MODE表示 */
                    if (global.wifi_log_str[define.pos_MODE] == "0")
                    {
                        // The mode comes from global.wifi_log_str, not wifi_setting_str; only the
                        // exact string "0" selects router mode, and anything else, null included,
                        // selects the direct branch.
                        sw.WriteLine("WLAN CONNECT MODE = ROUTER");
                        /* WIFI IP情報表示 */
                        str = global.wifi_log_str[define.pos_IP];
                        // Each address is stored as eight hex digits, two per octet, and converted
                        // to dotted decimal: "0A000001" gives 10, 0, 0 and 1, written as 10.0.0.1.
                        // The string needs at least eight characters or Substring throws,
                        // characters after the eighth are ignored, and a non-hex pair throws
                        // FormatException.
                        buff = str.Substring(0, 2);
                        get_str = Convert.ToInt32(buff, 16).ToString();
                        buff = str.Substring(2, 2);
                        get_str = get_str + "." + Convert.ToInt32(buff, 16).ToString();
                        buff = str.Substring(4, 2);
                        get_str = get_str + "." + Convert.ToInt32(buff, 16).ToString();
                        buff = str.Substring(6, 2);
                        get_str = get_str + "." + Convert.ToInt32(buff, 16).ToString();
                        sw.WriteLine("WLAN IP ADDRESS   = " + get_str);
                        /* SUBNET MASK表示 */
                        str = global.wifi_log_str[define.pos_SUBNET];
                        // The subnet mask and gateway use the same two-digits-per-octet conversion
                        // and the same length rule.
                        buff = str.Substring(0, 2);
                        get_str = Convert.ToInt32(buff, 16).ToString();
                        buff = str.Substring(2, 2);
                        get_str = get_str + "." + Convert.ToInt32(buff, 16).ToString();
                        buff = str.Substring(4, 2);
                        get_str = get_str + "." + Convert.ToInt32(buff, 16).ToString();
                        buff = str.Substring(6, 2);
                        get_str = get_str + "." + Convert.ToInt32(buff, 16).ToString();
                        sw.WriteLine("WLAN SUBNET MASK  = " + get_str);
                        /* WIFI GATEWAY表示 */
                        str = global.wifi_log_str[define.pos_GATEWAY];
                        buff = str.Substring(0, 2);
                        get_str = Convert.ToInt32(buff, 16).ToString();
                        buff = str.Substring(2, 2);
                        get_str = get_str + "." + Convert.ToInt32(buff, 16).ToString();
                        buff = str.Substring(4, 2);
                        get_str = get_str + "." + Convert.ToInt32(buff, 16).ToString();
                        buff = str.Substring(6, 2);
                        get_str = get_str + "." + Convert.ToInt32(buff, 16).ToString();
                        sw.WriteLine("WLAN GATEWAY      = " + get_str);
                        /* WIFI Port表示 */
                        str = global.wifi_log_str[define.pos_PORT];
                        // The port is a single hex number of any length: "1F90" gives 8080.
                        get_str = Convert.ToInt32(str, 16).ToString();
                        sw.WriteLine("WLAN PORT         = " + get_str);
                        /* WIFI DHCP表示 */
                        str = global.wifi_log_str[define.pos_DHCP];
                        // Only an exact "D" means enabled. This compare needs a non-null string,
                        // while SSID and password below are replaced with empty text when null.
                        if (str.CompareTo("D") == 0)
                        {
                            sw.WriteLine("WLAN DHCP         = ENABLE");
                        }
                        else
                        {
                            sw.WriteLine("WLAN DHCP         = DISABLE");
                        }
                        /* WIFI SSID表示 */
                        str = global.wifi_log_str[define.pos_SSID];
                        // A null value becomes empty text, so the line is still written.
                        if (str == null)
                        {
                            str = "";
                        }
                        sw.WriteLine("WLAN SSID         = " + str);
                        /* WIFI PASSWORD表示 */
                        str = global.wifi_log_str[define.pos_PASSWORD];
                        if (str == null)
                        {
                            str = "";
                        }
                        sw.WriteLine("WLAN PASSWORD     = " + str);
                    }
                    else
                    {
                        sw.WriteLine("WLAN CONNECT MODE = WLAN Direct");
                        /* WIFI IP情報表示 */
                        str = global.wifi_log_str[define.pos_DIRECT_IP];
                        // In direct mode a null IP or port falls back to global.DEFAULT_DIRECT_IP
                        // or DEFAULT_DIRECT_PORT, which use the same hex format, so the parse
                        // below still succeeds.
                        if (str == null)
                        {
                            str = global.DEFAULT_DIRECT_IP;
                        }
                        buff = str.Substring(0, 2);
                        get_str = Convert.ToInt32(buff, 16).ToString();
                        buff = str.Substring(2, 2);
                        get_str = get_str + "." + Convert.ToInt32(buff, 16).ToString();
                        buff = str.Substring(4, 2);
                        get_str = get_str + "." + Convert.ToInt32(buff, 16).ToString();
                        buff = str.Substring(6, 2);
                        get_str = get_str + "." + Convert.ToInt32(buff, 16).ToString();
                        sw.WriteLine("WLAN DIRECT IP ADDRESS = " + get_str);
                        /* WIFI Port表示 */
                        str = global.wifi_log_str[define.pos_DIRECT_PORT];
                        if (str == null)
                        {
                            str = global.DEFAULT_DIRECT_PORT;
                        }
                        // Parsed as hex, the same way as the router port.
                        get_str = Convert.ToInt32(str, 16).ToString();
                        sw.WriteLine("WLAN DIRECT PORT  = " + get_str);
                        /* WIFI SSID表示 */
                        str = global.wifi_log_str[define.pos_DIRECT_NAME];
                        if (str == null)
                        {
                            str = "";
                        }
                        sw.WriteLine("WLAN DIRECT SSID  = " + str);
                        /* WIFI PASSWORD表示 */
                        str = global.wifi_log_str[define.pos_DIRECT_PASSWORD];
                        if (str == null)
                        {
                            str = "";
                        }
                        sw.WriteLine("WLAN DIRECT PASSWORD = " + str);
                    }
                    /* WIFI CH表示 */
                    str = global.wifi_log_str[define.pos_CHANNEL];
                    // The channel is parsed as hex for both modes, so "0B" gives 11. A result
                    // below 1 is raised to 1; this covers "00" and also a null entry, which
                    // Convert.ToInt32 turns into 0.
                    wk = Convert.ToInt32(str, 16);
                    if (wk < 1)
                    {
                        wk = 1;
                    }
                    sw.WriteLine("WLAN DIRECT CHANNEL = " + wk.ToString());
                }
                else if (info == 2)
                {
                    /* BLE接続NG表示([2]BLE接続NGの場合) */
                    sw.WriteLine("BLE CONNECT ERROR");
                }
                else if (info == 3)
                {
                    /* POWER OFF NG表示([3]POWER OFF NGの場合) */
                    sw.WriteLine("POWER OFF ERROR");
                }
                else if (info == 4)
                {
                    /* BLE READ NG表示([4]BLE READ NGの場合) */
                    sw.WriteLine("BLE READ ERROR");
                }
                // A blank line closes every entry and separates it from the next one appended. An
                // info value above 4 gives an entry of only the time, BT NAME and this blank line.
                sw.WriteLine("");
            }
        }

        /// <summary>
        /// Appends a short entry in Shift_JIS: the time, the bracketed bt_name, then a status line
        /// where 1 means power on, 0 power off and 2 a BLE connect error. Any other status leaves
        /// only the time and name, followed by the closing blank line.
        /// </summary>
        public static void PowerCheckOut(string file, string bt_name, int status)
        {
            System.Text.Encoding enc = System.Text.Encoding.GetEncoding("Shift_JIS");

            using (System.IO.StreamWriter sw = new System.IO.StreamWriter(file, true, enc))
            {
                sw.WriteLine(DateTime.Now);
                sw.WriteLine("BT NAME = [" + bt_name + "]");
                /* PRINTER POWER STATUS */
                if (status == 1)
                {
                    sw.WriteLine("PRINTER POWER = ON");
                }
                else if (status == 0)
                {
                    sw.WriteLine("PRINTER POWER = OFF");
                }
                /* BLE Connect NG */
                else if (status == 2)
                {
                    // Status 2 uses the same text that LogDataOut writes for info 2.
                    sw.WriteLine("BLE CONNECT ERROR");
                }
                // The closing blank line matches LogDataOut's entry layout, so both logs are read
                // the same way.
                sw.WriteLine("");
            }
        }


    }
}
