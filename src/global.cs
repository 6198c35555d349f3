/*
 * Holds the program-wide mutable state as static fields: options and counters, Wi-Fi setting
 * strings, decoded memory-switch values, printer command byte sequences, default settings and
 * language-dependent text. Every caller reads and writes the same fields and array objects, so
 * changing one element changes it for all code. The message and button strings stay null until
 * Initialize runs, and Initialize reads SelectLang, so SelectLang has to be set first for the
 * chosen language to take effect.
 */
namespace AutoKittingToolSM4
{
    class @global
    {
        /// <summary>
        /// Compared with define.PRINTER_SM4_21 and PRINTER_SM4_31; it starts at the SM4-21 code.
        /// </summary>
        public static int printer_type = (0);
        /// <summary>
        /// The starting option values come from define's named flags rather than bare literals.
        /// </summary>
        public static bool country_japanese = (define.JAPANESE_ENABLE);
        public static bool kitting_log = (define.KITTING_LOG_ENABLE);
        public static string kitting_bt_name = "";
        public static string SelectLang;
        public static int serial_start = 0;
        public static int serial_end = 0;
        public static int discovery_time = 0;
        public static int discovery_check_time = 0;
        public static int delay_time = 0;
        public static bool power_check_option = (define.POWER_CHECK_DISABLE);
        public static int btname_digits = 0;
        /// <summary>
        /// LogDataOut maps only 0x30 to 0x33 to battery ranges, so the initial 0 prints no battery
        /// line.
        /// </summary>
        public static int battery_capacity = 0;
        /// <summary>
        /// Wi-Fi fields loaded from or saved to the settings file by FileData, indexed by
        /// define.pos_*; slots never assigned stay null.
        /// </summary>
        public static string[] wifi_setting_str = new string[20];
        /// <summary>
        /// A separate array with the same indexing, which LogDataOut formats. It expects the IP,
        /// mask, gateway and direct IP as eight hex digits, the ports and channel as hex numbers,
        /// DHCP as "D" for enabled and the mode as "0" for router.
        /// </summary>
        public static string[] wifi_log_str = new string[20];
        /// <summary>
        /// Sized by define.MEMORY_SETTING_FILE_LENGTH, the same 13 bytes as each DEFAULT_*_MEM
        /// array.
        /// </summary>
        public static byte[] memory_setting = new byte[define.MEMORY_SETTING_FILE_LENGTH];   /* 書き込むメモリスイッチ設定 */

        /// <summary>
        /// Set by Initialize, and the same in both languages.
        /// </summary>
        public static string FilterAllFileString;

