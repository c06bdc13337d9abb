/*
 * Wraps the Windows Terminal Services API to tell whether any session on the local machine is in
 * the Active state. ActiveSessionExist asks WTSEnumerateSessions for the session array and copies
 * each native WTS_SESSION_INFO into a managed list by stepping a pointer through the buffer. It
 * then frees the buffer with WTSFreeMemory and looks for an Active entry. The enums and the struct
 * mirror native layouts, so their member order decides the numeric values the API uses. The result
 * is a bool plus a short English message; errors return false rather than throwing.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace RecoveryTool.Utilities
{
    /// <summary>
    /// Win32 APIを呼び出すネイティブメソッド クラス
    /// </summary>
    public static class Win32Native
    {
        public static readonly int CSIDL_APPDATA = 0x001a;
        public static readonly int CSIDL_LOCAL_APPDATA = 0x001c;
        public static readonly int CSIDL_FLAG_CREATE = 0x8000;

        /// <summary>
        /// WTSEnumerateSessions用 接続状態構造体
        /// </summary>
        public enum ConnectionState
        {
            /// <summary>
            /// ローカルクライアントまたはリモートクライアントのいずれかから接続してアクティブ化したユーザ。
            /// このステータスでユーザがリモートクライアントに接続する際にセッションロック状態にある場合がある
            /// </summary>
            Active,

            /// <summary>
            /// ユーザは、ターミナルサーバに接続するリモートクライアントから接続しています。
            /// </summary>
            Connected,

            /// <summary>
            /// セッションは作成されていますが、クライアントはまだ接続を開始していません。
            /// </summary>
            ConnectQuery,

            /// <summary>
            /// ターミナルサーバですが、クライアントは別のターミナルサーバセッションをシャドウ（ミラーリング）しています。
            /// </summary>
            Shadowing,

            /// <summary>
            /// ターミナルサーバから切断されたユーザ。
            /// </summary>
            Disconnected,

            /// <summary>
            /// セッション作成中。
            /// </summary>
            Idle,

            /// <summary>
            /// クライアントからの接続を待機中。
            /// </summary>
            Listening,

            /// <summary>
            /// セッションはエラーのためにリセットしています。
            /// </summary>
            Reset,

            /// <summary>
            /// ターミナルサーバーは内部エラーが発生したことにより待機中。
            /// </summary>
            Down,

            /// <summary>
            /// セッションの初期化中。
            /// </summary>
            Initializing
        }

        /// <summary>
        /// WTSQuerySessionInformation用 取得項目
        /// </summary>
        public enum WTS_INFO_CLASS
        {
            /// <summary>
            /// Members are numbered from 0 in declaration order, matching the native enumeration.
            /// An inserted or reordered member would request a different item.
            /// </summary>
            WTSInitialProgram,
            WTSApplicationName,
            WTSWorkingDirectory,
            WTSOEMId,
            WTSSessionId,
            WTSUserName,
            WTSWinStationName,
            WTSDomainName,
            WTSConnectState,
            WTSClientBuildNumber,
            WTSClientName,
            WTSClientDirectory,
            WTSClientProductId,
            WTSClientHardwareId,
            WTSClientAddress,
            WTSClientDisplay,
            WTSClientProtocolType,
            WTSIdleTime,
            WTSLogonTime,
            WTSIncomingBytes,
            WTSOutgoingBytes,
            WTSIncomingFrames,
            WTSOutgoingFrames,
            WTSClientInfo,
            WTSSessionInfo,
            WTSConfigInfo,
            WTSValidationInfo,
            WTSSessionAddressV4,
            WTSIsRemoteSession
        }

        // WTSEnumerateSessionsで使う構造体
        public struct WTS_SESSION_INFO
        {
            /// <summary>
            /// Field order and types follow the native structure that Marshal.PtrToStructure reads:
            /// a 32-bit ID, a string pointer, then the state. With default padding this is 24 bytes
            /// in a 64-bit process and 12 bytes in a 32-bit one.
            /// </summary>
            public UInt32 SessionID;   //セッションID 0は、Windows OSサービスで使われるセッションID リモートデスクトップ接続ユーザには、セッションIDが付与される

            /// <summary>
            /// LPTStr is the Unicode form on NT-based Windows, matching the W entry point that
            /// CharSet.Auto selects. The text is copied into a managed string during
            /// PtrToStructure.
            /// </summary>
            [MarshalAs(UnmanagedType.LPTStr)]
            public String WinStationName;    //ウインド名(ネイティブセッションは「Console」,リモートデスクトップ接続セッションは「RDP-Tcp#X(X＝接続順、1から順に増加)

            /// <summary>
            /// Read as a 32-bit value that maps to ConnectionState by position, with 0 being
            /// Active.
            /// </summary>
            public ConnectionState State;    //接続状態
        } // end of WTS_SESSION_INFO Structure

        /// <summary>
        /// WTSFreeMemory関数
        /// http://msdn.microsoft.com/en-us/library/aa383920.aspx
        /// </summary>
        [DllImport("wtsapi32.dll")]
        public static extern void WTSFreeMemory(IntPtr memory);

        /// <summary>
        /// WTSEnumerateSessions関数
        /// http://msdn.microsoft.com/en-us/library/aa383826.aspx
        /// </summary>
        /// <param name="hServer"></param>
        /// <param name="reserved"></param>
        /// <param name="version"></param>
        /// <param name="sessionInfo"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        [DllImport("wtsapi32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        public static extern int WTSEnumerateSessions(
            IntPtr hServer,
            [MarshalAs(UnmanagedType.U4)] Int32 reserved,
            [MarshalAs(UnmanagedType.U4)] Int32 version,
            ref IntPtr sessionInfo,
            [MarshalAs(UnmanagedType.U4)] ref Int32 count);

        public static bool ActiveSessionExist(out string message)
        {
            // Starts true and is cleared on every failure path, so true comes back only when an
            // Active session was found.
            bool isActiveSessionExist = true;
            message = null;
            try
            {
                IntPtr sessionInfo = IntPtr.Zero;
                int sessionCount = 0;

                // IntPtr.Zero targets the local server, and the version must be 1. On success,
                // sessionInfo points to sessionCount consecutive structures owned by the API.
                int sessionEnumerate = WTSEnumerateSessions(IntPtr.Zero, 0, 1, ref sessionInfo, ref sessionCount);
                // Stride between array elements: with a 24-byte struct, element i starts at
                // sessionInfo + i*24.
                int dataSize = Marshal.SizeOf(typeof(WTS_SESSION_INFO));
                // The address is kept as an Int64 so the arithmetic works for both 32-bit and
                // 64-bit pointers.
                Int64 currentSession = (Int64)sessionInfo;
                // Nonzero means success; zero leaves nothing to free.
                if (sessionEnumerate != 0)
                {
                    List<WTS_SESSION_INFO> sessions = new List<WTS_SESSION_INFO>();
                    for (int i = 0; i < sessionCount; i++)
                    {
                        WTS_SESSION_INFO si = (WTS_SESSION_INFO)Marshal.PtrToStructure((System.IntPtr)currentSession, typeof(WTS_SESSION_INFO));
                        sessions.Add(si);
                        currentSession += dataSize;
                    }
                    // The buffer is freed only after every element has been copied, since the
                    // managed copies no longer refer to it.
                    WTSFreeMemory(sessionInfo);

                    // UInt32.MaxValue serves as the not-found marker, and the first Active session
                    // ends the search.
                    uint active_session_id = UInt32.MaxValue;
                    foreach (WTS_SESSION_INFO session in sessions)
                    {
                        if (session.State == ConnectionState.Active)// Activedをさがす
                        {
                            active_session_id = session.SessionID;
                            break;
                        }
                    }
                    if (active_session_id == UInt32.MaxValue)
                    {
                        message = " Logon active session is not exist";
                        isActiveSessionExist = false;
                    }
                    else
                    {
                        message = " Logon active session is exist";
                    }
                }
                else
                {
                    message = "Failed to get session information";
                    isActiveSessionExist = false;
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a failed interop call, is reported through message and
                // false instead of propagating.
                message = ex.Message;
                isActiveSessionExist = false;
            }
            return isActiveSessionExist;
        }
    }
}
