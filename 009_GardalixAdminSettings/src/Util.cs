/*
 * Static helpers for the admin settings windows. They include P/Invoke wrappers that read the
 * current Windows user name and a USB drive's serial number, and a check that rejects blank
 * serials. Three message boxes share one caption and differ only in buttons and icon. A parser
 * lists local account names from the output of `net user`.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using AutoDailyDevKit;

namespace Gardalix.AdminSettings
{
    public static class Util
    {
		[System.Runtime.InteropServices.DllImport("advapi32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true, EntryPoint = "GetUserName")]
		public static extern bool GetUserName
			( string name, ref Int32 length);
		[System.Runtime.InteropServices.DllImport("x86\\usblib.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true, EntryPoint = "UsbLibGetSerialNumber")]
		public static extern IntPtr UsbLibGetSerialNumber(int nDrive);
		[System.Runtime.InteropServices.DllImport("x86\\usblib.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true, EntryPoint = "UsbLibFreeMemory")]
		public static extern void UsbLibFreeMemory(IntPtr pMemory);
		/// <summary>
		/// The returned buffer belongs to usblib.dll, so it is copied into a string and then freed
		/// with UsbLibFreeMemory of the same library.
		/// </summary>
		public static string GetUsbSerialNumber(int nDrive)
		{
			IntPtr pSerialNumber = UsbLibGetSerialNumber(nDrive);
			// Marshal.PtrToStringAuto returns null for IntPtr.Zero, so a failed lookup yields
			// null, which IsValidSerialNumber rejects. The string is copied before the native
			// buffer is freed.
			string serialNumber = System.Runtime.InteropServices.Marshal.PtrToStringAuto(pSerialNumber);
			if (pSerialNumber != IntPtr.Zero)
			{
				UsbLibFreeMemory(pSerialNumber);
			}
			return serialNumber;
		}

		public static bool IsValidSerialNumber(string s)
		{
			if (string.IsNullOrEmpty(s)) return false;
			// Whitespace-only input is rejected: "  " trims to "" and returns false. The trimmed
			// value is only tested, never returned.
			s = s.Trim();
			if (string.IsNullOrEmpty(s)) return false;
			return true;
		}

		public static void Info(String msg)
		{
			System.Windows.MessageBox.Show
				( msg
				, Properties.Resources.UiTextAdminSettings
				, System.Windows.MessageBoxButton.OK
				, System.Windows.MessageBoxImage.Asterisk);
		}

		public static void Alert(String msg)
		{
			 System.Windows.MessageBox.Show
				( msg
				, Properties.Resources.UiTextAdminSettings
				, System.Windows.MessageBoxButton.OK
				, System.Windows.MessageBoxImage.Exclamation);
		}

		public static Boolean Confirm(String msg)
		{
				// Returns true only when Yes is chosen; every other result gives false.
				return System.Windows.MessageBox.Show
					( msg
					, Properties.Resources.UiTextAdminSettings
					, System.Windows.MessageBoxButton.YesNo
					, System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.Yes;
		}

		public static List<String> GetUserAccountNames()
		{
			var result = new List<String>();
			try
			{
				var p = new Process()
				{
					StartInfo = new ProcessStartInfo()
					{
						FileName = "net",
						Arguments = "user",
						RedirectStandardOutput = true,
						UseShellExecute = false
					}
				};
				p.Start();
				// The output is read before waiting, so a listing larger than the pipe buffer
				// cannot block the child.
				var output = p.StandardOutput.ReadToEnd();
				p.WaitForExit();
				p.Dispose();
				var lines = output.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries).ToList();
				// If the output has no non-empty lines, RemoveAt(-1) throws, and the catch below
				// returns an empty list.
				lines.RemoveAt(lines.Count - 1);
				// Discards every line up to and including the first one that starts with eight
				// dashes. If no such line exists, nothing is left and the result is empty.
				while (lines.Count > 0)
				{
					var s = lines[0];
					lines.RemoveAt(0);
					if (s.IndexOf("--------") == 0) break;
				}
				foreach (var t in lines)
				{
					// Rows are split on runs of spaces, so "Administrator   Guest" adds two names.
					foreach (var u in t.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
						result.Add(u);
				}
			}
			catch (Exception)
			{
			}
			return result;
		}

		public static String GetUserName()
		{
			Int32 nLength = 256;
			String strUserName = new String('0', nLength);
			GetUserName(strUserName, ref nLength);
			// GetUserName reports a length that counts the terminating null character, and the -1
			// drops it from the result.
			return strUserName.Substring(0, nLength - 1);
		}

    }
}