        /// <summary>
        /// Each command is a fixed byte sequence held in a shared array, so changing one in place
        /// would change that command for every later use.
        /// </summary>
        public static byte[] MEMSW_READ = new byte[] { 0x12, 0x52, 0x00 };                          /* MEMSW取得(Read)コマンド              */
        public static byte[] MEMSW_WRITE = new byte[] { 0x12, 0x4B, 0x00 };                         /* MEMSW設定(Write)コマンド             */
        public static byte[] MEMSW_ACT_FOR_READ = new byte[] { 0x12, 0x52, 0x08 };                  /* ACT.FOR DRIVER取得(Read)コマンド     */
        public static byte[] MEMSW_ACT_FOR_WRITE = new byte[] { 0x12, 0x4B, 0x08 };                 /* ACT.FOR DRIVER設定(Write)コマンド    */
        public static byte[] MEMSW_CORE_SIZE_READ = new byte[] { 0x12, 0x52, 0x0C };               /* INTERALL CORE SIZE情報(Read)コマンド */
        public static byte[] MEMSW_CORE_SIZE_WRITE = new byte[] { 0x12, 0x4B, 0x0C };               /* INTERALL CORE SIZE情報(Write)コマンド */
        public static byte[] MEMSW_PRINT_READ = new byte[] { 0x12, 0x52, 0x0B };                   /* PRINT AREA SIZE情報(Read)コマンド    */
        public static byte[] MEMSW_PRINT_WRITE = new byte[] { 0x12, 0x4B, 0x0B };                   /* PRINT AREA SIZE情報(Write)コマンド   */
        public static byte[] MEMSW_MOBILE1_READ = new byte[] { 0x12, 0x52, 0x0E };                  /* MOBILE SLOT情報(Read)コマンド        */
        public static byte[] MEMSW_MOBILE1_WRITE = new byte[] { 0x12, 0x4B, 0x0E };                 /* MOBILE SLOT情報(Write)コマンド       */
        public static byte[] MEMSW_MOBILE2_READ = new byte[] { 0x12, 0x52, 0x0F };                  /* MOBILE SLOT情報(Read)コマンド        */
        public static byte[] MEMSW_MOBILE2_WRITE = new byte[] { 0x12, 0x4B, 0x0F };                 /* MOBILE SLOT情報(Write)コマンド       */
        public static byte[] MEMSW_MOBILE3_READ = new byte[] { 0x12, 0x52, 0x10 };                  /* MOBILE SLOT情報(Read)コマンド        */
        public static byte[] MEMSW_MOBILE3_WRITE = new byte[] { 0x12, 0x4B, 0x10 };                 /* MOBILE SLOT情報(Write)コマンド       */
        public static byte[] wifi_read_cmd = new byte[] { 0x1b, 0x73, 0x57 };                       /* WiFi設定取得(Read)コマンド           */
        public static byte[] wifi_write_cmd = new byte[] { 0x1b, 0x79, 0x57, 0x49, 0x46, 0x49, 0x3a };  /* WiFi設定(Write)コマンド              */
        public static byte[] PRINTER_INIT = new byte[] { 0x1b, 0x40 };                              /* プリンタ初期化                       */
        public static byte[] PRINTER_PRESENTER_INIT = new byte[] { 0x1d, 0x6c, 0x40, 0x1b, 0x72, 0x40, 0x30 };      /* プレゼンタ初期化               */
        public static byte[] PRINTER_BATTERY_CAPACITY = new byte[] { 0x1d, 0x52, 0x02 };            /* バッテリー残量情報取得               */
        /// <summary>
        /// All four default arrays are 13 bytes. The SM4-21 and SM4-31 versions are identical, and
        /// the JP and US versions differ only at index 1.
        /// </summary>
        public static byte[] DEFAULT_21JP_MEM = new byte[] { 0x00, 0x31, 0x1a, 0x07, 0x1e,
                                                             0x00, 0x00, 0x00, 0x00, 0x00, 0x1e,
                                                             0x33, 0x00 };                          /* SM4-21 JP用デフォルトMEM変数         */
        public static byte[] DEFAULT_21US_MEM = new byte[] { 0x00, 0x30, 0x1a, 0x07, 0x1e,
                                                             0x00, 0x00, 0x00, 0x00, 0x00, 0x1e,
                                                             0x33, 0x00 };                          /* SM4-21 US用デフォルトMEM変数         */
        public static byte[] DEFAULT_31JP_MEM = new byte[] { 0x00, 0x31, 0x1a, 0x07, 0x1e,
                                                             0x00, 0x00, 0x00, 0x00, 0x00, 0x1e,
                                                             0x33, 0x00 };                          /* SM4-31 JP用デフォルトMEM変数         */
        public static byte[] DEFAULT_31US_MEM = new byte[] { 0x00, 0x30, 0x1a, 0x07, 0x1e,
                                                             0x00, 0x00, 0x00, 0x00, 0x00, 0x1e,
                                                             0x33, 0x00 };                          /* SM4-31 US用デフォルトMEM変数         */
        public static string DEFAULT_SSID = "www";                              /* SSID                                 */
        public static string DEFAULT_PASSWORD = "abc";                          /* PASSWORD                             */
        /// <summary>
        /// The network defaults use the text formats LogDataOut parses: addresses as eight hex
        /// digits, ports as hex, DHCP "D" for enabled and connect mode "0" for router.
        /// </summary>
        public static string DEFAULT_IPADDRESS = "C0A87B7B";                    /* IPADDRESS                            */
        public static string DEFAULT_SUBNETMASK = "FFFFFF00";                   /* SUBNET                               */
        public static string DEFAULT_GATEWAY = "C0A87B01";                      /* GATEWAY                              */
        public static string DEFAULT_PORT = "238C";                             /* PORT                                 */
        public static string DEFAULT_DHCP = "D";                                /* DHCP                                 */
        public static string DEFAULT_CONNECT_MODE = "0";                        /* CONNECT MODE                         */
        public static string DEFAULT_CHANNEL = "03";                            /* CHANNEL                              */
        public static string DEFAULT_DIRECT_SSID = "www";                       /* DIRECT SSID                          */
        public static string DEFAULT_DIRECT_PASSWORD = "abc";                   /* DIRECT PASSWORD                      */
        /// <summary>
        /// LogDataOut falls back to these two when the direct-mode entries in wifi_log_str are
        /// null.
        /// </summary>
        public static string DEFAULT_DIRECT_IP = "C0A87B7B";                    /* DIRECT IPADDRESS                     */
        public static string DEFAULT_DIRECT_PORT = "238C";                      /* DIRECT PORT                          */
        public static string DEFAULT_POWER = "0";                               /* POWER                                */
        public static string DEFAULT_REGION = "3";                              /* REGION                               */
        public static string DEFAULT_ENCRYPT = "";                              /* ENCRYPT                              */

        /// <summary>
        /// Standard numeric format strings, where element i pads an integer with leading zeros to i
        /// + 1 digits: 42.ToString(BTNAME_FORMAT[3]) gives "0042", and longer numbers are not cut.
        /// </summary>
        public static string[] BTNAME_FORMAT =
            {	"D1", "D2", "D3", "D4", "D5",
                "D6", "D7", "D8", "D9", "D10" };                        /* BLUETOOT NAME用数値→文字フォーマット変換 */

