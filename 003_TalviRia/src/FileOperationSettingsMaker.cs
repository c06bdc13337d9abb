/*
 * Builds the file-operation monitor's settings from a PolicyInfo. Numeric policy codes become
 * on/off flags, and string lists are trimmed with blank entries dropped. The blacklist folder list
 * is also environment-expanded and widened with each path's Windows short form. GetShortPath wraps
 * the kernel32 call for that step, and Message is an optional callback that receives expansion
 * errors.
 */
using adjson;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace TalviRia
{
    public static class FileOperationSettingsMaker
    {
        /// <summary>
        /// Invoked with ?. everywhere, so leaving it null just silences the reports.
        /// </summary>
        public static Action<string> Message { get; set; }

        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        private static extern UInt32 GetShortPathName(
            [MarshalAs(UnmanagedType.LPTStr)] string lpszLongPath,
            [MarshalAs(UnmanagedType.LPTStr)] StringBuilder lpszShortPath,
            UInt32 cchBuffer);

        /// <summary>
        /// Returns the short form of path, or an empty string when the API returns zero to signal
        /// failure, so callers can test the result with IsNullOrEmpty.
        /// </summary>
        private static string GetShortPath(string path)
        {
            StringBuilder shortPath = new StringBuilder(1024);
            if (GetShortPathName(path, shortPath, (UInt32)shortPath.Capacity) == 0)
            {
                return "";
            }
            return shortPath.ToString();
        }

        public static Monitor.FileOperationManager.ManagerSettings MakeScanSetting(PolicyInfo policyInfo)
        {
            // Starts empty so that a null s0167 gives an empty blacklist rather than null.
            string[] excludeList = new string[] { };

            // Except also removes duplicate entries, compared case-insensitively after trimming,
            // so each surviving path is expanded only once.
            if (policyInfo.s0167 != null)
            {
                // On 64-bit Windows "%ProgramFiles%" is dropped from the list, and on 32-bit the
                // two other Program Files variables are dropped, after trimming and before
                // expansion.
                excludeList = policyInfo.s0167
                    .Select(i => i?.Trim())
                    .Except(Environment.Is64BitOperatingSystem ? new string[] { "%ProgramFiles%" } : new string[] { "%ProgramFiles(x86)%","%ProgramW6432%" }, StringComparer.OrdinalIgnoreCase)
                    .Select(i =>
                    {
                        // An entry that fails to expand is reported through Message and becomes
                        // empty, and the following Where drops it. This includes a null entry,
                        // whose Trim throws here.
                        string expandPath = "";
                        try
                        {
                            expandPath = Environment.ExpandEnvironmentVariables(i.Trim());
                        }
                        catch (Exception ex)
                        {
                            Message?.Invoke($"Environment.ExpandEnvironmentVariables error: {ex.ToString()}");
                        }
                        return expandPath;
                    })
                    .Where(i => !string.IsNullOrEmpty(i))
                    .SelectMany(i =>
                    {
                        // Each path contributes itself, plus its short form when the two differ
                        // ignoring case. A path whose short form can't be obtained, or matches it,
                        // adds only itself.
                        string shortPath = GetShortPath(i);

                        if (!string.IsNullOrEmpty(shortPath) && string.Compare(i, shortPath, true) != 0)
                        {
                            return new string[] { i, shortPath };
                        }
                        return new string[] { i };
                    })
                    .ToArray();
            }

            // s0152 selects extension filtering: 1 enables only the user list, 2 only the default
            // list, 3 both, and any other value neither. s0157 and s0166 turn their features on
            // for any nonzero value.
            return new Monitor.FileOperationManager.ManagerSettings()
            {

                #region 拡張子フィルタ機能

                DoUserExtFiltering = (policyInfo.s0152 == 1 || policyInfo.s0152 == 3),
                UserFilteringExt = (policyInfo.s0154 == null) ? new string[] { } :
                                    policyInfo.s0154
                                    .Select(i => i.Trim())
                                    .Where(i => !string.IsNullOrEmpty(i))
                                    .ToArray(),
                DoDefaultExtFiltering = (policyInfo.s0152 == 2 || policyInfo.s0152 == 3),
                #endregion

                MonitoringFileCopyAndDelete = policyInfo.s0157 != 0,

                #region ファイルパス・ファイル名監視機能

                MonitoringFileNameAndFolderPath = (policyInfo.s0159 == null) ? new string[] { } :
                                                    policyInfo.s0159
                                                        .Select(i => i.Trim())
                                                        .Where(i => !string.IsNullOrEmpty(i))
                                                        .ToArray(),
                #endregion

                #region ブラックリスト機能

                BlackListMonitoring = (policyInfo.s0166 != 0),
                BlackListFolderPath = excludeList,
                #endregion

            };
        }
    }
}
