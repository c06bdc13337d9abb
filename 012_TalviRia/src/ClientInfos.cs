using TalviRia;
using System;

namespace TalviRia
{
    /// <summary>
    /// Has no members.
    /// </summary>
    public class BaseInfos
    {
    }

    /// <summary>
    /// Inventory record for one client PC; most hardware values are kept as strings.
    /// </summary>
    public class ClientInfos
    {
        #region クライアント情報
        /// <summary>
        /// ホスト名
        /// </summary>
        public string HostName { get; set; }

        /// <summary>
        /// IPアドレス
        /// </summary>
        public string IpAddress { get; set; }

        /// <summary>
        /// ドメイン名(ワークグループの場合はワークグループ名)
        /// </summary>
        public string DomainName { get; set; }

        /// <summary>
        /// 搭載メモリ
        /// </summary>
        public string PhysicalMemory { get; set; }

        /// <summary>
        /// OS情報
        /// </summary>
        public string OsInfo { get; set; }

        /// <summary>
        /// OS詳細情報
        /// </summary>
        public string OsDetailInfo { get; set; }

        /// <summary>
        /// サービスパック情報
        /// </summary>
        public string ServicePackInfo { get; set; }

        /// <summary>
        /// PCメーカー情報
        /// </summary>
        public string PcMaker { get; set; }

        /// <summary>
        /// PC型番情報
        /// </summary>
        public string PcModel { get; set; }

        /// <summary>
        /// 64ビットOS
        /// </summary>
        public bool Is64bitOs { get; set; }

        /// <summary>
        /// BIOS情報
        /// </summary>
        public string BiosMaker { get; set; }

        /// <summary>
        /// BIOSのバージョン
        /// </summary>
        public string BiosVersion { get; set; }

        /// <summary>
        /// SMBIOSのバージョン
        /// </summary>
        public string SmBiosVersion { get; set; }

        /// <summary>
        /// マザーボードメーカー
        /// </summary>
        public string MotherBoardMaker { get; set; }

        /// <summary>
        /// マザーボード製品名
        /// </summary>
        public string MotherBoardProductName { get; set; }

        public string MotherBoardVersion { get; set; }

        /// <summary>
        /// 仮想OSかどうか
        /// </summary>
        public bool IsVirtualMachine { get; set; }

        /// <summary>
        /// GPS座標
        /// </summary>
        public string GpsCoordinate { get; set; }

        /// <summary>
        /// GPS座標フェッチ時間
        /// </summary>
        public DateTime GpsFetchTime { get; set; }

        /// <summary>
        /// ライセンス有効化方法 0:ファイル / 1:ネットワーク
        /// </summary>
        public string LicenseActivationType { get; set; }

        /// <summary>
        /// プロダクトID
        /// </summary>
        public string ProductId { get; set; }

        /// <summary>
        /// Windowsパスワード使っているか
        /// </summary>
        public bool UseLoginPassword { get; set; }

        /// <summary>
        /// 端末自動ログオン状態
        /// </summary>
        public bool AutoLogin { get; set; }

        /// <summary>
        /// リモートロック状態(0:解除中, 1:ロック中, -1:要求中)
        /// </summary>
        public int RemoteLockState { get; set; }
        /// <summary>
        /// リモートロック状態変更時間
        /// </summary>
        public DateTime LockStateChangeTime { get; set; }

        /// <summary>
        /// パスワードが初期化されているかどうか
        /// </summary>
        public bool PasswordReset { get; set; }
        /// <summary>
        /// パスワードが初期化された時間
        /// </summary>
        public DateTime PasswordResetTime { get; set; }

        /// <summary>
        /// リモートワイプ状態(0:解除中, 1:ワイプ中, -1:要求中)
        /// </summary>
        public int RemoteWipeState { get; set; }
        /// <summary>
        /// リモートワイプ状態変更時間
        /// </summary>
        public DateTime RemoteWipeStateChangeTime { get; set; }

        /// <summary>
        /// winSATの値
        /// </summary>
        public string WinSat { get; set; }

        /// <summary>
        /// システムドライブ情報
        /// </summary>
        public class SystemDriveInfo
        {
            /// <summary>
            /// Stored as an int, not a character.
            /// </summary>
            public int DriveLetter { get; set; }
            /// <summary>
            /// Both sizes are long so volumes above 2 GB do not overflow.
            /// </summary>
            public long TotalVolume { get; set; }
            public long FreeSpace { get; set; }
        }
        /// <summary>
        /// システムドライブ情報
        /// </summary>
        public SystemDriveInfo AboutSystemDrive { get; set; }

        /// <summary>
        /// ターミナルID
        /// </summary>
        public enum emTerminalId
        {
            WIN = 1,
            MAC = 2,
            ANDROID = 3,
            IOS = 4,
            CHROME = 5
        };
        /// <summary>
        /// ターミナルID
        /// </summary>
        public emTerminalId TerminalId { get; set; }

        /// <summary>
        /// ディスプレイオフ時間 AC時
        /// </summary>
        public int DisplayOffTimeAC { get; set; }

        /// <summary>
        /// ディスプレイオフ時間 DC時
        /// </summary>
        public int DisplayOffTimeDC { get; set; }

        /// <summary>
        /// スリープ時間 AC時
        /// </summary>
        public int SleepEntryTimeAC { get; set; }

        /// <summary>
        /// スリープ時間 DC時
        /// </summary>
        public int SleepEntryTimeDC { get; set; }

        #endregion
    }
}
