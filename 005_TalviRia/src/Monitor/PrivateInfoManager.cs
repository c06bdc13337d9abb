/*
 * Scans local files for sensitive content on a timer and saves the findings to a file. Start arms
 * a timer that waits five minutes, then fires every configured interval. On each tick, if
 * CommonFunc.ServerAgentInstalled reports false, it runs GetPrivateInfoProc on a background
 * thread. That method builds scan settings from the injected policy, drains the lazy
 * GetPrivateInfo iterator, and serializes the results to the configured path. For each file,
 * GetPrivateInfo runs a threshold scan on extracted text and a file-name keyword scan; the
 * threshold scan can keep a per-file binary cache that ReadContens and WriteContens share one
 * layout for. Stop, the timer and the scan thread share the volatile aborted and processing flags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using ADMonitorPlugIn;
using ADMonitorPlugIn.SpecificInterface;
using adjson;
using AutoDailyDevKit;
using NorlaDor;

namespace TalviRia.Monitor
{
    /// <summary>
    /// The shared creation policy gives one instance per container, so the timer, flags and
    /// parameters below are common to every importer of this part.
    /// </summary>
    [ADMonitorPlugIn.ExportMonitorPlugInAttribute]
    [ADMonitorPlugIn.SpecificInterface.ExportPrivateInfoAttribute]
    [ADMonitorPlugIn.MonitoringIdAttribute(ADMonitorPlugIn.MonitoringId.PrivateInfo)]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class PrivateInfoManager : IMonitorPlugIn, IPrivateInfo, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// Read when each scan thread is created and again by the Wait after every file, so
        /// SetMonitoringPriority also changes the pace of a scan already running.
        /// </summary>
        private ADMonitorPlugIn.MonitoringPriority monitoringPriority = ADMonitorPlugIn.MonitoringPriority.AboveNormal;  // スレッドの優先度

        public GetInfoApi.ScanSetting ScanSetting { get; set; }

        /// <summary>
        /// 情報の定期監視時間
        /// </summary>
        private int PrivateInfoCheckInterval = -1;    //設定必須

        /// <summary>
        /// 機微情報の定期監視用タイマー
        /// </summary>
        private System.Threading.Timer privateInfoCheckTimer;

        /// <summary>
        /// 機微情報の定期監視用処理中フラグ
        /// </summary>
        volatile private bool getPrivateInfoProcessing = false;

        /// <summary>
        /// Set by Stop and read through the abort delegate that GetPrivateInfoProc passes to
        /// GetPrivateInfo, so a running scan stops before its next file and its results are not
        /// saved.
        /// </summary>
        volatile private bool aborted = false;

        /// <summary>
        /// 機微情報の定期監視結果を保存するファイルパス
        /// </summary>
        private string PrivateInfosFilePath = null;

        #region PlugInServerから実体が注入されるインポート Property
        /// <summary>
        /// Injected by the host; IsSetupMonitoring reports false unless this is true, so Start and
        /// Stop do nothing without it.
        /// </summary>
        [Import("CooperateWithServer")]
        private bool CooperateWithServer
        {
            get;
            set;
        }
        [Import("Message")]
        private Action<string> Message
        {
            get;
            set;
        }
        [Import("PerformanceLog")]
        private Action<string> PerformanceLog
        {
            get;
            set;
        }
        [Import("TraceLog")]
        private Action<string> TraceLog
        {
            get;
            set;
        }

        /// <summary>
        /// Called at the start of every scan, so each run builds its settings from the policy
        /// current at that moment.
        /// </summary>
        [Import("PolicyInfo")]
        public Func<adjson.PolicyInfo> PolicyInfo
        {
            get;
            set;
        }
       
        #endregion

        #region IPartImportsSatisfiedNotification メンバー

        /// <summary>
        /// The timer callback and GetPrivateInfoProc call Message and PolicyInfo without null
        /// checks, so composition fails here when either import is missing.
        /// </summary>
        public void OnImportsSatisfied()
        {
            if (PolicyInfo == null || Message == null)
            {
                throw new NotImplementedException("Injection Parameter is not set");
            }
        }

        #endregion

        #region IPrivateInfo メンバー

        /// <summary>
        /// Must be called before Start: until both values are set, IsSetupMonitoring reports false
        /// and Start and Stop return at once. The interval becomes the timer period in
        /// milliseconds.
        /// </summary>
        public void SetParameter(int privateInfoCheckInterval,
            string privateInfosFilePath)
        {
            this.PrivateInfoCheckInterval = privateInfoCheckInterval;
            this.PrivateInfosFilePath = privateInfosFilePath;

            if (Message != null)
            {
                Message(string.Format("SetParameter PrivateInfoCheckInterval={0} PrivateInfosFilePath={1}", privateInfoCheckInterval, privateInfosFilePath));
            }
        }

        /// <summary>
        /// 監視を設定しているかチェック
        /// </summary>
        private bool IsSetupMonitoring()
        {
            // -1 and null are the unset markers from the field initializers.
            if (this.PrivateInfoCheckInterval == -1
                || this.PrivateInfosFilePath == null)
            {
                if (Message != null)
                {
                    Message(string.Format("Parameter is not set. PrivateInfoCheckInterval={0} PrivateInfosFilePath={1}", PrivateInfoCheckInterval, PrivateInfosFilePath));
                }
                return false;
            }

            // With both parameters set, monitoring is still enabled only when the host cooperates
            // with a server.
            if (CooperateWithServer)
            {
                return true;
            }

            return false;
        }


        public void Start()
        {
            if (IsSetupMonitoring() == false)
            {
                return;
            }
            // Cleared so that a Start after an earlier Stop runs scans that are not cut short at
            // once.
            aborted = false;

            // PrivateInfoUtility holds its logger statically, so it is set here before any scan
            // thread calls GetTextFromFile.
            PrivateInfoUtility.Message = Message;

            // 機微情報の定期監視開始
            this.privateInfoCheckTimer = new System.Threading.Timer((state) =>
                {
                    // The first tick comes 5 * 60 * 1000 ms, five minutes, after Start, then every
                    // PrivateInfoCheckInterval ms. Each scan gets its own background thread, so a
                    // long scan does not block the timer and does not keep the process alive.
                    // Ticks can fire while an earlier scan is still running; GetPrivateInfoProc
                    // detects this through its processing flag.
                    bool serverInstalled = CommonFunc.ServerAgentInstalled();
                    Message.Invoke(string.Format("ServerAgentInstalled:{0}", serverInstalled));
                    if (serverInstalled == false)
                    {
                        var thread = new Thread(GetPrivateInfoProc);
                        thread.IsBackground = true;
                        // GetThreadPriority maps the current monitoringPriority to the thread's
                        // priority for this run.
                        thread.Priority = monitoringPriority.GetThreadPriority();
                        thread.Start();
                    }
                },
                null,
                5 * 60 * 1000,
                PrivateInfoCheckInterval);
        }

        /// <summary>
        /// Passes the same IsSetupMonitoring gate as Start, so with parameters unset it neither
        /// sets the abort flag nor disposes the timer.
        /// </summary>
        public void Stop()
        {
            if (IsSetupMonitoring() == false)
            {
                return;
            }
            // Setting aborted before disposing the timer matters because disposing does not affect
            // a scan thread already running; only this flag makes it break at its next file.
            aborted = true;

            // 機微情報定期スレッドの停止
            if (this.CooperateWithServer && privateInfoCheckTimer != null)
            {
                this.privateInfoCheckTimer.Dispose();
                this.privateInfoCheckTimer = null;
            }
        }

        /// <summary>
        /// スキャン設定から情報スキャンを行う
        /// </summary>
        /// <param name="scanSetting">スキャン設定</param>
        /// <param name="action">中断判定</param>
        /// <param name="message">ログ出力先</param>
        /// <returns>検出された情報</returns>
        public IEnumerable<PrivateInfo> GetPrivateInfo(
            GetInfoApi.ScanSetting scanSetting,
            Func<bool> action,
            Action<string> message = null)
        {
            // Because this method is an iterator, none of its body runs until the caller starts
            // enumerating, including this settings log. GetPrivateInfoProc starts it with ToList.
            if (message != null)
            {
                message(string.Format("DoThresholdScan:{0}", scanSetting.DoThresholdScan));
                message(string.Format("ThresholdNum:{0}", scanSetting.ThresholdNum));
                message(string.Format("DoFileNameScan:{0}", scanSetting.DoFileNameScan));
                message(string.Format("FileNames:{0}", scanSetting.FileNames == null ? "" : string.Join(",", scanSetting.FileNames)));
                message(string.Format("DoQuickScan:{0}", scanSetting.DoQuickScan));
                message(string.Format("DoFullScan:{0}", scanSetting.DoFullScan));
                // Unlike FileNames, ScanDirectories, DoNotScanDirectories and ScanExtensions are
                // joined without null checks, so they must be non-null here and in the scan below.
                message(string.Format("ScanDirectories:{0}", string.Join(",", scanSetting.ScanDirectories)));
                message(string.Format("DoNotScanDirectories:{0}", string.Join(",", scanSetting.DoNotScanDirectories)));
                message(string.Format("ScanExtensions:{0}", string.Join(",", scanSetting.ScanExtensions)));
                message(string.Format("UseCache:{0}", scanSetting.UseCache));
                message(string.Format("CacheDirectory:{0}", scanSetting.CacheDirectory));
                message(string.Format("MaxFileSize:{0}", scanSetting.MaxFileSize));
                message(string.Format("PdfScanPageNum:{0}", scanSetting.PdfScanPageNum));
                message(string.Format("MaxFileSizeForHash:{0}", scanSetting.MaxFileSizeForHash));
            }

            // With both scans off the sequence is empty; this log goes to the injected Message,
            // not to the message argument.
            if (scanSetting.DoThresholdScan == false && scanSetting.DoFileNameScan == false)
            {
                Message?.Invoke("private info scan skipped.");
                yield break;
            }

            // Extensions are lowered here for the filter, and DoThresholdScan ignores their case, so
            // an upper-case entry matches as well.
            var scanExtensions = scanSetting.ScanExtensions.Select(i => i.ToLower()).ToList();

            // Unioning each directory's files into one sequence means overlapping directories,
            // such as C:\a and C:\a\b, contribute each path once.
            IEnumerable<string> filePaths = new List<string>();
            foreach (var scanDir in scanSetting.ScanDirectories)
            {
                filePaths = filePaths.Union(NorlaDor.Utility.GetAllFiles(scanDir));
            }
            filePaths = filePaths.Distinct();
            // A path is dropped when it contains any DoNotScanDirectories entry as an ordinal,
            // case-sensitive substring. For example, the entry \tmp\ excludes C:\x\tmp\a.txt but
            // not C:\x\TMP\a.txt. ToList fixes the set so the lazy Union chain is evaluated only
            // once.
            filePaths = filePaths.Where(filePath =>
                    scanSetting.DoNotScanDirectories.All(doNotScanDir =>
                        filePath.Contains(doNotScanDir) == false)).ToList();
            // The yielded path is lowered, so FilePath, FileName and cache file names in the
            // results are all lower case. A file with no extension gives "" and passes only if
            // ScanExtensions holds an empty entry.
            foreach (var filePath in filePaths.Select(filePath => new { filePath, ext = Path.GetExtension(filePath).TrimStart(new[] { '.' }).ToLower(), }).Where(e => scanExtensions.Contains(e.ext)).Select(e => e.filePath.ToLower()))
            {
                // The abort check runs before each file, so after Stop at most the file in
                // progress completes.
                if (action != null && action.Invoke())
                    break;

                // しきい値スキャン
                if (scanSetting.DoThresholdScan)
                {
                    List<PrivateInfo> thrPrivateinfos = DoThresholdScan(scanSetting, filePath);
                    foreach (var thrPrivateinfo in thrPrivateinfos)
                    {
                        yield return thrPrivateinfo;
                    }
                }

                // ファイル名スキャン
                if (scanSetting.DoFileNameScan)
                {
                    // One file can yield both threshold results and a single file-name result.
                    PrivateInfo fileNamePrivateinfo = DoFileNameScan(scanSetting, filePath);
                    if (fileNamePrivateinfo != null)
                    {
                        yield return fileNamePrivateinfo;
                    }
                }

                // Pauses between files according to monitoringPriority, which is read again for
                // each file.
                MonitoringPriorityExtensions.Wait( this.monitoringPriority );
            }

        }

        /// <summary>
        /// しきい値スキャン
        /// </summary>
        /// <param name="scanSetting">スキャン設定</param>
        /// <param name="filePath">ファイルパス</param>
        /// <returns>マッチした情報のリスト</returns>
        private List<PrivateInfo> DoThresholdScan(GetInfoApi.ScanSetting scanSetting, string filePath)
        {
            // 拡張子スキャン対象か確認
            string ext = Path.GetExtension(filePath).TrimStart(new[] { '.' }).ToLower();
            // Repeats the caller's extension filter case-insensitively, so a direct call with an
            // unlisted extension returns an empty list.
            if (scanSetting.ScanExtensions.Contains(ext, StringComparer.OrdinalIgnoreCase) == false)
            {
                return new List<PrivateInfo>();
            }
            // ファイルの情報を取得
            long length = -1;
            DateTimeRelavant dateTimes;
            // When GetFileInfo fails, which it logs itself, the file gives no results.
            if (this.GetFileInfo(filePath, out length, out dateTimes) == false)
            {
                return new List<PrivateInfo>();
            }
            // ファイルサイズ上限より大きければスキャンしない
            if (scanSetting.MaxFileSize < length)
            {
                // A file exactly MaxFileSize bytes long is still scanned; only larger files stop
                // here.
                return new List<PrivateInfo>();
            }
            // 結果格納用に保持しておく
            string fileName = Path.GetFileName(filePath);
            // Paths and names over 250 characters are cut to 247 characters plus "...", exactly
            // 250 in all. A 300-character path keeps its first 247 characters.
            string outFilePath = filePath.Length <= 250 ? filePath : filePath.Substring(0, 247) + "...";
            string outFileName = fileName.Length <= 250 ? fileName : fileName.Substring(0, 247) + "...";

            List<PrivateInfo> privateinfos = new List<PrivateInfo>();

            // With the cache, the counts of all four categories are summed and compared once to
            // ThresholdNum, giving at most one result. Without it, each category is compared on
            // its own and may give its own result. With ThresholdNum 3 and counts {0,2,2,0}, the
            // cached path reports one result of 4, while the uncached path reports none.
            if (scanSetting.UseCache)
            {
                InputParams inParams = new InputParams
                {
                    FilePath = filePath,
                    UpdatedDateTime = dateTimes.UpdatedDateTime,
                    Ext = ext,
                };
                OutputParams outParams;
                // GetConditionValue reads the cache or recomputes and rewrites it. If both fail,
                // outParams can lack its arrays, the indexing below throws into the catch, and the
                // file gives no results.
                GetConditionValue(scanSetting, inParams, out outParams);
                try
                {
                    // Each category's matched strings are joined with spaces, so affectedNames has
                    // one entry per category, in the order GetConditionValue and ReadContens use.
                    string[] affectedNames = (from i in outParams.MatchedPrivateInfos select string.Join(" ", i)).ToArray();
                    int[] num = outParams.TotalPrivateInfoNums;
                    string hash = outParams.Hash;
                    bool isHashExist = !string.IsNullOrEmpty(hash);
                    bool isNewHashCreate = false;
                    // The four slots are read by fixed index, so both arrays must hold at least
                    // four entries; GetConditionValue and ReadContens each build exactly four.
                    var cond = new[] { new { Keyword = affectedNames[0], PrivateInfoNum = num[0] }, new { Keyword = affectedNames[1], PrivateInfoNum = num[1] }, new { Keyword = affectedNames[2], PrivateInfoNum = num[2] }, new { Keyword = affectedNames[3], PrivateInfoNum = num[3] }, };
                    string keyword = string.Empty;
                    int itemCount = 0;
                    // Only positive counts add to the total.
                    foreach (var c in cond)
                    {
                        if (c.PrivateInfoNum > 0)
                        {
                            itemCount += c.PrivateInfoNum;
                        }
                    }
                    if (itemCount > 0)
                    {
                        // ThresholdNum is inclusive: a total equal to it is reported.
                        if (scanSetting.ThresholdNum <= itemCount)
                        {
                            // The keyword holds every category's matches, empty categories
                            // included, so it can contain runs of spaces. It is cut to 250
                            // characters the same way as the path.
                            keyword = string.Join(" ", affectedNames);
                            if (keyword.Length > 250)
                            {
                                keyword = keyword.Substring(0, 247) + "...";
                            }
                            // When the cache gave no hash, the reported hash is empty, and
                            // isNewHashCreate marks that the cache file's hash field is to be
                            // written below.
                            if (!isHashExist && !isNewHashCreate)
                            {
                                hash = "";
                                isNewHashCreate = true;
                            }
                            privateinfos.Add(new PrivateInfo(dateTimes)
                            {
                                DetectType = 1,
                                ScanType = 1,
                                Keyword = keyword,
                                FileName = outFileName,
                                FilePath = outFilePath,
                                FileSize = length,
                                Hash = hash,
                                PrivateInfoNum = itemCount,
                            });
                        }
                    }
                    // The hash is written only into a cache file that already exists, at the path
                    // GetConditionValue builds. WriteHash overwrites bytes in place and leaves the
                    // stored counts and lists as they are.
                    if (isNewHashCreate)
                    {
                        try
                        {
                            System.IO.Directory.CreateDirectory(scanSetting.CacheDirectory);
                        }
                        catch (Exception ex)
                        {
                            Message?.Invoke("Directory.CreateDirectory error: " + ex.ToString());
                        }
                        string saveFilePath = Path.Combine(scanSetting.CacheDirectory, inParams.FilePath.Replace(":", "") + ".dat");
                        if (File.Exists(saveFilePath))
                        {
                            WriteHash(saveFilePath, hash);
                        }
                    }
                }
                catch (Exception e)
                {
                    // Any failure in the cached path is logged with the file path; the file
                    // contributes no threshold results, and the scan moves on to the next file.
                    Message?.Invoke("Add PrivateInfo error: " + e.ToString());
                    Message?.Invoke("Error Path: " + filePath);
                }
            }
            else
            {
                int[] num;
                string[] affectedNames;
                // Without the cache, the text is extracted and matched on every scan, and no cache
                // file is read or written. This branch has no try/catch, so an exception here
                // leaves DoThresholdScan and GetPrivateInfo and reaches the enumerating caller.
                CommonFunc.GetPrivateInfoMatched(PrivateInfoUtility.GetTextFromFile(filePath, scanSetting.PdfScanPageNum), new[] { 250, 250, 250, 250 }, out num, out affectedNames);
                var cond = new[] { new { Keyword = affectedNames[0], PrivateInfoNum = num[0] }, new { Keyword = affectedNames[1], PrivateInfoNum = num[1] }, new { Keyword = affectedNames[2], PrivateInfoNum = num[2] }, new { Keyword = affectedNames[3], PrivateInfoNum = num[3] }, };
                foreach (var item in cond)
                {
                    if (item.PrivateInfoNum > 0)
                    {
                        if (scanSetting.ThresholdNum <= item.PrivateInfoNum)
                        {
                            // Each category that meets the threshold on its own gets a separate
                            // result, with that category's matches as the keyword.
                            privateinfos.Add(new PrivateInfo(dateTimes)
                            {
                                DetectType = 1,
                                ScanType = 1,
                                Keyword = item.Keyword,
                                FileName = outFileName,
                                FilePath = outFilePath,
                                FileSize = length,
                                Hash = "",
                                PrivateInfoNum = item.PrivateInfoNum,
                            });
                        }
                    }
                }
            }
            return privateinfos;
        }

        /// <summary>
        /// Returns one result when any FileNames entry occurs in the file name, ignoring case; the
        /// first matching entry in list order becomes the keyword. With FileNames {"secret",
        /// "list"} and the file "secretlist.xlsx", the keyword is "secret". Unlike DoThresholdScan,
        /// it applies no size limit and cuts long paths and names to their first 250 characters
        /// without "...". FileNames must be non-null.
        /// </summary>
        private PrivateInfo DoFileNameScan(GetInfoApi.ScanSetting scanSetting, string filePath)
        {
            string fileName = Path.GetFileName(filePath);
            string keyword = scanSetting.FileNames.FirstOrDefault(i => fileName.IndexOf(i, StringComparison.OrdinalIgnoreCase) != -1);
            if (string.IsNullOrEmpty(keyword))
            {
                return null;
            }

            string ext = Path.GetExtension(filePath).TrimStart(new[] { '.' }).ToLower();

            // ファイルの情報を取得
            long length = -1;
            DateTimeRelavant dateTimes;
            // If the file's information cannot be read, the result is dropped even though the name
            // matched.
            if (this.GetFileInfo(filePath, out length, out dateTimes) == false)
            {
                return null;
            }

            // 結果格納用に保持しておく
            string outFilePath = filePath.Length <= 250 ? filePath : filePath.Substring(0, 250);
            string outFileName = fileName.Length <= 250 ? fileName : fileName.Substring(0, 250);

            // DetectType 2 marks file-name results, while DoThresholdScan uses 1. PrivateInfoNum
            // keeps its default here.
            return new PrivateInfo(dateTimes)
            {
                DetectType = 2,
                ScanType = 1,
                Keyword = keyword,
                FileName = outFileName,
                FilePath = outFilePath,
                FileSize = length,
                Hash = "",
            };
        }


        /// <summary>
        /// Returns true with the size and three timestamps when FileInfo can read them. On any
        /// exception it logs and returns false, leaving length 0 and all dates at DateTime(0);
        /// callers check the return value and skip the file.
        /// </summary>
        private bool GetFileInfo(string filePath, out long length, out DateTimeRelavant dateTimes)
        {
            length = 0;
            dateTimes = new DateTimeRelavant();
            dateTimes.CreatedDateTime = new DateTime(0);
            dateTimes.UpdatedDateTime = new DateTime(0);
            dateTimes.LastAccessDateTime = new DateTime(0);

            bool ret = false;
            try
            {
                FileInfo fileInfo = new FileInfo(filePath);
                length = fileInfo.Length;
                dateTimes.CreatedDateTime = fileInfo.CreationTime;
                dateTimes.UpdatedDateTime = fileInfo.LastWriteTime;
                dateTimes.LastAccessDateTime = fileInfo.LastAccessTime;
                ret = true;
            }
            catch (Exception ex)
            {
                Message?.Invoke("FileInfo error: " + ex.ToString());
            }
            return ret;
        }



        /// <summary>
        /// キャッシュから検出結果を取得し、無効なら再計算してキャッシュを作成する
        /// </summary>
        /// <param name="scanSetting">スキャン設定</param>
        /// <param name="inParams">対象ファイルの情報</param>
        /// <param name="outParams">出力：ハッシュ値・検出件数取得結果</param>
        private void GetConditionValue(GetInfoApi.ScanSetting scanSetting, InputParams inParams, out OutputParams outParams)
        {
            // outParams starts as an empty OutputParams with null arrays, and that is what the
            // caller gets if neither the cache read nor the recompute succeeds.
            outParams = new OutputParams();
            bool isCacheNotAvailable = false;
            bool isCacheNotMatch = false;
            bool isReadError = false;

            // キャッシュファイルパス
            try
            {
                // Only CacheDirectory itself is created here; WriteContens creates the nested
                // folders for the cache file later.
                System.IO.Directory.CreateDirectory(scanSetting.CacheDirectory);
            }
            catch (Exception ex)
            {
                Message?.Invoke("CreateDirectory error: " + ex.ToString());
            }
            // The cache file mirrors the scanned path under CacheDirectory: removing ':' makes the
            // path relative, so Path.Combine appends it. For CacheDirectory D:\cache and the file
            // c:\data\a.txt, the cache file is D:\cache\c\data\a.txt.dat.
            string saveFilePath = Path.Combine(scanSetting.CacheDirectory, inParams.FilePath.Replace(":", "") + ".dat");

            // キャッシュがあるか確認
            if (File.Exists(saveFilePath) == false)
            {
                // A missing cache file always leads to a recompute.
                isCacheNotAvailable = true;
            }
            else
            {
                // キャッシュを読み込み
                DateTime updateDateTime = new DateTime(1970, 1, 1);
                // -1 stands for a failed read until ReadContens returns, and an exception from it,
                // such as for trailing bytes, also ends as -1. After a good read, the cache is
                // stale when its stored time and the file's LastWriteTime differ by one second or
                // more. For example, 10:00:00.4 against 10:00:00.9 still matches, but 10:00:00.4
                // against 10:00:01.4 does not.
                int isReaded = -1;
                try
                {
                    // キャッシュ読み込み
                    // キャッシュバイナリデータへのアクセスはこのスコープ内限定とする
                    isReaded = ReadContens(saveFilePath, out updateDateTime, out outParams);
                }
                catch (Exception ex)
                {
                    Message?.Invoke(string.Format("ReadContens() error. {0} {1}", ex.Message, ex.StackTrace));
                    isReaded = -1;
                }
                // キャッシュ読み出しに成功したら
                if (isReaded == 0)
                {
                    // 参考情報とキャッシュ更新日の照合
                    if (Math.Abs((updateDateTime - inParams.UpdatedDateTime).TotalSeconds) >= 1)
                    {
                        // キャッシュ更新日 != ファイル更新日
                        // 内容が更新されているため再計算
                        isCacheNotMatch = true;
                    }
                }
                else
                {
                    // Any negative code marks the field where the buffer ran short; it makes the
                    // cache count as unreadable and forces a recompute that overwrites the file.
                    isReadError = true;
                    Message?.Invoke(
                        string.Format
                            (
                                "ReadContens() error. errorCode:{0} saveFilePath:{1}",
                                isReaded,
                                saveFilePath
                            )
                        );
                }
            }

            // キャッシュ情報の再計算
            if (isCacheNotAvailable || isCacheNotMatch || isReadError)
            {
                try
                {
                    // The recompute extracts the text once and collects four lists in a fixed
                    // order: GetMyNumberList results, FamilyNames matches, Prefectures matches and
                    // RegularEx matches. This is the category order of the cache layout and of
                    // affectedNames in DoThresholdScan.
                    string text = PrivateInfoUtility.GetTextFromFile(inParams.FilePath, scanSetting.PdfScanPageNum);
                    List<string> myList = CommonFunc.GetMyNumberList(text, 1000);
                    List<string> famList = CommonFunc.GetKeywordsMatched(text, GlobalParams.FamilyNames, 1000);
                    List<string> preList = CommonFunc.GetKeywordsMatched(text, GlobalParams.Prefectures, 1000);
                    List<string> regList = CommonFunc.GetRegexMatched(text, GlobalParams.RegularEx, 1000);
                    OutputParams tmpOp = new OutputParams();
                    tmpOp.Hash = "";
                    tmpOp.FileSize = 0;
                    // Counts and stored strings both come from Distinct lists, so a value found
                    // five times counts as one.
                    tmpOp.TotalPrivateInfoNums = new int[] {
                        myList.Distinct().ToList().Count,
                        famList.Distinct().ToList().Count,
                        preList.Distinct().ToList().Count,
                        regList.Distinct().ToList().Count
                    };
                    tmpOp.MatchedPrivateInfos = new string[][] {
                        myList.Distinct().ToList().ToArray(),
                        famList.Distinct().ToList().ToArray(),
                        preList.Distinct().ToList().ToArray(),
                        regList.Distinct().ToList().ToArray()
                    };
                    // outParams is replaced only after all four lists are built, so a failure
                    // above leaves whatever the cache read produced.
                    outParams = tmpOp;
                    // The record is stamped with the file's LastWriteTime rather than the current
                    // time, so the next scan of an unchanged file matches it. If the write fails,
                    // WriteContens logs and returns false, and the next scan recomputes.
                    WriteContens(saveFilePath, inParams.UpdatedDateTime, outParams);
                }
                catch (Exception ex)
                {
                    Message?.Invoke(string.Format("create cache error. {0} {1}", ex.Message, ex.StackTrace));
                }
            }
        }


        /// <summary>
        /// Carries what GetConditionValue needs about the scanned file: its path, for naming the
        /// cache file, and its last-write time, for the staleness check and for the stored
        /// timestamp.
        /// </summary>
        public class InputParams
        {
            public string FilePath { get; set; }
            public DateTime UpdatedDateTime { get; set; }
            public string Ext { get; set; }
        }

        /// <summary>
        /// Holds one cache record, with both arrays indexed by category in the order
        /// GetConditionValue builds them. TotalPrivateInfoNums can exceed the stored list lengths,
        /// because WriteContens keeps at most 255 strings per category while counts go up to 65535.
        /// </summary>
        public class OutputParams
        {
            /// <summary>
            /// 16Byte
            /// </summary>
            public string Hash { get; set; }
            /// <summary>
            /// Stored as the four bytes after the timestamp; GetConditionValue always sets it to 0.
            /// </summary>
            public uint FileSize { get; set; }
            public int[] TotalPrivateInfoNums { get; set; }
            public string[][] MatchedPrivateInfos { get; set; }
        }


        /// <summary>
        /// 16進数の文字列をバイト配列に変換する
        /// </summary>
        private static byte[] HexStringToByteArray(string str)
        {
            // Each pair of characters becomes one byte, so "0a1f" gives {0x0A, 0x1F}. With an
            // odd-length string, Substring throws on the last, single character.
            var bytes = new List<byte>();
            for (int i = 0; i < str.Length; i += 2)
            {
                bytes.Add(Convert.ToByte(str.Substring(i, 2), 16));
            }
            return bytes.ToArray();
        }

        /// <summary>
        /// The inverse of HexStringToByteArray: two lower-case hex digits per byte, so {0x0A, 0xFF}
        /// gives "0aff" and 16 bytes give 32 characters.
        /// </summary>
        private static string ByteArrayToHexString(byte[] bin)
        {
            StringBuilder sb = new StringBuilder();
            foreach (byte val in bin)
            {
                sb.Append(val.ToString("x2"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// キャッシュファイルを読み込み
        /// </summary>
        /// <param name="filePath">キャッシュファイルパス</param>
        /// <param name="updateDateTime">出力：日時</param>
        /// <param name="outParams">出力：ハッシュ値・検出件数取得結果</param>
        /// <returns>処理ステータス</returns>
        /// <remarks>0:成功時、負値:失敗時</remarks>
        private int ReadContens(string filePath, out DateTime updateDateTime, out OutputParams outParams)
        {
            // Reads the layout WriteContens writes: an 8-byte DateTime.ToBinary value, a 4-byte
            // FileSize and a 16-byte hash, then four category blocks. Each block is a 2-byte count
            // and a 1-byte entry count, followed by the entries. Header fields are checked against
            // the buffer length before they are read, and a short buffer returns a distinct
            // negative code for the field that was missing.
            updateDateTime = new DateTime(0);
            outParams = new OutputParams();
            byte[] buf = new byte[] { };
            try
            {
                // A read failure is logged and leaves the buffer empty, so the first length check
                // returns -1.
                buf = File.ReadAllBytes(filePath);
            }
            catch (Exception ex)
            {
                Message?.Invoke("File.ReadAllBytes error: " + ex.ToString());
            }

            int offset = 0;
            if (buf.Length < offset + 8)
            {
                return -1;
            }
            // FromBinary undoes the ToBinary that WriteContens applied, giving back the file time
            // stored with the record.
            updateDateTime = DateTime.FromBinary(BitConverter.ToInt64(buf, offset));
            offset += 8;
            if (buf.Length < offset + 4)
            {
                return -2;
            }
            outParams.FileSize = BitConverter.ToUInt32(buf, offset);
            offset += 4;
            if (buf.Length < offset + 16)
            {
                return -3;
            }
            // The hash stays raw here and becomes hex only once the whole record has been read.
            byte[] hash = new byte[16];
            Buffer.BlockCopy(buf, offset, hash, 0, 16);
            offset += 16;

            if (buf.Length < offset + 2)
            {
                return -4;
            }
            int num0 = BitConverter.ToUInt16(buf, offset);
            offset += 2;
            if (buf.Length < offset + 1)
            {
                return -5;
            }
            int size0 = buf[offset];
            offset += 1;
            if (buf.Length < offset + size0)
            {
                return -6;
            }
            // Category 0 entries take 5 bytes each. Each is copied into the low bytes of an 8-byte
            // buffer whose top three bytes are never written, so every value is below 2^40
            // (1,099,511,627,776). The twelve-digit format restores leading zeros, so a stored
            // 1234 comes back as "000000001234".
            byte[] tmpBow = new byte[8];
            List<string> list0 = new List<string>();
            for (int i = 0; i < size0; i++)
            {
                Buffer.BlockCopy(buf, offset, tmpBow, 0, 5);
                long myblock = BitConverter.ToInt64(tmpBow, 0);
                list0.Add(myblock.ToString("000000000000"));
                offset += 5;
            }

            if (buf.Length < offset + 2)
            {
                return -7;
            }
            int num1 = BitConverter.ToUInt16(buf, offset);
            offset += 2;
            if (buf.Length < offset + 1)
            {
                return -8;
            }
            int size1 = buf[offset];
            offset += 1;
            if (buf.Length < offset + size1)
            {
                return -9;
            }
            List<string> list1 = new List<string>();
            for (int i = 0; i < size1; i++)
            {
                string name;
                // Category 1 stores one byte per entry, an index into IndexFamilyNameDictionary;
                // an index missing from it adds null to the list.
                GlobalParams.IndexFamilyNameDictionary.TryGetValue(buf[offset], out name);
                list1.Add(name);
                offset += 1;
            }

            if (buf.Length < offset + 2)
            {
                return -10;
            }
            int num2 = BitConverter.ToUInt16(buf, offset);
            offset += 2;
            if (buf.Length < offset + 1)
            {
                return -11;
            }
            int size2 = buf[offset];
            offset += 1;
            if (buf.Length < offset + size2)
            {
                return -12;
            }
            List<string> list2 = new List<string>();
            for (int i = 0; i < size2; i++)
            {
                string pref;
                // Category 2 is decoded the same way, through IndexPrefectureDictionary.
                GlobalParams.IndexPrefectureDictionary.TryGetValue(buf[offset], out pref);
                list2.Add(pref);
                offset += 1;
            }
            // 簡易スキャン
            if (buf.Length == offset)
            {
                // A buffer that ends right after category 2 is the short form. Category 3 gets
                // count 0 and a one-element array holding null, which string.Join in
                // DoThresholdScan turns into an empty keyword part.
                OutputParams op = new OutputParams();
                op.Hash = ByteArrayToHexString(hash);
                op.TotalPrivateInfoNums = new int[] { num0, num1, num2, 0 };
                op.MatchedPrivateInfos = new string[][] { list0.ToArray(), list1.ToArray(), list2.ToArray(), new string[1] };
                outParams = op;
                return 0;
            }

            // 詳細スキャン
            if (buf.Length < offset + 2)
            {
                return -13;
            }
            int num3 = BitConverter.ToUInt16(buf, offset);
            offset += 2;
            if (buf.Length < offset + 1)
            {
                return -14;
            }
            int size3 = buf[offset];
            offset += 1;
            List<string> list3 = new List<string>();
            int bufSize;
            // Each category 3 entry is a 2-byte byte length followed by that many UTF-16 bytes;
            // "abc" is stored as the length 6 followed by six bytes.
            for (int i = 0; i < size3; i++)
            {
                try
                {
                    if (buf.Length < offset + 2)
                    {
                        return -15;
                    }
                    bufSize = BitConverter.ToUInt16(buf, offset);
                    offset += 2;
                    if (buf.Length < offset + bufSize)
                    {
                        return -16;
                    }
                    byte[] tmpStr = new byte[bufSize];
                    Buffer.BlockCopy(buf, offset, tmpStr, 0, bufSize);
                    string s = Encoding.Unicode.GetString(tmpStr, 0, bufSize);
                    list3.Add(s);
                    offset += bufSize;
                }
                catch (Exception ex)
                {
                    Message?.Invoke("BitConverter/Buffer error: " + ex.ToString());
                }
            }

            // Any bytes left after category 3 make the record invalid. GetConditionValue catches
            // this exception and recomputes.
            if (buf.Length != offset)
            {
                throw new Exception(string.Format("bufSize({0}) != offset({1})", buf.Length, offset));
            }
            else
            {
                OutputParams op = new OutputParams();
                op.Hash = ByteArrayToHexString(hash);
                op.TotalPrivateInfoNums = new int[] { num0, num1, num2, num3 };
                op.MatchedPrivateInfos = new string[][] { list0.ToArray(), list1.ToArray(), list2.ToArray(), list3.ToArray() };
                outParams = op;
                return 0;
            }
        }

        /// <summary>
        /// ハッシュのみを書き込み
        /// </summary>
        /// <param name="filePath">キャッシュファイルパス</param>
        /// <param name="hash">ハッシュ値（16進数文字列）</param>
        /// <returns>処理成否</returns>
        private bool WriteHash(string filePath, string hash)
        {
            // Offset 12 is where the 16-byte hash starts, after the 8-byte timestamp and the
            // 4-byte FileSize. FileMode.Open writes in place, so the rest of the record is kept,
            // and a missing file fails and returns false.
            byte[] hashBin = HexStringToByteArray(hash);
            bool isSuccess = false;
            try
            {
                using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Write))
                {
                    fs.Seek(12, SeekOrigin.Begin);
                    fs.Write(hashBin, 0, hashBin.Length);
                }
                isSuccess = true;
            }
            catch (Exception ex)
            {
                Message?.Invoke("FileStream error: " + ex.ToString());
            }
            return isSuccess;
        }

        /// <summary>
        /// キャッシュファイルを書き込み
        /// </summary>
        /// <param name="filePath">キャッシュファイルパス</param>
        /// <param name="updateDateTime">更新日時</param>
        /// <param name="outParams">出力：ハッシュ値・検出件数取得結果</param>
        /// <returns>処理成否</returns>
        private bool WriteContens(string filePath, DateTime updateDateTime, OutputParams outParams)
        {
            bool isSuccess = false;

            // Counts above 65535 are stored as 65535, and lists longer than 255 keep only their
            // first 255 entries. A category with 300 distinct matches therefore stores count 300
            // and 255 strings.
            byte[] bin0 = BitConverter.GetBytes(updateDateTime.ToBinary());
            byte[] bin1 = BitConverter.GetBytes(outParams.FileSize);
            byte[] hash = string.IsNullOrEmpty(outParams.Hash) ? new byte[16] : HexStringToByteArray(outParams.Hash);
            byte[] bin2 = BitConverter.GetBytes(outParams.TotalPrivateInfoNums[0] > ushort.MaxValue ? ushort.MaxValue : (ushort)outParams.TotalPrivateInfoNums[0]);
            byte hSz0 = outParams.MatchedPrivateInfos[0].Length > byte.MaxValue ? byte.MaxValue : (byte)outParams.MatchedPrivateInfos[0].Length;
            byte[] bin3 = BitConverter.GetBytes(outParams.TotalPrivateInfoNums[1] > ushort.MaxValue ? ushort.MaxValue : (ushort)outParams.TotalPrivateInfoNums[1]);
            byte hSz1 = outParams.MatchedPrivateInfos[1].Length > byte.MaxValue ? byte.MaxValue : (byte)outParams.MatchedPrivateInfos[1].Length;
            byte[] bin4 = BitConverter.GetBytes(outParams.TotalPrivateInfoNums[2] > ushort.MaxValue ? ushort.MaxValue : (ushort)outParams.TotalPrivateInfoNums[2]);
            byte hSz2 = outParams.MatchedPrivateInfos[2].Length > byte.MaxValue ? byte.MaxValue : (byte)outParams.MatchedPrivateInfos[2].Length;
            byte[] bin5 = BitConverter.GetBytes(outParams.TotalPrivateInfoNums[3] > ushort.MaxValue ? ushort.MaxValue : (ushort)outParams.TotalPrivateInfoNums[3]);
            byte hSz3 = outParams.MatchedPrivateInfos[3].Length > byte.MaxValue ? byte.MaxValue : (byte)outParams.MatchedPrivateInfos[3].Length;
            // bufSize covers the fixed fields, categories 0 to 2 and the category 3 header.
            // Category 3 strings vary in length, so the loop below grows the buffer for each one.
            // With 2, 1 and 0 entries in categories 0 to 2, the size is 51 bytes, and one category
            // 3 string "abc" (6 UTF-16 bytes) brings it to 59.
            int bufSize = 8 + 4 + 16 + 2 + 1 + 5 * hSz0 + 2 + 1 + hSz1 + 2 + 1 + hSz2 + 2 + 1;
            byte[] buf = new byte[bufSize];
            int offset = 0;

            Buffer.BlockCopy(bin0, 0, buf, offset, 8);
            offset += 8;
            Buffer.BlockCopy(bin1, 0, buf, offset, 4);
            offset += 4;
            Buffer.BlockCopy(hash, 0, buf, offset, 16);
            offset += 16;
            Buffer.BlockCopy(bin2, 0, buf, offset, 2);
            offset += 2;
            buf[offset] = hSz0;
            offset += 1;
            for (int i = 0; i < hSz0; i++)
            {
                // Each category 0 string is parsed as a long, and only its low 5 bytes are kept,
                // which is enough for any twelve-digit value. A non-numeric string makes
                // long.Parse throw out of WriteContens; GetConditionValue catches it.
                Buffer.BlockCopy(BitConverter.GetBytes(long.Parse(outParams.MatchedPrivateInfos[0][i])), 0, buf, offset, 5);
                offset += 5;
            }

            Buffer.BlockCopy(bin3, 0, buf, offset, 2);
            offset += 2;
            buf[offset] = hSz1;
            offset += 1;
            for (int i = 0; i < hSz1; i++)
            {
                int index;
                // Names are stored as their index byte. A name missing from
                // FamilyNameIndexDictionary is written as 0, and an index above 255 keeps only its
                // low byte.
                GlobalParams.FamilyNameIndexDictionary.TryGetValue(outParams.MatchedPrivateInfos[1][i], out index);
                buf[offset] = (byte)index;
                offset += 1;
            }

            Buffer.BlockCopy(bin4, 0, buf, offset, 2);
            offset += 2;
            buf[offset] = hSz2;
            offset += 1;
            for (int i = 0; i < hSz2; i++)
            {
                int index;
                // Prefectures are stored the same way, through PrefectureIndexDictionary.
                GlobalParams.PrefectureIndexDictionary.TryGetValue(outParams.MatchedPrivateInfos[2][i], out index);
                buf[offset] = (byte)index;
                offset += 1;
            }

            Buffer.BlockCopy(bin5, 0, buf, offset, 2);
            offset += 2;
            buf[offset] = hSz3;
            offset += 1;
            for (int i = 0; i < hSz3; i++)
            {
                try
                {
                    // Each string is written as a 2-byte UTF-16 byte length followed by its bytes,
                    // and the buffer is resized before either is copied.
                    byte[] s0 = Encoding.Unicode.GetBytes(outParams.MatchedPrivateInfos[3][i]);
                    byte[] bin = BitConverter.GetBytes(s0.Length > ushort.MaxValue ? ushort.MaxValue : (ushort)s0.Length);
                    bufSize += 2 + s0.Length;
                    Array.Resize(ref buf, bufSize);
                    Buffer.BlockCopy(bin, 0, buf, offset, 2);
                    offset += 2;
                    Buffer.BlockCopy(s0, 0, buf, offset, s0.Length);
                    offset += s0.Length;
                }
                catch (Exception ex)
                {
                    Message?.Invoke("Array/Buffer error: " + ex.ToString());
                }
            }

            // bufSize and offset must agree once every field is written; if they differ, nothing
            // is written and the exception goes to the caller.
            if (bufSize != offset)
            {
                throw new Exception(string.Format("bufSize({0}) != offset({1})", bufSize, offset));
            }

            // Parent folders are created for the mirrored path, such as D:\cache\c\data, because
            // only CacheDirectory existed before. WriteAllBytes replaces any older record.
            try
            {
                // ディレクトリ作成
                System.IO.Directory.CreateDirectory(Path.GetDirectoryName(filePath) + "\\");
                // ファイル作成
                System.IO.File.WriteAllBytes(filePath, buf);
                isSuccess = true;
            }
            catch (Exception ex)
            {
                Message?.Invoke("Directory/File error: " + ex.ToString());
            }
            return isSuccess;
        }

        /// <summary>
        /// Runs one full scan on a thread created by Start's timer. It returns at once when a scan
        /// is already running; otherwise it builds settings from the current policy and collects
        /// all results with ToList. It saves them with SerializeByPassword only when the scan was
        /// not aborted, so this method does not write the results file after a Stop. It ends by
        /// logging the start time, end time and duration through PerformanceLog.
        /// </summary>
        public void GetPrivateInfoProc()
        {
            DateTime startTime = DateTime.Now;
            string logProcTime = "PrivateInfo monitor :\t\t" + startTime.ToString("HH:mm:ss.fff") + "\t";


            // When the timer fires again during a long scan, the new thread sees this flag and
            // returns without scanning.
            if (getPrivateInfoProcessing)
            {
                Message.Invoke("Skip GetPrivateInfoProc()");
                return;
            }

            getPrivateInfoProcessing = true;

            // The abort delegate reads aborted once per file, so Stop ends the enumeration early.
            // Log lines from GetPrivateInfo go to the same Message sink.
            Message.Invoke("private info scan started.");

            // 機微情報をスキャン
            List<PrivateInfo> privateInfo = GetPrivateInfo(PrivateInfoSettingsMaker.MakeScanSettings(this.PolicyInfo()), () => aborted, (m) => Message(m)).ToList();

            if (aborted == false)
            {
                AutoDailyDevKit.CommonFunc.SerializeByPassword(privateInfo, this.PrivateInfosFilePath);

                Message.Invoke("private info scan ended.");
            }
            else
            {
                Message.Invoke("private info scan aborted.");
            }
            // Cleared before the performance logging, so the next tick can scan even if that
            // logging throws.
            getPrivateInfoProcessing = false;

            // PerformanceLog is not null-checked, so a failure there is caught and logged here.
            // The logged line looks like "PrivateInfo monitor
            // :\t\t10:00:00.000\t10:03:20.500\t00:03:20.5000000".
            try
            {
                DateTime endTime = DateTime.Now;
                logProcTime += endTime.ToString("HH:mm:ss.fff") + "\t";
                TimeSpan duringTime = endTime - startTime;
                logProcTime += duringTime.ToString();
                PerformanceLog(logProcTime);
            }
            catch (Exception e)
            {
                Message(e.Message);
                Message(e.StackTrace);
            }
        }


        #endregion

        #region IMonitorPlugIn メンバー

        /// <summary>
        /// Changes the priority for scan threads created afterwards and the pause between files,
        /// including in a scan already running.
        /// </summary>
        public void SetMonitoringPriority( ADMonitorPlugIn.MonitoringPriority priority )
        {
            this.monitoringPriority = priority;
        }

        #endregion
    }
}
