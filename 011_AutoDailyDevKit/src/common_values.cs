namespace AutoDailyDevKit
{
    /// <summary>
    /// Encryption status
    /// </summary>
    public enum EncryptionMode
    {
        /// <summary>
        /// Explicit values, so reordering members does not change any stored or compared number.
        /// </summary>
        None = 0,
        ZipCrypto = 1,
        AES256 = 2,
    }

    /// <summary>
    /// The provider values are single bits, so providers can be combined with bitwise OR and tested
    /// with AND. NONE is 0, which no bit test can detect.
    /// </summary>
    public enum WSC_SECURITY_PROVIDER : byte
    {
        WSC_SECURITY_PROVIDER_FIREWALL = 0x1,
        WSC_SECURITY_PROVIDER_AUTOUPDATE_SETTINGS = 0x2,
        WSC_SECURITY_PROVIDER_ANTIVIRUS = 0x4,
        WSC_SECURITY_PROVIDER_ANTISPYWARE = 0x8,
        WSC_SECURITY_PROVIDER_INTERNET_SETTINGS = 0x10,
        WSC_SECURITY_PROVIDER_USER_ACCOUNT_CONTROL = 0x20,
        WSC_SECURITY_PROVIDER_SERVICE = 0x40,
        WSC_SECURITY_PROVIDER_NONE = 0
    }

    public enum WSC_SIGNATURE_STATUS : byte
    {
        /// <summary>
        /// A single status value, not a bit flag.
        /// </summary>
        UP_TO_DATE = 0x0,
        OUT_OF_DATE = 0x10,
    }

    public enum WSC_SCANNER_SETTINGS : byte
    {
        /// <summary>
        /// Byte-sized values, kept distinct from the provider bits above.
        /// </summary>
        SCANNER_UNKNOWN = 0x1,
        SCANNER_RUNNING = 0x10,
    }

    /// <summary>
    /// error codes
    /// </summary>
    public enum ErrorCodes
    {
        /// <summary>
        /// no error
        /// </summary>
        USBFLT_NO_ERROR = 0x0,

        /// <summary>
        /// user is not logged in
        /// </summary>
        USBFLT_ERR_USER_NOT_LOGGED_IN = 1000,

        /// <summary>
        /// there is no user logged in
        /// </summary>
        USBFLT_ERR_USER_NOT_FOUND = 1001,

        /// <summary>
        /// IPC works fail
        /// </summary>
        USBFLT_ERR_FAILED_IPC = 1002,

        /// <summary>
        /// failed to create temporary directory
        /// </summary>
        USBFLT_ERR_FAILED_CREATE_TEMP_DIR = 1003,

        /// <summary>
        /// Failed to copy temporary file.
        /// </summary>
        USBFLT_ERR_FAILED_COPY_TEMP_FILE = 1004,

        /// <summary>
        /// Failed to copy the encrypted zip file to the file server.
        /// </summary>
        USBFLT_ERR_FAILED_COPY_ENC_ZIP = 1005,
    }

    /// <summary>
    /// 製造取引先
    /// </summary>
    public enum OemType
    {
        /// <summary>
        /// No explicit values: each member's number is its position. If these numbers are stored,
        /// insert new members only at the end.
        /// </summary>
        GARDALIX,
        ELRENEX,
        PELDAREL,
        FENLANIX,
        WELBEZA,
        ZALMETO,
        TELVOBEX,
        RALRANOR,
        BELVOVIA,
        No1,
        SOLMETOR,
        ELDETIA,
        POLICE,
        RISKMONITOR,
        MELSANEX,
        THxGIGA,
        AHKUNHR,
        SysaVel,
        GALVOZA,
        ZALMETO2,
        Type1,
    }
}
