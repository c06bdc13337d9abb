/*
 * Collects Windows inventory data: WMI rows for memory, printers, network adapters, processors,
 * sound devices, hotfixes, startup commands and local accounts; versions and MD5 hashes of the
 * application's own binaries; and an assessment of installed software against OVAL definitions
 * downloaded from the MyJVN API. The assessment starts in GetJvnSpecificSoftware, which uses
 * GetBenchmarkId and per-rule downloads. CheckSucceeded then parses each definition, and Check
 * walks its criteria tree, calling CheckTest for every criterion. CheckTest reads files and
 * registry values through FormatVersion, TrimFrill, ReadFromReg, RegPathMatched and
 * MapFileAndCheckSum. The only shared state is the static Message callback, through which
 * collectors report the errors they swallow, so callers assign it first if they want those errors.
 * ScanSetting is a separate settings holder whose scan roots are computed on demand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using AutoDailyDevKit;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Net;
using System.Text.RegularExpressions;
using NorlaDor;
using System.Xml.Linq;
using Ionic.Zip;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Win32;


namespace TalviRia
{
    /// <summary>
    /// Static helpers that build inventory records from WMI queries, file version data, the
    /// registry and OVAL definitions fetched from the JVN API. Most collectors catch their own
    /// exceptions, report them through Message and return whatever was gathered up to the failure.
    /// It lives in namespace TalviRia, where its callers (005, 014, 023) name it.
    /// </summary>
    public class GetInfoApi
    {
        #region DLL IMPORT

        // HEADERSUM, CHECKSUM
        [DllImport("imagehlp.dll", CharSet = CharSet.Unicode)]
        private static extern uint MapFileAndCheckSum([MarshalAs(UnmanagedType.LPTStr)] string fileName,
                                                      out uint headerSum, out uint checkSum);

        #endregion

        /// <summary>
        /// Receives the error text every collector reports after catching an exception. Each call
        /// site checks it for null first, so leaving it unset silences those errors without
        /// throwing.
        /// </summary>
        public static Action<string> Message { get; set; }

        /// <summary>
        /// 緯度経度をGPSから取得
        /// </summary>
        public static string GetGPS()
        {
            throw new Exception();
        }

        /// <summary>
        /// デバッグモード判定 (HKLM の Debug 値が 1、014 と同じ判定)
        /// </summary>
        public static bool CheckDebugMode()
        {
            return AutoDailyDevKit.CommonFunc.ReadFromReg<int>("Debug") == 1;
        }

        /// <summary>
        /// 最初の IPv4 アドレス (adjson.UserPcInfo)。取得できなければ空文字
        /// </summary>
        public static string GetFirstIPAddress()
        {
            try
            {
                return adjson.UserPcInfo.getIpaddress();
            }
            catch (Exception ex)
            {
                Message?.Invoke("GetFirstIPAddress error: " + ex.ToString());
                return "";
            }
        }

        /// <summary>
        /// OS 名 (adjson.UserPcInfo、Environment.OSVersion)
        /// </summary>
        public static string GetOSCaption()
        {
            // Unlike GetFirstIPAddress and GetPhysicalMemory there is no try block here, so an
            // exception from getOsVersion reaches the caller instead of becoming "".
            return adjson.UserPcInfo.getOsVersion();
        }

        /// <summary>
        /// 物理メモリ (バイト数、WMI Win32_ComputerSystem)。取得できなければ空文字
        /// </summary>
        public static string GetPhysicalMemory()
        {
            try
            {
                return adjson.UserPcInfo.getMemsize();
            }
            catch (Exception ex)
            {
                Message?.Invoke("GetPhysicalMemory error: " + ex.ToString());
                return "";
            }
        }

        /// <summary>
        /// 機微情報スキャン設定 (005 PrivateInfoSettingsMaker / PrivateInfoManager)
        /// </summary>
        public class ScanSetting
        {
            public bool DoThresholdScan { get; set; }
            public int ThresholdNum { get; set; }
            public bool DoFileNameScan { get; set; }
            public string[] FileNames { get; set; } = new string[] { };
            public bool DoQuickScan { get; set; }
            public bool DoFullScan { get; set; }
            public List<string> ScanExtensions { get; set; } = new List<string>();
            /// <summary>
            /// 10 * 1024 * 1024 is 10,485,760 bytes, computed as int and widened to long;
            /// MaxFileSizeForHash uses the same default.
            /// </summary>
            public long MaxFileSize { get; set; } = 10 * 1024 * 1024;
            public IEnumerable<string> DoNotScanDirectories { get; set; } = new string[] { };
            public bool UseCache { get; set; }
            /// <summary>
            /// Plain string concatenation adds no separator, so SettingFolderPath must already end
            /// with one for the cache folder to sit inside it.
            /// </summary>
            public string CacheDirectory { get; set; } = AutoDailyDevKit.GlobalParams.SettingFolderPath + @"PrivateInfoCache\";
            public long PdfScanPageNum { get; set; } = 50;
            public long MaxFileSizeForHash { get; set; } = 10 * 1024 * 1024;

            /// <summary>
            /// Backing field for ScanDirectories; null means the flag-based default applies, and
            /// assigning null restores that default.
            /// </summary>
            private IEnumerable<string> scanDirectories;

            /// <summary>
            /// Unless set, a full scan covers every fixed drive and a quick scan the user's
            /// profile folder; with neither flag nothing is scanned.
            /// </summary>
            public IEnumerable<string> ScanDirectories
            {
                get
                {
                    if (scanDirectories != null)
                        return scanDirectories;
                    // The full-scan flag is tested first, so with both flags set the fixed drives
                    // win. The drive list is read on every get and not cached; for example, two
                    // fixed drives give their two root paths.
                    if (DoFullScan)
                        return DriveInfo.GetDrives().Where(i => i.DriveType == DriveType.Fixed).Select(i => i.RootDirectory.FullName).ToArray();
                    if (DoQuickScan)
                        return new[] { Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) };
                    return new string[] { };
                }
                set { scanDirectories = value; }
            }
        }

        /// <summary>
        /// Maps Environment.OSVersion to the MyJVN benchmark id. A non-NT platform, or a major
        /// version other than 6 or 10, leaves osArch empty, so the method returns false with
        /// benchmarkId "" and the caller returns an empty list before downloading any rule.
        /// </summary>
        private static bool GetBenchmarkId(out string benchmarkId)
        {
            benchmarkId = "";
            string osArch = "";

            OperatingSystem osInfo = Environment.OSVersion;

            if (osInfo.Platform == PlatformID.Win32NT)
            {
                if (osInfo.Version.Major == 6)
                {
                    // Minor 0 and any minor above 3 match no case and leave osArch empty; minors 2
                    // and 3 both map to the same win8 prefix.
                    switch (osInfo.Version.Minor)
                    {
                        case 0:
                            break;
                        case 1:
                            osArch = "win7";
                            break;
                        case 2:
                            osArch = "win8";
                            break;
                        case 3:
                            osArch = "win8";
                            break;
                    }
                }
                else if (osInfo.Version.Major == 10)
                {
                    osArch = "win10";
                }
            }

            if (string.IsNullOrEmpty(osArch))
            {
                return false;
            }

            // Uses the OS bitness, not the process bitness, so major 10 on a 64-bit OS gives
            // "win10-64-vc" even from a 32-bit process; 32-bit 6.1 gives "win7-32-vc".
            benchmarkId = string.Format("{0}-{1}-vc", osArch, Environment.Is64BitOperatingSystem ? "64" : "32");
            return true;
        }

        /// <summary>
        /// Carries the installed version found while Check evaluates criteria back out of the
        /// recursion; "" means no evaluated criterion produced one.
        /// </summary>
        private class Misc
        {
            public string VersionInstalled { get; set; }
        }

        /// <summary>
        /// Evaluates one OVAL criteria element recursively: operator AND needs All children to
        /// pass, OR needs Any, and any other operator yields false. All and Any stop at the first
        /// deciding child, so later criteria are never evaluated and cannot supply a version. The
        /// raw xml string is passed down because CheckTest finds tests, objects and states with
        /// regular expressions on the text rather than through the XElement tree.
        /// </summary>
        private static bool Check(string xml, XElement criteria, out Misc misc)
        {
            misc = new Misc() { VersionInstalled = "" };
            bool success = false;
            // A criteria element with no operator attribute throws NullReferenceException here;
            // CheckSucceeded catches it and reports the definition as not passing.
            string criteriaOperator = criteria.Attribute("operator").Value;
            string versionInstalled = "";

            if (string.Compare(criteriaOperator, "AND", true) == 0)
            {
                // All over no elements is true, so an AND with no children passes, while the OR
                // branch with no children fails. Example: children pass, fail, pass stop after the
                // second, and if the second found no version, versionInstalled keeps the first
                // one's.
                success = criteria.Elements().All((xElement) =>
                {
                    if (string.Compare(xElement.Name.LocalName, "criterion", true) == 0)
                    {
                        var testId = xElement.Attribute("test_ref").Value;
                        string tmpVersionInstalled;
                        bool tmpSucceeded;

                        CheckTest(xml, testId, out tmpVersionInstalled, out tmpSucceeded);

                        // A criterion that finds no version does not clear one found by an earlier
                        // sibling, so the last non-empty version among the evaluated criteria
                        // wins.
                        if (!string.IsNullOrEmpty(tmpVersionInstalled))
                        {
                            versionInstalled = tmpVersionInstalled;
                        }

                        return tmpSucceeded;
                    }
                    else if (string.Compare(xElement.Name.LocalName, "criteria", true) == 0)
                    {
                        Misc subMisc;

                        // Nested criteria contribute only pass or fail; any version their
                        // criterion elements find stays in subMisc and never reaches
                        // versionInstalled.
                        return Check(xml, xElement, out subMisc);
                    }

                    // Children that are neither criterion nor criteria, such as extend_definition,
                    // count as failing: an AND containing one fails, and an OR passes only if
                    // another child passes.
                    return false;
                });
            }
            else if (string.Compare(criteriaOperator, "OR", true) == 0)
            {
                // Per-child handling matches the AND branch. Any stops at the first passing child,
                // so the reported version comes from the children up to and including that one.
                success = criteria.Elements().Any((xElement) =>
                {
                    if (string.Compare(xElement.Name.LocalName, "criterion", true) == 0 )
                    {
                        var testId = xElement.Attribute("test_ref").Value;
                        string tmpVersionInstalled;
                        bool tmpSucceeded;

                        CheckTest(xml, testId, out tmpVersionInstalled, out tmpSucceeded);

                        if (!string.IsNullOrEmpty(tmpVersionInstalled))
                        {
                            versionInstalled = tmpVersionInstalled;
                        }

                        return tmpSucceeded;
                    }
                    else if (string.Compare(xElement.Name.LocalName, "criteria", true) == 0)
                    {
                        Misc subMisc;

                        return Check(xml, xElement, out subMisc);
                    }

                    return false;
                });
            }

            // Only the outermost call's version reaches CheckSucceeded, because each recursive
            // call writes to its own Misc.
            misc.VersionInstalled = versionInstalled;

            return success;
        }

        /// <summary>
        /// Parses one getOvalData response and evaluates only the criteria of the first definition,
        /// found at Result in the myjvn Results namespace, then oval_definitions, definitions and
        /// definition in the OVAL definitions 5 namespace. A parse failure, a missing element
        /// (NullReferenceException), an empty definitions list (First throws) or an exception
        /// during evaluation is reported through Message and returns false with versionInstalled
        /// "".
        /// </summary>
        private static bool CheckSucceeded(string xml, out string versionInstalled)
        {
            versionInstalled = "";
            bool success = false;

            try
            {
                var oval_def = XDocument.Parse(xml).Element(XNamespace.Get("http://jvndb.jvn.jp/myjvn/Results") + "Result");
                var ns = XNamespace.Get("http://oval.mitre.org/XMLSchema/oval-definitions-5");
                var def1 = oval_def.Element(ns + "oval_definitions").Element(ns + "definitions").Elements(ns + "definition").First();
                var criteria = def1.Element(ns + "criteria");
                var misc = new Misc();

                // versionInstalled may be non-empty even when success is false, because the
                // criteria that found it may not be the ones that decided the result.
                success = Check(xml, criteria, out misc);
                versionInstalled = misc.VersionInstalled;
            }
            catch (Exception ex)
            {
                if (Message != null)
                {
                    Message("CheckSucceeded error: " + ex.ToString());
                }
            }

            return success;
        }

        /// <summary>
        /// Chooses the local-machine or current-user reader from RegistryUtility and passes its
        /// value and result flag through unchanged.
        /// </summary>
        private static bool ReadFromReg<T>(bool localMachine, string regPath, string regKeyName, out T value)
        {
            if (localMachine)
            {
                return RegistryUtility.ReadFromRegLMAnyCpu(regPath, regKeyName, out value);
            }
            else
            {
                return RegistryUtility.ReadFromRegCUAnyCpu(regPath, regKeyName, out value);
            }
        }

        /// <summary>
        /// Handles a registry_object whose key is a pattern: opens the parent path up to the last
        /// backslash and tests only its direct subkeys, in the 64-bit view whatever the process
        /// bitness. It returns the matching subkey name as the version. Example: pattern
        /// SOFTWARE\A\Versions\\d gives basepath SOFTWARE\A\Versions\ (the first backslash of the
        /// pair is kept). Subkey 7 is then tested as SOFTWARE\A\Versions\\7, matches, and
        /// versionMatched becomes "7".
        /// </summary>
        private static bool RegPathMatched(bool localMachine, string pattern, out string versionMatched)
        {
            versionMatched = "";
            // Doubles backslashes and escapes dots so that path separators and version dots match
            // literally. A doubled backslash in the key is a separator followed by a regex token,
            // such as "Versions\\d" for a digit subkey, so after the doubling it keeps one
            // backslash to start the token.
            string regpath = pattern.Replace("\\", "\\\\").Replace(@"\\\\", @"\\\\\").Replace(".", "\\.");
            string basepath = "";
            // TrimStart('^') keeps a leading anchor out of the key path, while regpath still
            // contains it, so an anchored pattern must match from the start of basepath.
            int index = pattern.TrimStart('^').LastIndexOf('\\');

            if (index != -1)
            {
                basepath = pattern.TrimStart('^').Substring(0, index);
            }

            bool success = false;

            using (RegistryKey regKey = Microsoft.Win32.RegistryKey.OpenBaseKey(
                localMachine ? RegistryHive.LocalMachine : RegistryHive.CurrentUser, RegistryView.Registry64))
            {
                using (RegistryKey regKey2 = regKey.OpenSubKey(basepath))
                {
                    // A missing parent key gives null, and the method returns false with
                    // versionMatched "".
                    if (regKey2 != null)
                    {
                        foreach (string str in regKey2.GetSubKeyNames())
                        {
                            // IsMatch is unanchored, so unless the pattern has ^ or $, a path that
                            // merely contains a match is accepted. Every match overwrites
                            // versionMatched, so with several matches the last name returned by
                            // GetSubKeyNames wins.
                            if (System.Text.RegularExpressions.Regex.IsMatch(basepath + "\\" + str, regpath))
                            {
                                versionMatched = str;
                                success = true;
                            }
                        }
                    }
                }
            }

            return success;
        }

        private static string FormatVersion(string strVer)
        {
            if (string.IsNullOrEmpty(strVer))
            {
                return "";
            }

            return string.Join(".", strVer.Split(new char[] { ',', '.' }).Select((i) => {
                return i.Trim();
            }).ToArray());
        }

        /// <summary>
        /// Cuts a version string at the first "(" and then at the first "[", trimming what remains,
        /// e.g. "1.2.3 (x64) [en]" becomes "1.2.3". Each cut needs at least one character before
        /// the bracket, so text starting with "(" passes that step unchanged, and input with no
        /// bracket is returned untrimmed. It is also applied to definition titles to get the
        /// latest-version text.
        /// </summary>
        private static string TrimFrill(string strVer)
        {
            var match = Regex.Match(strVer, "^([^(]+)\\(", RegexOptions.Singleline | RegexOptions.IgnoreCase);

            if (match.Success)
            {
                strVer = match.Groups[1].Value.Trim();
            }

            match = Regex.Match(strVer, "^([^\\[]+)\\[", RegexOptions.Singleline | RegexOptions.IgnoreCase);

            if (match.Success)
            {
                strVer = match.Groups[1].Value.Trim();
            }

            return strVer;
        }

        /// <summary>
        /// Evaluates one OVAL test by id: finds the file_test or registry_test in the raw xml,
        /// collects its object and state refs, and resolves each one. Object refs set the shared
        /// locals appInstalled, realFilePath, hasRegVersion and versionInstalled, and state refs
        /// compare against them, so a state handled before its object sees the initial values.
        /// Check reads only successed and versionInstalled, not the return value.
        /// </summary>
        private static bool CheckTest(string xml, string testId, out string versionInstalled, out bool successed)
        {
            versionInstalled = "";
            successed = false;
            Match match;

            //ファイルの場合:　<[ファイル/レジストリ/ディレクトリ検査] ～ id="oval:fit.mps.co.jp:tst:20150000311" check="at least one">"				
            match = Regex.Match(xml, string.Format("<tests>.*?<(file|registry)_test[^>]*?id=\"{0}\".*?check=\"([^\"]+)\">(.*?)</(?:file|registry)_test>.*?</tests>", testId), RegexOptions.Singleline | RegexOptions.IgnoreCase);
            // Group 1 is "file" or "registry" and prefixes each ref kind, which produces values
            // such as "file_object" or "registry_state" for the switch below. It is taken from the
            // element whose own start tag holds the id, not from an earlier test.
            string fileOrRegistry = match.Groups[1].Value; // file
            string check = match.Groups[2].Value; // at least one

            //**state要素（テストで使用される状態要素）
            Dictionary<string, string> stateOrObjectRefDict = Regex.Matches(match.Groups[3].Value,
                "<(object|state) (?:object|state)_ref=\"([^\"]+)\"/>", RegexOptions.Singleline | RegexOptions.IgnoreCase)
                .Cast<Match>().ToDictionary((i) => i.Groups[2].Value, (i) => fileOrRegistry + "_" + i.Groups[1].Value);

            // The ref dictionary is keyed on the ref id, so a test that repeats an id makes
            // ToDictionary throw, and CheckSucceeded catches that. If the test id matches nothing,
            // every group is "", the dictionary is empty, the loop is skipped and the method
            // returns true with successed false.
            bool appInstalled = false;
            // Set by file_object and read by the ms_checksum state, which computes the checksum of
            // this path.
            string realFilePath = "";
            // Gates every registry_state comparison. Both registry_object forms set it from
            // whether the read succeeded, not from whether a usable version came back.
            bool hasRegVersion = false;

            //**object要素（対象となるファイル特定要素など）
            foreach (var stateOrObjectRef in stateOrObjectRefDict)
            {
                string refId = stateOrObjectRef.Key; //中の値
                string refColor = stateOrObjectRef.Value; //file_object, file_state / registry_object, registry_state

                // refColor joins the test kind and the ref element name, e.g. a state_ref inside a
                // registry_test gives "registry_state"; any other combination goes to default and
                // is skipped.
                switch (refColor)
                {
                    case "file_object":
                        match = Regex.Match(xml, string.Format("<objects>.*?<file_object.*?id=\"{0}\".*?<path>([^<]+)</path>.*?<filename>([^<]+)</filename>.*?</file_object>.*?</objects>", refId), RegexOptions.Singleline | RegexOptions.IgnoreCase);

                        if (match.Success)
                        {
                            string strFilePath = match.Groups[1].Value;
                            string strFileName = match.Groups[2].Value;
                            // Path.Combine joins the two captures, e.g. path C:\App with filename
                            // a.exe gives C:\App\a.exe.
                            realFilePath = Path.Combine(strFilePath, strFileName);

                            // A missing file leaves versionInstalled unchanged and appInstalled
                            // false, so later file states skip their comparison and successed
                            // stays as it was.
                            appInstalled = File.Exists(realFilePath);
                            if (!appInstalled)
                            {
                                continue;
                            }

                            FileVersionInfo verInfo = FileVersionInfo.GetVersionInfo(realFilePath);
                            if (verInfo == null)
                            {
                                continue;
                            }

                            // FileVersion can be null for a file without version resources;
                            // FormatVersion turns that into "".
                            versionInstalled = FormatVersion(verInfo.FileVersion);
                            continue;
                        }
                        // Reached only when no file_object with this id is found; the break leads
                        // to the return false after the switch, and the remaining refs are not
                        // evaluated.
                        break;
                    case "file_state":
                        //<states>～<file_state ～ id="oval:fit.mps.co.jp:ste:20140000354" ～ >～<version ～ datatype="version" ～ operation="greater than or equal" ～ >3.0.42.0</version>～</file_state>～</states>
                        match = Regex.Match(xml, string.Format("<states>.*?<file_state.*?id=\"{0}\".*?<version.*?datatype=\"([^\"]+)\".*?operation=\"([^\"]+)\"[^>]+>([^<]+)</version>.*?</file_state>.*?</states>", refId), RegexOptions.Singleline | RegexOptions.IgnoreCase);

                        // Version states are compared only when the file exists; otherwise the
                        // loop moves on with successed unchanged.
                        if (match.Success)
                        {
                            if (appInstalled)
                            {
                                try
                                {
                                    var vInst = new Version(versionInstalled);
                                    var vLeast = new Version(match.Groups[3].Value);

                                    successed = (vInst >= vLeast);
                                    continue;
                                }
                                catch (Exception)
                                {
                                    return false;
                                }
                            }
                            continue;
                        }
                        else
                        {
                            //<states>～<file_state ～ id="oval:jp.co.fit.mps.fis.security.asset:ste:0001001238962493123">～<ms_checksum ～ operation="equals">条件値</ms_checksum>～</file_state>～</states>
                            match = Regex.Match(xml, string.Format("<states>.*?<file_state.*?id=\"{0}\".*?<ms_checksum.*?operation=\"([^\"]+)\"[^>]+>([^<]+)</ms_checksum>.*?</file_state>.*?</states>", refId), RegexOptions.Singleline | RegexOptions.IgnoreCase);

                            // A file_state with no version element is tried as an ms_checksum
                            // state; if neither form matches, the break below ends the test.
                            if (match.Success)
                            {
                                string cmpValue = match.Groups[2].Value;

                                if (string.Compare(match.Groups[1].Value, "equals", true) == 0)
                                {
                                    if (appInstalled)
                                    {
                                        uint headerSum, checkSum;
                                        // The checkSum output is the checksum MapFileAndCheckSum
                                        // computes over the file. It is compared as decimal text,
                                        // ignoring case, with the state value; headerSum is not
                                        // used.
                                        MapFileAndCheckSum(realFilePath, out headerSum, out checkSum);
                                        successed = (string.Compare(checkSum.ToString(), cmpValue, true) == 0);
                                        continue;
                                    }
                                }
                                else if (string.Compare(match.Groups[1].Value, "pattern match", true) == 0)
                                {
                                    if (appInstalled)
                                    {
                                        uint headerSum, checkSum;
                                        MapFileAndCheckSum(realFilePath, out headerSum, out checkSum);
                                        // A lone "*" is wrapped in ^ and $; any other value is
                                        // used as an unanchored pattern against the decimal
                                        // checksum text.
                                        successed = Regex.IsMatch(checkSum.ToString(), 
                                            cmpValue == "*" ? "^" + cmpValue + "$" : cmpValue, 
                                            RegexOptions.Singleline | RegexOptions.IgnoreCase);
                                        continue;
                                    }
                                }
                                // Other operations, or a missing file, leave successed unchanged.
                                continue;
                            }
                        }
                        break;
                    case "registry_object":
                        //<object> ～ <registry_object ～ id="oval:fit.mps.co.jp:obj:20110000487" ～ >～<hive>HKEY_LOCAL_MACHINE</hive>～<key>SOFTWARE\Adobe\Acrobat Reader</key>～<name>CurVer</name>～</registry_object>～</objects>
                        match = Regex.Match(xml, string.Format("<objects>.*?<registry_object.*?id=\"{0}\".*?<hive>([^<]+)</hive>.*?<key>([^<]+)</key>.*?<name>([^<]+)</name>.*?</registry_object>.*?</objects>", refId), RegexOptions.Singleline | RegexOptions.IgnoreCase);

                        // This form names a concrete hive, key and value name. Only the two hives
                        // below are read; any other hive leaves the shared locals untouched.
                        if (match.Success)
                        {
                            string strHive = match.Groups[1].Value;
                            string strKey = match.Groups[2].Value;
                            string strName = match.Groups[3].Value;

                            if (string.Compare(strHive, "HKEY_LOCAL_MACHINE", true) == 0 ||
                                string.Compare(strHive, "HKEY_CURRENT_USER", true) == 0)
                            {
                                bool localMachine = string.Compare(strHive, "HKEY_LOCAL_MACHINE", true) == 0;
                                string strRegValue;

                                // The value is read first as a string; only if that gives an empty
                                // value is it read again as int, so hasRegVersion reflects the
                                // last read attempted.
                                hasRegVersion = ReadFromReg(localMachine, strKey, strName, out strRegValue);

                                if (!string.IsNullOrEmpty(strRegValue))
                                {
                                    // String values are cut with TrimFrill, e.g. "11.0.23 (x86)"
                                    // becomes "11.0.23".
                                    versionInstalled = TrimFrill(strRegValue);
                                    continue;
                                }

                                int regIntValue;

                                hasRegVersion = ReadFromReg(localMachine, strKey, strName, out regIntValue);

                                // Only a positive integer becomes a version, e.g. 1033 gives
                                // "1033"; 0 or a failed read leaves versionInstalled as it was.
                                if (regIntValue > 0)
                                {
                                    versionInstalled = regIntValue.ToString();
                                    continue;
                                }
                            }
                            continue;
                        }
                        else
                        {
                            //<object> ～ <registry_object ～ id="oval:jp.co.fit.mps.fis.security.asset:obj:0001001238940162333">～<hive>HKEY_LOCAL_MACHINE</hive>～<key operation="pattern match">SOFTWARE\Wow6432Node\Microsoft\Windows NT\CurrentVersion\Versions\\d</key>～<name xsi:nil="true" />～</registry_object>～</objects>
                            match = Regex.Match(xml, string.Format("<objects>.*?<registry_object.*?id=\"{0}\".*?<hive>([^<]+)</hive>.*?<key operation=\"([^\"]+)\">([^<]+)</key>.*?<name xsi:nil=\"true\"/>.*?</registry_object>.*?</objects>", refId), RegexOptions.Singleline | RegexOptions.IgnoreCase);

                            // Second form: the key is a pattern with a nil value name, and the
                            // version is the name of the matching subkey returned by
                            // RegPathMatched.
                            if (match.Success)
                            {
                                string strHive = match.Groups[1].Value;
                                string strOpe = match.Groups[2].Value;
                                string strKey = match.Groups[3].Value;

                                if (string.Compare(strHive, "HKEY_LOCAL_MACHINE", true) == 0 ||
                                    string.Compare(strHive, "HKEY_CURRENT_USER", true) == 0)
                                {
                                    bool localMachine = string.Compare(strHive, "HKEY_LOCAL_MACHINE", true) == 0;
                                    string tmpRegVersionInstalled;

                                    hasRegVersion = RegPathMatched(localMachine, strKey, out tmpRegVersionInstalled);

                                    if (!string.IsNullOrEmpty(tmpRegVersionInstalled))
                                    {
                                        versionInstalled = TrimFrill(tmpRegVersionInstalled);
                                    }
                                }
                                continue;
                            }
                        }
                        break;
                    case "registry_state":
                        //<states>～<registry_state ～ id="oval:fit.mps.co.jp:ste:20140000354" ～ >～<value ～ datatype="version" ～ operation="greater than or equal">3.0.42.0</value>～<registry_state ～ id="oval:jp.co.fit.mps.fis.security.asset:ste:0001001238939779472">～<value ～ datatype="string" ～ operation="pattern match">^Adobe Flash Player 15.*</value>～</registry_state>～</states>
                        match = Regex.Match(xml, string.Format("<states>.*?<registry_state.*?id=\"{0}\".*?<value.*?datatype=\"([^\"]+)\".*?operation=\"([^\"]+)\"[^>]+>([^<]+)</value>.*?</registry_state>.*?</states>", refId), RegexOptions.Singleline | RegexOptions.IgnoreCase);

                        // The first value element after the state id supplies datatype, operation
                        // and condition text. If no registry_state with this id matches, the test
                        // returns false at once.
                        if (match.Success)
                        {
                            string strDataType = match.Groups[1].Value;
                            string strOpe = match.Groups[2].Value;
                            string strCondValue = match.Groups[3].Value;

                            // If the object read no registry value, successed stays as it was.
                            if (hasRegVersion)
                            {
                                if (string.Compare(strDataType, "version", true) == 0)
                                {
                                    try
                                    {
                                        // Same Version comparison as for files; a version new
                                        // Version cannot parse ends the test with false.
                                        var vInst = new Version(versionInstalled);
                                        var vLeast = new Version(strCondValue);

                                        successed = (vInst >= vLeast);
                                        continue;
                                    }
                                    catch (Exception)
                                    {
                                        return false;
                                    }

                                }
                                else if (string.Compare(strDataType, "string", true) == 0)
                                {
                                    if (string.Compare(strOpe, "equals", true) == 0)
                                    {
                                        // Equals is case-sensitive here, unlike the
                                        // case-insensitive comparisons of names, datatypes and
                                        // operations.
                                        successed = string.Compare(versionInstalled, strCondValue, false) == 0;
                                        continue;
                                    }
                                    else if (string.Compare(strOpe, "pattern match", true) == 0)
                                    {
                                        // Example: condition "^Foo 15.*" matches "Foo 15.0.0",
                                        // ignoring case; a lone "*" is wrapped in ^ and $ as in
                                        // the checksum case.
                                        successed = Regex.IsMatch(versionInstalled, strCondValue == "*" ? "^" + strCondValue + "$" : strCondValue, RegexOptions.Singleline | RegexOptions.IgnoreCase);
                                        continue;
                                    }
                                }
                                // A version or string state that did not leave above falls through
                                // to this check, which acts only when the datatype is int.
                                if (string.Compare(strDataType, "int", true) == 0)
                                {
                                    int currValue;
                                    int strValueInt;

                                    // Text that does not parse becomes 0, and the currValue > 0
                                    // test makes such a value fail; e.g. installed "12" against
                                    // "10" passes, while "abc" against "0" fails.
                                    int.TryParse(versionInstalled, out currValue);
                                    int.TryParse(strCondValue, out strValueInt);

                                    if (string.Compare(strOpe, "greater than or equal", true) == 0)
                                    {
                                        successed = (currValue > 0 && currValue >= strValueInt);
                                        continue;
                                    }
                                }
                            }
                            continue;
                        }
                        else
                        {
                            return false;
                        }
                    // Refs of any kind other than the four handled ones are ignored.
                    default:
                        continue;
                }

                // Reached from any case that breaks instead of continuing, meaning its object or
                // state element was not found; later refs are not evaluated.
                return false;
            }

            // Check=at least one for application wich has no registry pattern matching.
            if (stateOrObjectRefDict.Count == 1)
            {
                // A test with only one ref has no state to compare, so it passes when the file
                // exists or the registry read succeeded; with more refs, only the state
                // comparisons decide.
                if (appInstalled || hasRegVersion)
                {
                    successed = true;
                }
            }

            // Every path that finishes the loop returns true; the verdict is in successed.
            return true;
        }

        /// <summary>
        /// For each software rule of this OS's benchmark, decides whether the product is installed
        /// and whether the installed version passes the latest-version definitions, adding at most
        /// one JvnSoftwareInfo per product. Unlike the WMI collectors it has no try block, so
        /// exceptions raised in the downloads, the parsing or ToDictionary reach the caller.
        /// </summary>
        public static IEnumerable<TalviRia.JvnSoftwareInfo> GetJvnSpecificSoftware()
        {
            var info = new List<TalviRia.JvnSoftwareInfo>();
            HttpUtility.ProxySettings proxySettings = new HttpUtility.ProxySettings(false, "", 80, false, "", "");
            // The settings from ProxyCheck replace the direct-connection default and are used for
            // every request below.
            proxySettings = AutoDailyDevKit.CommonFunc.ProxyCheck();

            string xml = HttpUtility.GetHtml("https://jvndb.jvn.jp/apis/myjvn/versioninfo.xml", "", "utf-8", proxySettings);
            string benchmarkId;
            // An unsupported Windows version returns the empty list before any rule is downloaded.
            bool succeeded = GetBenchmarkId(out benchmarkId);

            if (!succeeded)
            {
                return info;
            }

            // The benchmark has one Rule per product. Each Rule's check-content-ref href,
            // HTML-decoded so &amp; becomes &, is the URL of its OVAL definition and becomes the
            // dictionary key, with the jvndef:title as the value; two rules with the same href
            // make ToDictionary throw.
            xml = HttpUtility.GetHtml(string.Format("https://jvndb.jvn.jp/myjvn?method=getXccdfData&benchmarkId={0}", benchmarkId), "", "utf-8", proxySettings);

            //ID, タイトルを取得
            var idNameDict =
                Regex.Matches(xml,
                    "<Rule.*?<check-content-ref href=\"([^\"]+)\".*?<jvndef:title>([^<]+)</jvndef:title>.*?</Rule>",
                    RegexOptions.Singleline | RegexOptions.IgnoreCase)
                    .Cast<Match>().ToDictionary((i) => WebUtility.HtmlDecode(i.Groups[1].Value), (i) => i.Groups[2].Value);

            // Each rule is handled on its own: any missing piece below skips it with continue, and
            // one rule adds at most one record.
            foreach (var mode in idNameDict)
            {
                var url = mode.Key;
                var title = mode.Value;
                xml = HttpUtility.GetHtml(url, "", "utf-8", proxySettings);

                var backupXml = xml;
                // The definition's platform names are joined with commas for the getOvalList
                // queries; a definition with no platform element is skipped.
                List<string> platForm = Regex.Matches(
                        xml,
                    "<platform>([^<]+)</platform>",
                        RegexOptions.Singleline | RegexOptions.IgnoreCase)
                        .Cast<Match>().Select((i) => i.Groups[1].Value).ToList();

                if (platForm.Count < 1)
                {
                    continue;
                }

                // Keeps the CPE name only up to the product part, e.g. ref_id "cpe:/a:v:p:1.0"
                // gives "cpe:/a:v:p", so the list queries cover every version of the product.
                Match match = Regex.Match(xml, "ref_id=\"(cpe:/a:[^:]+:[^:]+):.*?\".*?</metadata>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                if (!match.Success)
                {
                    continue;
                }
                string cpeName = match.Groups[1].Value;

                // Placeholders, in order: internalType, comma-joined platforms, CPE name and mode.
                string urlOvalList = "https://jvndb.jvn.jp/myjvn?method=getOvalList&lang=ja&internalType={0}&platform={1}&cpeName={2}&mode={3}";

                List<string> ovalListItemInventory = new List<string>();

                // On a 64-bit OS the x64 and wow64 lists are queried and concatenated, covering
                // both 64-bit and 32-bit installs; a 32-bit OS asks only for x32.
                if (Environment.Is64BitOperatingSystem)
                {
                    foreach (string mode2 in new string[] { "x64", "wow64" })
                    {
                        xml = HttpUtility.GetHtml(string.Format(urlOvalList, "inventory", string.Join(",", platForm), cpeName, mode2), "", "utf-8", proxySettings);

                        ovalListItemInventory.AddRange(Regex.Matches(
                                xml,
                            "<OvalListItem oid=\"([^\"]+)\"/>",
                                RegexOptions.Singleline | RegexOptions.IgnoreCase)
                                .Cast<Match>().Select((i) => i.Groups[1].Value));
                    }
                }
                else
                {
                    xml = HttpUtility.GetHtml(string.Format(urlOvalList, "inventory", string.Join(",", platForm), cpeName, "x32"), "", "utf-8", proxySettings);

                    ovalListItemInventory.AddRange(Regex.Matches(
                            xml,
                        "<OvalListItem oid=\"([^\"]+)\"/>",
                            RegexOptions.Singleline | RegexOptions.IgnoreCase)
                            .Cast<Match>().Select((i) => i.Groups[1].Value));
                }

                // Extract ID parameter of URL.
                match = Regex.Match(url, "ovalId=(.+)", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                if (!match.Success)
                {
                    continue;
                }
                // id is everything after ovalId= in the rule URL; it is compared with the listed
                // ids, ignoring case, to recognise the rule's own definition.
                string id = match.Groups[1].Value;

                // The product counts as installed if any inventory definition passes; Any stops at
                // the first pass, so later definitions are not downloaded. The rule's own
                // definition reuses backupXml instead of being fetched again, and resetting xml on
                // each pass stops a previous pass's download from being evaluated.
                bool hasVersionInventory = ovalListItemInventory.Any((ovalId) =>
                {
                    bool isFirstOne = (string.Compare(id, ovalId, true) == 0);

                    // 取得済みならやり直し
                    xml = backupXml;

                    if (!isFirstOne)
                    {
                        xml = HttpUtility.GetHtml(
                            string.Format("https://jvndb.jvn.jp/myjvn?method=getOvalData&ovalId={0}&lang=ja", ovalId), "",
                            "utf-8", proxySettings);
                    }

                    string dummyVersion;

                    return CheckSucceeded(xml, out dummyVersion);
                });

                List<string> ovalListItemVulnerability = new List<string>();

                if (Environment.Is64BitOperatingSystem)
                {
                    foreach (string mode2 in new string[] { "x64", "wow64" })
                    {
                        xml = HttpUtility.GetHtml(string.Format(urlOvalList, "vulnerability", string.Join(",", platForm), cpeName, mode2), "", "utf-8", proxySettings);

                        ovalListItemVulnerability.AddRange(Regex.Matches(
                                xml,
                            "<OvalListItem oid=\"([^\"]+)\"/>",
                                RegexOptions.Singleline | RegexOptions.IgnoreCase)
                                .Cast<Match>().Select((i) => i.Groups[1].Value));
                    }
                }
                else
                {
                    xml = HttpUtility.GetHtml(string.Format(urlOvalList, "vulnerability", string.Join(",", platForm), cpeName, "x32"), "", "utf-8", proxySettings);

                    ovalListItemVulnerability.AddRange(Regex.Matches(
                            xml,
                        "<OvalListItem oid=\"([^\"]+)\"/>",
                            RegexOptions.Singleline | RegexOptions.IgnoreCase)
                            .Cast<Match>().Select((i) => i.Groups[1].Value));
                }

                // A product with no passing inventory definition produces no record.
                if (!hasVersionInventory)
                {
                    continue;
                }

                // Parallel lists with one entry per vulnerability definition evaluated below, read
                // by a shared index when the record is built; refUrl keeps only the last
                // definition's reference URL.
                List<string> versionInstalledList = new List<string>();
                List<string> latestVerList = new List<string>();
                List<DateTime> dateTimeList = new List<DateTime>();
                string refUrl = "";

                // The product counts as latest when any vulnerability definition's criteria pass
                // on this machine; Any stops at that definition, so the lists end with its entry.
                // Each visited definition is downloaded and adds its installed version,
                // title-derived latest version and check date.
                bool latest = ovalListItemVulnerability.Any((ovalId) =>
                {
                    xml = HttpUtility.GetHtml(
                        string.Format("https://jvndb.jvn.jp/myjvn?method=getOvalData&ovalId={0}&lang=ja", ovalId), "",
                        "utf-8", proxySettings);

                    string newVersionInstalled;
                    bool isLatest = CheckSucceeded(xml, out newVersionInstalled);

                    // Takes the generator timestamp, the title and the first ref_url. If the regex
                    // fails, every group is "", so dt stays DateTime.MinValue, latestVer becomes
                    // "" and refUrl is reset to "".
                    match = Regex.Match(xml, "<generator>.*?<oval:timestamp>([^<]+)</oval:timestamp>.*?</generator>.*?<definitions>.*?<jvnmeta:title>([^<]+)</jvnmeta:title>.*?ref_url=\"([^\"]+)\".*?</definitions>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                    DateTime dt;
                    DateTime.TryParse(match.Groups[1].Value, out dt);
                    string orgTitle = match.Groups[2].Value;
                    string latestVer = TrimFrill(orgTitle);
                    refUrl = match.Groups[3].Value;

                    // (2016/12/21時点)
                    match = Regex.Match(orgTitle, "\\(([0-9]{4})/([0-9]{2})/([0-9]{2})時点\\)", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                    // A parenthesised date stamp in the title, with a four-digit year and
                    // two-digit month and day, replaces the generator timestamp as the check date.
                    if (match.Success)
                    {
                        int year, month, day;
                        int.TryParse(match.Groups[1].Value, out year);
                        int.TryParse(match.Groups[2].Value, out month);
                        int.TryParse(match.Groups[3].Value, out day);
                        dt = new DateTime(year, month, day);
                    }

                    // Two titles carry a fixed latest version and a fixed install path. When OVAL
                    // gave no version, or one not containing that text, the version is read from
                    // the executable. isLatest is then recomputed as a substring test, replacing
                    // the OVAL verdict.
                    switch (title)
                    {
                        case "QuickTime":
                            latestVer = "7.7.9";
                            string quicktimePath = @"C:\Program Files (x86)\QuickTime\QuickTimePlayer.exe";

                            if (string.IsNullOrEmpty(newVersionInstalled) ||
                                !newVersionInstalled.Contains(latestVer))
                            {
                                newVersionInstalled = GetFileVersion(quicktimePath);

                                // Keeps the first dotted number run in the file version, e.g.
                                // "2.1.0 (build)" becomes "2.1.0"; if there is none, the raw text
                                // is kept.
                                Match matchQT = Regex.Match(newVersionInstalled, @"\b\d+(\.\d+)+\b");

                                if (matchQT.Success)
                                {
                                    newVersionInstalled = matchQT.Value;
                                }
                            }

                            isLatest = newVersionInstalled.Contains(latestVer);

                            // A version that is not the latest is reported through Message as well
                            // as being stored in the record.
                            if (!isLatest)
                            {
                                if (Message != null)
                                {
                                    Message("Current QuickTime Version: " + newVersionInstalled);
                                }
                            }
                            break;
                        case "Lhaplus":
                            latestVer = "1.7.4.0";
                            string lhaPlusPath = @"C:\Program Files (x86)\Lhaplus\Lhaplus.exe";

                            if (string.IsNullOrEmpty(newVersionInstalled) ||
                                !newVersionInstalled.Contains(latestVer))
                            {
                                newVersionInstalled = GetFileVersion(lhaPlusPath);

                                newVersionInstalled = Regex.Replace(newVersionInstalled, @"[^\d]", "");

                                newVersionInstalled = string.Join<char>(".", newVersionInstalled.ToCharArray());
                            }

                            isLatest = newVersionInstalled.Contains(latestVer);

                            if (!isLatest)
                            {
                                if (Message != null)
                                {
                                    Message("Current Lhaplus Version: " + newVersionInstalled);
                                }
                            }
                            break;
                    }

                    // The three lists are appended together, so index i in each refers to the same
                    // definition.
                    versionInstalledList.Add((!string.IsNullOrEmpty(newVersionInstalled) ? newVersionInstalled : ""));
                    latestVerList.Add(latestVer);
                    dateTimeList.Add(dt);

                    return isLatest;
                });

                // Walks back from the last evaluated definition to the latest one with a non-empty
                // installed version and records it; if none has one, the i == 0 branch records the
                // last entry anyway. Example: versions ["1.0", ""] record index 0, while ["", ""]
                // record index 1 with an empty version. An empty vulnerability list adds nothing.
                for (int i = versionInstalledList.Count - 1; i >= 0; --i)
                {
                    if (!string.IsNullOrEmpty(versionInstalledList[i]))
                    {
                        // Latest and Description are the product-wide values from the Any above,
                        // not values for entry i.
                        info.Add(new TalviRia.JvnSoftwareInfo()
                        {
                            Name = title,
                            InstalledVersion = versionInstalledList[i],
                            LatestVersion = latestVerList[i],
                            CheckDateTime = dateTimeList[i],
                            Latest = latest,
                            Description = refUrl
                        });
                        break;
                    }
                    if (i == 0)
                    {
                        info.Add(new TalviRia.JvnSoftwareInfo()
                        {
                            Name = title,
                            InstalledVersion = versionInstalledList[versionInstalledList.Count - 1],
                            LatestVersion = latestVerList[versionInstalledList.Count - 1],
                            CheckDateTime = dateTimeList[versionInstalledList.Count - 1],
                            Latest = latest,
                            Description = refUrl
                        });
                        break;
                    }
                }
            }

            return info;
        }

        /// <summary>
        /// ファイルバージョン情報取得
        /// </summary>
        public static string GetFileVersion(string filePath)
        {
            // Returns FileVersionInfo.FileVersion, which can be null for a file without version
            // resources. A missing or unreadable file gives "" and is reported with its path but
            // without the exception text.
            string strVersion;

            try
            {
                FileVersionInfo ver = FileVersionInfo.GetVersionInfo(filePath);

                strVersion = ver.FileVersion;

                return strVersion;
            }
            catch
            {
                if (Message != null)
                {
                    Message("GetFileVersion error: " + filePath);
                }

                return "";
            }
        }

        /// <summary>
        /// メモリ搭載数取得
        /// </summary>
        public static IEnumerable<TalviRia.MemoryInfo> GetMemoryInfo()
        {
            // A single try wraps the whole query, so a failure partway through keeps the modules
            // already added and reports the error.
            var info = new List<TalviRia.MemoryInfo>();
            string strSlot = "";
            string strCapacity = "";
            string strManufacturer = "";
            string strSerial = "";

            try
            {
                using (ManagementObjectSearcher objCMS = new ManagementObjectSearcher("SELECT * FROM Win32_PhysicalMemory"))
                {
                    foreach (ManagementObject objMgmt in objCMS.Get())
                    {
                        #region get MEMORY INFO

                        // The fields are reset for each module, so a null property gives "" rather
                        // than repeating the previous module's value.
                        strSlot = "";
                        strCapacity = "";
                        strManufacturer = "";
                        strSerial = "";

                        // スロット
                        if (objMgmt.GetPropertyValue("DeviceLocator") != null)
                        {
                            // DeviceLocator is preferred; BankLabel is used only when
                            // DeviceLocator is null.
                            strSlot = objMgmt.GetPropertyValue("DeviceLocator").ToString();
                        }
                        else if (objMgmt.GetPropertyValue("BankLabel") != null)
                        {
                            strSlot = objMgmt.GetPropertyValue("BankLabel").ToString();
                        }

                        // 容量
                        if (objMgmt.GetPropertyValue("Capacity") != null)
                        {
                            // Capacity is in bytes as UInt64, and integer division truncates to
                            // whole MiB, e.g. 8589934592 gives "8192MB" and 1048575 gives "0MB".
                            strCapacity = ((UInt64)objMgmt.GetPropertyValue("Capacity") / 1024 / 1024).ToString() + "MB";
                        }

                        // メーカー
                        if (objMgmt.GetPropertyValue("Manufacturer") != null)
                        {
                            strManufacturer = objMgmt.GetPropertyValue("Manufacturer").ToString();
                        }

                        // シリアル
                        if (objMgmt.GetPropertyValue("SerialNumber") != null)
                        {
                            strSerial = objMgmt.GetPropertyValue("SerialNumber").ToString();
                        }

                        info.Add(new TalviRia.MemoryInfo(strSlot, strCapacity, strManufacturer, strSerial));

                        #endregion
                    }
                }
            }
            catch (Exception ex)
            {
                if (Message != null)
                {
                    Message("GetMemoryInfo error: " + ex.ToString());
                }
            }

            return info;
        }

        /// <summary>
        /// プリンタ情報取得
        /// </summary>
        public static IEnumerable<TalviRia.PrinterInfo> GetPrinterInfo()
        {
            var info = new List<TalviRia.PrinterInfo>();
            string strPrinter = "";
            string strPort = "";

            try
            {
                // Each Win32_Printer row gives one record of name and port; both are reset per
                // row, so a null property becomes "".
                using (ManagementObjectSearcher objCMS = new ManagementObjectSearcher("SELECT * FROM Win32_Printer"))
                {
                    foreach (ManagementObject objMgmt in objCMS.Get())
                    {
                        #region get PRINTER INFO

                        strPrinter = "";
                        strPort = "";

                        // プリンタ
                        if (objMgmt.GetPropertyValue("Name") != null)
                        {
                            strPrinter = objMgmt.GetPropertyValue("Name").ToString();
                        }

                        // ポート
                        if (objMgmt.GetPropertyValue("PortName") != null)
                        {
                            strPort = objMgmt.GetPropertyValue("PortName").ToString();
                        }

                        info.Add(new TalviRia.PrinterInfo(strPrinter, strPort));

                        #endregion
                    }
                }
            }
            catch (Exception ex)
            {
                if (Message != null)
                {
                    Message("GetPrinterInfo error: " + ex.ToString());
                }
            }

            return info;
        }

        /// <summary>
        /// NIC情報取得(有効のもののみ)
        /// </summary>
        public static IEnumerable<TalviRia.NicInfo> GetNicInfo()
        {
            var info = new List<TalviRia.NicInfo>();

            try
            {
                using (ManagementObjectSearcher objCMS = new ManagementObjectSearcher("SELECT * FROM Win32_NetworkAdapterConfiguration"))
                {
                    foreach (ManagementObject objMgmt in objCMS.Get())
                    {
                        // Only adapter configurations with a MAC address are considered; the other
                        // fields are local to each row.
                        if (objMgmt.GetPropertyValue("MACAddress") != null)
                        {
                            string strNic = "";
                            string strMac = "";
                            string strIpAddr = "";
                            bool boolDhcpEnabled = false;
                            string strDhcpServer = "";
                            string strDnsDomain = "";

                            #region get NIC INFO
                            strNic = objMgmt.GetPropertyValue("Description").ToString();

                            // Mac
                            if (objMgmt.GetPropertyValue("MACAddress") != null)
                            {
                                strMac = objMgmt.GetPropertyValue("MACAddress").ToString();
                            }

                            // IP
                            if (objMgmt.GetPropertyValue("IPAddress") != null)
                            {
                                // Only the first entry of the IPAddress array is kept.
                                strIpAddr = ((string[])objMgmt.GetPropertyValue("IPAddress"))[0];
                            }

                            // DHCP有効無効
                            if (objMgmt.GetPropertyValue("DHCPEnabled") != null)
                            {
                                boolDhcpEnabled = (Boolean)objMgmt.GetPropertyValue("DHCPEnabled");
                            }

                            // DHCPサーバ
                            if (objMgmt.GetPropertyValue("DHCPServer") != null)
                            {
                                strDhcpServer = objMgmt.GetPropertyValue("DHCPServer").ToString();
                            }

                            // DNSドメイン
                            if (objMgmt.GetPropertyValue("DNSDomain") != null)
                            {
                                strDnsDomain = objMgmt.GetPropertyValue("DNSDomain").ToString();
                            }

                            // A record is added only when both a MAC and an address exist, so
                            // configurations without an IP are left out.
                            if (!string.IsNullOrWhiteSpace(strMac) && !string.IsNullOrWhiteSpace(strIpAddr))
                            {
                                info.Add(new TalviRia.NicInfo(strNic, strMac, strIpAddr, boolDhcpEnabled, strDhcpServer, strDnsDomain));
                            }

                            #endregion
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (Message != null)
                {
                    Message("GetNicInfo error: " + ex.ToString());
                }
            }

            return info;
        }

        /// <summary>
        /// CPU情報取得
        /// </summary>
        public static IEnumerable<TalviRia.CpuInfo> GetCpuInfo()
        {
            // Unlike the memory and NIC loops, these fields are declared outside the loop and not
            // reset, so a null property on a later processor repeats the previous processor's
            // value.
            var info = new List<TalviRia.CpuInfo>();
            string strCpuModel = "";
            string strCpuClock = "";
            string strCpuID = "";
            string strCache = "";

            try
            {
                using (ManagementObjectSearcher objCMS = new ManagementObjectSearcher("SELECT * FROM Win32_Processor"))
                {
                    foreach (ManagementObject objMgmt in objCMS.Get())
                    {
                        // Model
                        if (objMgmt.GetPropertyValue("Name") != null)
                        {
                            strCpuModel = objMgmt.GetPropertyValue("Name").ToString();
                        }

                        // Clock(MHz -> GHz)
                        if (objMgmt.GetPropertyValue("MaxClockSpeed") != null)
                        {
                            // MaxClockSpeed is in MHz and is divided by 1024.0, then formatted
                            // with two decimals in the current culture, e.g. 3000 gives "2.93GHz".
                            strCpuClock = ((UInt32)objMgmt.GetPropertyValue("MaxClockSpeed") / 1024.0).ToString("0.00") + "GHz";
                        }

                        // プロセッサID
                        if (objMgmt.GetPropertyValue("ProcessorId") != null)
                        {
                            strCpuID = objMgmt.GetPropertyValue("ProcessorId").ToString();
                        }

                        // キャッシュ
                        if (objMgmt.GetPropertyValue("L2CacheSize") != null)
                        {
                            // L2CacheSize is in KB, e.g. 1024 gives "1024KB"; a null value is
                            // reported as "0KB".
                            strCache = objMgmt.GetPropertyValue("L2CacheSize").ToString() + "KB";
                        }
                        else
                        {
                            strCache = "0KB";
                        }

                        info.Add(new TalviRia.CpuInfo(strCpuModel, strCpuClock, strCpuID, strCache));
                    }
                }
            }
            catch (Exception ex)
            {
                if (Message != null)
                {
                    Message("GetCpuInfo error: " + ex.ToString());
                }
            }

            return info;
        }

        /// <summary>
        /// サウンドボード情報取得
        /// </summary>
        public static IEnumerable<TalviRia.SoundInfo> GetSoundBoardInfo()
        {
            // These fields are not reset per device, so a null property repeats the previous
            // device's value.
            var info = new List<TalviRia.SoundInfo>();
            string strManufacturer = "";
            string strModel = "";

            try
            {
                using (ManagementObjectSearcher objCMS = new ManagementObjectSearcher("SELECT * FROM Win32_SoundDevice"))
                {
                    foreach (ManagementObject objMgmt in objCMS.Get())
                    {
                        // ベンダID
                        if (objMgmt.GetPropertyValue("Manufacturer") != null)
                        {
                            strManufacturer = objMgmt.GetPropertyValue("Manufacturer").ToString();
                        }

                        // DeviceID
                        if (objMgmt.GetPropertyValue("ProductName") != null)
                        {
                            strModel = objMgmt.GetPropertyValue("ProductName").ToString();
                        }

                        info.Add(new TalviRia.SoundInfo(strManufacturer, strModel));
                    }
                }
            }
            catch (Exception ex)
            {
                if (Message != null)
                {
                    Message("GetSoundBoardInfo error: " + ex.ToString());
                }
            }

            return info;
        }

        /// <summary>
        /// HotFix情報取得
        /// </summary>
        public static IEnumerable<TalviRia.HotFixInfo> GetHotFixInfo()
        {
            // These fields are not reset per row, so a null HotFixID or Description repeats the
            // previous update's value.
            var info = new List<TalviRia.HotFixInfo>();
            string strHotfixNo = "";
            string strKeiyoudo = "";

            try
            {
                using (ManagementObjectSearcher objCMS = new ManagementObjectSearcher("SELECT * FROM Win32_QuickFixEngineering"))
                {
                    foreach (ManagementObject objMgmt in objCMS.Get())
                    {
                        // HotfixNo
                        if (objMgmt.GetPropertyValue("HotFixID") != null)
                        {
                            strHotfixNo = objMgmt.GetPropertyValue("HotFixID").ToString();
                        }

                        // 重要度
                        if (objMgmt.GetPropertyValue("Description") != null)
                        {
                            strKeiyoudo = objMgmt.GetPropertyValue("Description").ToString();
                        }

                        info.Add(new TalviRia.HotFixInfo(strHotfixNo, strKeiyoudo));
                    }
                }
            }
            catch (Exception ex)
            {
                if (Message != null)
                {
                    Message("GetHotFixInfo error: " + ex.ToString());
                }
            }

            return info;
        }

        /// <summary>
        /// スタートアップ情報取得
        /// </summary>
        public static IEnumerable<TalviRia.StartUpInfo> GetStartUpInfo()
        {
            // These fields are not reset per row, so a null property repeats the previous startup
            // entry's value.
            var info = new List<TalviRia.StartUpInfo>();
            string StartUpName = "";
            string Location = "";
            string Command = "";

            try
            {
                using (ManagementObjectSearcher objCMS = new ManagementObjectSearcher("SELECT * FROM Win32_StartupCommand"))
                {
                    foreach (ManagementObject objMgmt in objCMS.Get())
                    {
                        // アプリケーション名
                        if (objMgmt.GetPropertyValue("Name") != null)
                        {
                            StartUpName = objMgmt.GetPropertyValue("Name").ToString();
                        }

                        // スタートアップ場所
                        if (objMgmt.GetPropertyValue("Location") != null)
                        {
                            Location = objMgmt.GetPropertyValue("Location").ToString();
                        }

                        // スタートアップコマンド
                        if (objMgmt.GetPropertyValue("Command") != null)
                        {
                            Command = objMgmt.GetPropertyValue("Command").ToString();
                        }

                        info.Add(new TalviRia.StartUpInfo(StartUpName, Location, Command));
                    }
                }
            }
            catch (Exception ex)
            {
                if (Message != null)
                {
                    Message("GetStartUpInfo error: " + ex.ToString());
                }
            }

            return info;
        }

        /// <summary>
        /// ユーザーアカウント情報取得
        /// </summary>
        public static IEnumerable<TalviRia.WhatIsThisInfo> GetWhatIsThisInfo()
        {
            var info = new List<TalviRia.WhatIsThisInfo>();

            try
            {
                // Only local accounts are queried, so domain accounts do not appear.
                using (ManagementObjectSearcher objCMS = new ManagementObjectSearcher("SELECT * FROM Win32_UserAccount WHERE LocalAccount = True"))
                {
                    foreach (ManagementObject objMgmt in objCMS.Get())
                    {
                        string FullName = "";
                        int Disabled = 0;
                        string Description = "";

                        // フルネーム
                        if (objMgmt.GetPropertyValue("FullName") != null)
                        {
                            FullName = objMgmt.GetPropertyValue("FullName").ToString();
                        }

                        // Fullnameから名前表示
                        if (string.IsNullOrWhiteSpace(FullName) && objMgmt.GetPropertyValue("Caption") != null)
                        {
                            // A blank full name falls back to Caption, so every record carries
                            // some name when Caption is set.
                            FullName = objMgmt.GetPropertyValue("Caption").ToString();
                        }

                        // 無効か?
                        if (objMgmt.GetPropertyValue("Disabled") != null && (Boolean)objMgmt.GetPropertyValue("Disabled"))
                        {
                            // The disabled flag is stored as 1 or 0; a null Disabled property
                            // counts as enabled.
                            Disabled = 1;
                        }

                        // 説明
                        if (objMgmt.GetPropertyValue("Description") != null)
                        {
                            Description = objMgmt.GetPropertyValue("Description").ToString();
                        }

                        info.Add(new TalviRia.WhatIsThisInfo(FullName, Disabled, Description));
                    }
                }
            }
            catch (Exception ex)
            {
                if (Message != null)
                {
                    Message("GetWhatIsThisInfo error: " + ex.ToString());
                }
            }

            return info;
        }

        /// <summary>
        /// 印刷操作情報取得
        /// </summary>
        public static IEnumerable<TalviRia.PrintOperationInfo> GetPrintOperationInfo()
        {
            throw new Exception();
        }

        /// <summary>
        /// 自動デイリークライアント情報
        /// </summary>
        public static IEnumerable<TalviRia.AutoDailyClientInfo> GetAutoDailyClienInfo()
        {
            // Inventories the application's own binaries: DLLs directly in the base directory and
            // EXEs in it and all its subfolders. Only files whose LegalCopyright contains
            // productName, ignoring case, are kept, each with its version and MD5. An error on one
            // file is reported and that file is skipped.
            var info = new List<TalviRia.AutoDailyClientInfo>();
            string FileName = "";
            string Version = "";
            string CheckSum = "";
            // TargetName is never assigned, so every record carries "".
            string TargetName = "";
            string ProductPath = "";
            string productName = "Fenlazo Brain";

            IEnumerable<string> filesDll;
            IEnumerable<string> filesExe;
            FileVersionInfo myFileVersionInfo;
            string targetClient = AppDomain.CurrentDomain.BaseDirectory + "\\";

            // EnumerateFiles is lazy, so the directories are read as the foreach loops run,
            // outside the per-file try; an error while listing a folder is not caught here.
            filesDll = Directory.EnumerateFiles(targetClient, "*.dll", SearchOption.TopDirectoryOnly);
            filesExe = Directory.EnumerateFiles(targetClient, "*.exe", SearchOption.AllDirectories);

            foreach (string str in filesDll)
            {
                try
                {
                    myFileVersionInfo = FileVersionInfo.GetVersionInfo(str);

                    if (myFileVersionInfo != null && myFileVersionInfo.LegalCopyright != null)
                    {
                        if (myFileVersionInfo.LegalCopyright.ToLower().Contains(productName.ToLower()))
                        {
                            FileName = Path.GetFileNameWithoutExtension(str);
                            ProductPath = Path.GetFileName(str);
                            Version = myFileVersionInfo.FileVersion;

                            using (var md5 = MD5.Create())
                            {
                                using (var stream = File.OpenRead(str))
                                {
                                    // The MD5 digest is 16 bytes. BitConverter gives upper-case
                                    // hex pairs joined by hyphens, and removing the hyphens leaves
                                    // 32 characters.
                                    CheckSum = BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", "");
                                }
                            }

                            info.Add(new TalviRia.AutoDailyClientInfo(FileName, Version, CheckSum, ProductPath, TargetName));
                        }
                    }
                }
                catch (Exception ex)
                {
                    if (Message != null)
                    {
                        Message("GetAutoDailyClienInfo error: " + ex.ToString());
                    }
                }
            }

            foreach (string str in filesExe)
            {
                try
                {
                    myFileVersionInfo = FileVersionInfo.GetVersionInfo(str);

                    if (!string.IsNullOrEmpty(myFileVersionInfo.LegalCopyright) &&
                        myFileVersionInfo.LegalCopyright.ToLower().Contains(productName.ToLower()))
                    {
                        FileName = Path.GetFileNameWithoutExtension(str);
                        ProductPath = Path.GetFileName(str);
                        Version = myFileVersionInfo.FileVersion;
                        // The folder path relative to the base directory is prefixed to the name,
                        // so EXEs in subfolders stay distinct, e.g. tool.exe in subfolder sub\
                        // becomes "sub\tool". The prefix is applied only when more than one
                        // character remains after removing the base directory.
                        string str2 = Path.GetDirectoryName(str) + "\\";
                        str2 = str2.Replace(AppDomain.CurrentDomain.BaseDirectory, "");

                        if (str2 != null && str2.Length > 1)
                        {
                            FileName = string.Format("{0}{1}", str2, FileName);
                        }

                        using (var md5 = MD5.Create())
                        {
                            using (var stream = File.OpenRead(str))
                            {
                                CheckSum = BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", "");
                            }
                        }

                        info.Add(new TalviRia.AutoDailyClientInfo(FileName, Version, CheckSum, ProductPath, TargetName));
                    }
                }
                catch (Exception ex)
                {
                    if (Message != null)
                    {
                        Message("GetAutoDailyClienInfo error: " + ex.ToString());
                    }
                }
            }

            return info;
        }


        /// <summary>
        /// すべてのMacアドレスを取得
        /// </summary>
        public static string[] GetAllMacAddresses()
        {
            // Returns one MAC per adapter configuration that has a non-empty MAC and a non-blank
            // first IP address; duplicates are kept, and on an error the addresses collected so
            // far are returned.
            var info = new List<string>();

            try
            {
                using (ManagementObjectSearcher objCMS = new ManagementObjectSearcher("SELECT * FROM Win32_NetworkAdapterConfiguration"))
                {
                    foreach (ManagementObject objMgmt in objCMS.Get())
                    {
                        string strIpAddr = "";

                        // IP
                        if (objMgmt.GetPropertyValue("IPAddress") != null)
                        {
                            strIpAddr = ((string[])objMgmt.GetPropertyValue("IPAddress"))[0];
                        }

                        if (objMgmt.GetPropertyValue("MacAddress") != null && objMgmt.GetPropertyValue("MacAddress").ToString() != "" && !string.IsNullOrWhiteSpace(strIpAddr))
                        {
                            info.Add(objMgmt.GetPropertyValue("MacAddress").ToString());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (Message != null)
                {
                    Message("GetAllMacAddresses error: " + ex.ToString());
                }
            }

            return info.ToArray();
        }

        /// <summary>
        /// すべてのIPアドレスを取得
        /// </summary>
        public static IEnumerable<string> GetIPAddresses()
        {
            var info = new List<string>();

            try
            {
                using (ManagementObjectSearcher objCMS = new ManagementObjectSearcher("SELECT * FROM Win32_NetworkAdapterConfiguration"))
                {
                    foreach (ManagementObject objMgmt in objCMS.Get())
                    {
                        // An adapter is listed only if IP is enabled and the first entry of its
                        // default gateway is non-empty, so adapters without a gateway are left
                        // out; the first IPAddress entry of each is returned.
                        if (objMgmt["IPEnabled"] != null && (bool)objMgmt["IPEnabled"] && objMgmt.GetPropertyValue("DefaultIPGateway") != null)
                        {
                            var addresses = (string[])objMgmt["DefaultIPGateway"];

                            if (addresses.Length <= 0 || string.IsNullOrEmpty(addresses[0]))
                            {
                                continue;
                            }

                            info.Add(((string[])objMgmt.GetPropertyValue("IPAddress"))[0]);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (Message != null)
                {
                    Message("GetIPAddresses error: " + ex.ToString());
                }
            }

            return info;
        }

    }
}
