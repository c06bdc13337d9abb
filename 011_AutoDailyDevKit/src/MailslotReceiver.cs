/*
 * Receives fixed-size structs from a Windows mailslot and hands each one to a callback. Create
 * only stores the slot name and an optional error-text callback. Init<T> allocates one unmanaged
 * buffer sized for T, creates the mailslot, optionally open to all accounts, and starts a timer
 * that drains pending messages, marshalling each into a T for the action. Uninit stops the timer
 * and, under lockObj, closes the handle and frees the buffer.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using NorlaDor;

namespace AutoDailyDevKit
{
    public class MailslotReceiver
    {
        private string mailslotName;
        private Action<string> message;

        private IntPtr hMailslot = IntPtr.Zero;
        private IntPtr buffer = IntPtr.Zero;

        private Timer checkTimer = null;

        /// <summary>
        /// Guards hMailslot and buffer: overlapping timer callbacks and Uninit take it, so no two
        /// reads share the buffer and nothing is freed while a read uses it.
        /// </summary>
        private readonly object lockObj = new object();

        public static MailslotReceiver Create(string mailslotName, Action<string> message = null)
        {
            return new MailslotReceiver(mailslotName, message);
        }

        private MailslotReceiver(string mailslotName, Action<string> message)
        {
            this.mailslotName = mailslotName;
            this.message = message;
        }

        /// <summary>
        /// Returns at once whenever hMailslot is nonzero, so a repeated Init neither allocates a
        /// second buffer nor starts a second timer; once Uninit zeroes the handle, Init can run
        /// again.
        /// </summary>
        public void Init<T>(Action<T> action, bool bAllAccess = false)
        {
            if (hMailslot != IntPtr.Zero)
            {
                return;
            }

            var structT = Marshal.SizeOf(typeof(T));

            // The buffer holds exactly one marshalled T, for example 2056 bytes for
            // NotifyUsbWpdChangeInfo, and every read requests that many bytes.
            buffer = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(T)));

            if (bAllAccess)
            {
                Win32NativeApi.SECURITY_DESCRIPTOR sd = new Win32NativeApi.SECURITY_DESCRIPTOR();
                Win32NativeApi.InitializeSecurityDescriptor(ref sd, Win32NativeApi.SECURITY_DESCRIPTOR_REVISION);
                // A present but null DACL grants every account full access to the mailslot, which
                // is what bAllAccess selects.
                Win32NativeApi.SetSecurityDescriptorDacl(ref sd, true, IntPtr.Zero, false);

                // SECURITY_DESCRIPTORからnativeメモリを確保
                IntPtr ptrSd = Marshal.AllocHGlobal(Marshal.SizeOf(sd));
                if (ptrSd != IntPtr.Zero)
                {
                    // SECURITY_DESCRIPTORをnativeメモリにコピー
                    Marshal.StructureToPtr(sd, ptrSd, false);

                    Win32NativeApi.SECURITY_ATTRIBUTES sa = new Win32NativeApi.SECURITY_ATTRIBUTES() {
                        nLength = Marshal.SizeOf(typeof(Win32NativeApi.SECURITY_ATTRIBUTES)),
                        lpSecurityDescriptor = ptrSd,
                        bInheritHandle = true
                    };

                    // Mailslot作成
                    hMailslot = Win32NativeApi.CreateMailslot(mailslotName, 0, 0, ref sa);
                    // On failure the error code goes to the message callback if one was given, and
                    // the timer still starts; with an invalid handle GetMailslotInfo fails, so
                    // each tick leaves at once.
                    if (hMailslot == new IntPtr((int)Win32NativeApi.INVALID_HANDLE_VALUE))
                    {
                        if (message != null)
                        {
                            message(string.Format("CreateMailslot() ErrorCode:{0}", Marshal.GetLastWin32Error()));
                        }
                    }

                    // SECURITY_DESCRIPTOR用のnativeメモリを解放
                    Marshal.FreeHGlobal(ptrSd);
                }
            }
            else
            {
                // Mailslot作成
                hMailslot = Win32NativeApi.CreateMailslot(mailslotName, 0, 0, IntPtr.Zero);
                if (hMailslot == new IntPtr((int)Win32NativeApi.INVALID_HANDLE_VALUE))
                {
                    if (message != null)
                    {
                        message(string.Format("CreateMailslot() ErrorCode:{0}", Marshal.GetLastWin32Error()));
                    }
                }
            }

            // Timer設定
            checkTimer = new Timer((state) =>
            {
                // Runs at once and then every 1000 ms on a thread-pool thread; these locals only
                // receive GetMailslotInfo's outputs.
                uint maxMessageSize = 0;
                uint nextSize = 0;
                uint numberOfMessages = 0;
                uint readTimeout = 0;

                // 受信データ確認
                while (true)
                {
                    bool readResult;
                    T data;
                    // After Uninit hMailslot is zero, so GetMailslotInfo fails and the loop ends.
                    lock (lockObj)
                    {
                        // Each tick drains every queued message and stops when none remains or a
                        // call fails; both native calls sit inside the lock so Uninit cannot close
                        // the handle or free the buffer during a read.
                        if (!Win32NativeApi.GetMailslotInfo(hMailslot, ref maxMessageSize, ref nextSize, ref numberOfMessages, ref readTimeout))
                        {
                            break;
                        }
                        if (nextSize == uint.MaxValue)
                        {
                            // nextSizeが-1の場合はメールスロットにデータはない
                            break;
                        }

                        // 受信データ取得
                        var readMessageByte = 0u;
                        readResult = Win32NativeApi.ReadFile(hMailslot, buffer, (uint)Marshal.SizeOf(typeof(T)), ref readMessageByte, IntPtr.Zero);
                        var lastError = Marshal.GetLastWin32Error();
                        // The struct is copied out of the buffer before the lock is released,
                        // since the next read or Uninit may overwrite or free it.
                        data = (T)Marshal.PtrToStructure(buffer, typeof(T));
                    }

                    // エラー時はループを抜ける
                    if (readResult == false)
                    {
                        break;
                    }
                    // The action runs outside the lock, so a slow handler does not hold up Uninit
                    // or another tick's read.
                    if (action != null)
                    {
                        action(data);
                    }
                }
            }, null, 0, 1000);
        }

        public void Uninit()
        {
            if (checkTimer != null)
            {
                checkTimer.Dispose();
            }

            // Timer.Dispose does not wait for a running callback; the lock does.
            lock (lockObj)
            {
                // Zeroing both fields lets a repeated Uninit skip the close and free, and lets
                // Init run again.
                if (hMailslot != IntPtr.Zero)
                {
                    Win32NativeApi.CloseHandle(hMailslot);
                    hMailslot = IntPtr.Zero;
                }

                if (buffer != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(buffer);
                    buffer = IntPtr.Zero;
                }
            }
        }
    }

}
