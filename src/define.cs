/*
 * Compile-time constants shared across the tool: retry counts and delays, printer type codes,
 * option flags, Bluetooth name prefixes, file names, and the slot of each Wi-Fi field in
 * global.wifi_setting_str and global.wifi_log_str. Because they are const, their values are copied
 * into each place that uses them at compile time, so any change needs a rebuild of every assembly
 * that reads them.
 */
namespace AutoKittingToolSM4
{
    class define
    {

        public const string VERSION = "1.00";
        public const int MEMSW_GET = (0);
        public const int MEMSW_SET = (1);
        public const int DATA_READ_RETRY = 10;              /* データリードリトライ回数 */
        public const int BLE_READ_RETRY = 10;               /* ble リードリトライ回数 */
        public const int OPEN_RETRY = 5;                    /* ポートオープンリトライ回数 */   
        public const int OPEN_CHECK_RETRY = 5;              /* ポートオープン状態チェックリトライ回数 */   
        public const int OPEN_RETRY_DELAY = 100;            /* ポートオープンリトライディレイ時間(ms) */
        public const int OPEN_INIT_DELAY = 1000;            /* ポートオープン後のイニシャライズディレイ時間(ms) */
        public const int POWER_CHECK_COUNT = 50;            /* 電源制御用リトライ回数 */
        public const int POWER_ON_DELAY = 4000;             /* 電源制御用ディレイ時間(ms) */
        public const int POWER_OFF_DELAY = 2000;            /* 電源制御用ディレイ時間(ms) */
        /// <summary>
        /// global.printer_type is compared against these codes, and LogDataOut writes the print
        /// quality line only for PRINTER_SM4_31.
        /// </summary>
        public const int PRINTER_SM4_21 = (0);              /* プリンタタイプ:SM4-21 */
        public const int PRINTER_SM4_31 = (1);              /* プリンタタイプ:SM4-31 */
        public const bool JAPANESE_DISABLE = false;         /* 日本語表示モード:Disable */
        public const bool JAPANESE_ENABLE = true;           /* 日本語表示モード:Enable */
        public const bool KITTING_LOG_DISABLE = false;      /* キッティングログファイル生成:Disable */
        public const bool KITTING_LOG_ENABLE = true;        /* キッティングログファイル生成:Enable */
        public const bool POWER_CHECK_DISABLE = false;      /* 電源制御オプション:Disable */
        public const bool POWER_CHECK_ENABLE = true;        /* 電源制御オプション:Enable */
        public const string BT_NAME_SM4_21 = "SM4-21_";     /* BT_NAME先頭キーワード(SM4-21) */
        public const string BT_NAME_SM4_31 = "SM4-31_";     /* BT_NAME先頭キーワード(SM4-31) */
        /// <summary>
        /// global.Initialize chooses Japanese text only when global.SelectLang equals this value
        /// exactly.
        /// </summary>
        public const string LANG_JAPAN = "ja-JP";           /* 言語 ja-JP */

        public const int MEMSW_DATA_LENGTH = 6;             /* メモリスイッチデータ長定義 */
        /// <summary>
        /// This is the length of global.memory_setting and of each DEFAULT_*_MEM array in global,
        /// all 13 bytes.
        /// </summary>
        public const int MEMORY_SETTING_FILE_LENGTH = 13;   /* メモリスイッチ設定ファイル長定義 */

        /// <summary>
        /// These are plain names with no directory, so when used as paths they resolve against the
        /// current directory.
        /// </summary>
        public const string LOG_FILE_NAME = "log.txt";      /* ログファイル名 */
        public const string POWER_CHECK_NAME = "power.txt"; /* 電源チェックファイル名 */
        public const string INIT_FILE_NAME = "init.txt";    /* 初期化ファイル名 */
        public const string MEMORY_SETTING_FILE_NAME = "memsw.dat"; /* メモリスイッチ設定ファイル名(デフォルト) */
        public const string WIFI_SETTING_FILE_NAME = "wifi.txt";    /* WiFi設定ファイル名(デフォルト) */
        /* dataf0 index */
        public const int pos_IP = ( 1 );
        /// <summary>
        /// These pos_* indices, starting with pos_IP above, name slots in the 20-element Wi-Fi
        /// string arrays of global; the highest is 17, so all fit. Two constants with the same
        /// value would make two fields share one slot.
        /// </summary>
        public const int pos_SUBNET = ( 2 );
        public const int pos_GATEWAY = ( 3 );
        public const int pos_DHCP = ( 4 );
        public const int pos_PORT = ( 5 );
        public const int pos_MODE = ( 6 );
        public const int pos_CHANNEL = ( 7 );
        public const int pos_REGION = ( 8 );
        public const int pos_SSID = ( 9 );
        public const int pos_POWER = ( 10 );
        public const int pos_ENCRYPT = ( 11 );
        public const int pos_PASSWORD = ( 13 );
        public const int pos_DIRECT_IP = ( 14 );
        public const int pos_DIRECT_PORT = ( 15 );
        public const int pos_DIRECT_NAME = ( 16 );
        public const int pos_DIRECT_PASSWORD = ( 17 );
        /// <summary>
        /// pos_END is 0, the one slot that no field constant above uses.
        /// </summary>
        public const int pos_END = ( 0 );
    }
}