        /// <summary>
        /// Fills the message, button and file-filter strings for the selected language. Only
        /// "ja-JP" in SelectLang gives Japanese; anything else, null included, gives English. It
        /// only assigns fields, so it can be called again after SelectLang changes.
        /// </summary>
        public static void Initialize()
        {
            if (SelectLang == define.LANG_JAPAN)
            {
                FilterAllFileString = "All files(*.*)|*.*||";
                MESSAGE_TYPE_ERROR_STRING = "エラー";
                MESSAGE_READERR_STRING = "メモリスイッチの読み込みに失敗しました。";
                MESSAGE_WRITEERR_STRING = "メモリスイッチの書き込みに失敗しました。";
                MESSAGE_PRINTERR_STRING = "プリンタエラーです。";
                MESSAGE_INITFILEERR_STRING = "初期化ファイルが読み込めません。";
                MESSAGE_INFOGETERR_STRING = "プリンタ情報が取得できません。";
                MESSAGE_DATAERR_STRING = "データエラーです。";
                MESSAGE_FILEREADERR_STRING = "設定ファイルが読み込めません。";
                BUTTON7_START = "キッティング開始";
                BUTTON7_PROC = "処理中";
                BUTTON1_START = "チェック開始";
                BUTTON1_PROC = "処理中";
            }
            else
            {
                FilterAllFileString = "All files(*.*)|*.*||";
                MESSAGE_TYPE_ERROR_STRING = "Error";
                MESSAGE_READERR_STRING = "Reading of a memory switch went wrong.";
                MESSAGE_WRITEERR_STRING = "Writing of a memory switch went wrong.";
                MESSAGE_PRINTERR_STRING = "It is a printer error.";
                MESSAGE_INITFILEERR_STRING = "An initialization file cannot be read. ";
                MESSAGE_INFOGETERR_STRING = "Printer information is unacquirable. ";
                MESSAGE_DATAERR_STRING = "Data error.";
                MESSAGE_FILEREADERR_STRING = "An Setting file cannot be read. ";
                BUTTON7_START = "KITTING START";
                BUTTON7_PROC = "PROCESSING";
                BUTTON1_START = "CHECK START";
                BUTTON1_PROC = "PROCESSING";
            }
        }

        /// <summary>
        /// Decoded memory-switch values that LogDataOut turns into labelled lines, except
        /// mem_paper_feed_value, which it prints as a number; a code outside a setting's list
        /// prints no line for that setting.
        /// </summary>
        public static int mem_command_mode = 0;         /* COMMAND MODE                         */
        public static int mem_paper_feed = 0;           /* PAPER FEED                           */
        public static int mem_offline_busy = 0;         /* OFFLINE BUSY                         */
        public static int mem_mark_detection = 0;       /* MARK DETECTION                       */
        public static int mem_character_table = 0;      /* CHARACTER TABLE                      */
        public static int mem_paper_density = 0;        /* PAPER DENSITY                        */
        public static int mem_mechanism_speed = 0;      /* MECHANISM SPEED                      */
        public static int mem_paper_feed_value = 0;     /* PAPER FEED VALUE                     */
        public static int mem_act_for_driver = 0;       /* ACT FOR DRIVER                       */
        public static int mem_sound_mode = 0;           /* SOUND MODE                           */
        public static int mem_enable_wlan = 0;          /* ENABLE WLAN                          */
        public static int mem_wlan_mode = 0;            /* WLAN MODE                            */
        public static int mem_density_type = 0;         /* DENSITY TYPE                         */
        public static int mem_auto_off_time = 0;        /* AUTO OFF TIME                        */
        public static int mem_standby_time = 0;         /* STANDBY TIME                         */
        /// <summary>
        /// Printed only when printer_type is the SM4-31 code.
        /// </summary>
        public static int mem_quality_mode = 0;         /* PRINT QUALITY(SM4-31)                */
        public static int mem_usb_class = 0;            /* USB CLASS                            */
        public static int mem_enable_usb = 0;           /* ENALBE USB                           */

        /// <summary>
        /// Null until Initialize runs.
        /// </summary>
        public static string MESSAGE_TYPE_ERROR_STRING;                          /* メッセージタイトル */
        public static string MESSAGE_READERR_STRING;                             /* メッセージ表示 */
        public static string MESSAGE_WRITEERR_STRING;
        public static string MESSAGE_PRINTERR_STRING;
        public static string MESSAGE_INITFILEERR_STRING;
        public static string MESSAGE_INFOGETERR_STRING;
        public static string MESSAGE_DATAERR_STRING;
        public static string MESSAGE_FILEREADERR_STRING;

        /// <summary>
        /// Start and in-progress captions for two buttons, also set by Initialize.
        /// </summary>
        public static string BUTTON7_START;                             /* ボタン文字 */
        public static string BUTTON7_PROC;
        public static string BUTTON1_START;
        public static string BUTTON1_PROC;

    }
}
