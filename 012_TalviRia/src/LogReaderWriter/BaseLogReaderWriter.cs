using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace TalviRia.LogReaderWriter
{
    /// <summary>
    /// SQLite 対応前の CSV / .dat ログの読み込み。
    /// 1 件ずつの Read と まとめての Read があり、派生クラスはどちらかを上書きする。
    /// new DateTime(0) は期間の指定なし。
    /// </summary>
    public abstract class BaseLogReaderWriter<T> where T : class, new()
    {
        protected readonly object lockObj = new object();

        public Action<string> Message { get; set; }

        /// <summary>
        /// ログファイル (USB ログはフォルダ)
        /// </summary>
        protected abstract string FilePath { get; }

        public void ReadAll(Action<T> action)
        {
            // new DateTime(0) at both ends means no period limit (see IsTarget).
            Read(new DateTime(0), new DateTime(0), action);
        }

        public void ReadAll(Action<IEnumerable<T>> action)
        {
            Read(new DateTime(0), new DateTime(0), action);
        }

        public virtual void Read(DateTime startDateTime, DateTime endDateTime, Action<T> action)
        {
            // A maxItemNum of 0 means no limit, and returning false never stops the read early.
            Read(startDateTime, endDateTime, 0, i =>
            {
                action(i);
                return false;
            });
        }

        public virtual void Read(DateTime startDateTime, int maxItemNum, Action<T> action)
        {
            // There is no end limit, so reading stops only after maxItemNum items are collected.
            Read(startDateTime, new DateTime(0), maxItemNum, i =>
            {
                action(i);
                return false;
            });
        }

        public virtual void Read(DateTime startDateTime, DateTime endDateTime, Action<IEnumerable<T>> action)
        {
            Read(startDateTime, endDateTime, 0, items =>
            {
                action(items);
                return false;
            });
        }

        /// <summary>
        /// 1 件ずつ func に渡す。func が true を返すと中断。maxItemNum が 0 以下なら上限なし。
        /// </summary>
        public virtual void Read(DateTime startDateTime, DateTime endDateTime, int maxItemNum, Func<T, bool> func)
        {
            // Any stops at the first item for which func returns true. The list is already fully
            // built, so only the remaining callbacks are skipped.
            Read(startDateTime, endDateTime, maxItemNum, items => items.Any(func));
        }

        /// <summary>
        /// FilePath の CSV を期間内の件数だけまとめて func に渡す。
        /// </summary>
        public virtual void Read(DateTime startDateTime, DateTime endDateTime, int maxItemNum, Func<IEnumerable<T>, bool> func)
        {
            var infos = new List<T>();
            // The line reader ignores the period and the limit; both are applied in this loop.
            foreach (var line in ReadLinesFromSingleFile(FilePath, startDateTime, endDateTime, maxItemNum))
            {
                // The limit counts accepted items only. Lines outside the period, or lines that
                // fail to convert, do not count.
                if (maxItemNum > 0 && infos.Count >= maxItemNum)
                {
                    break;
                }

                var info = CommonFunc.ToObject<T>(line);
                DateTime dateTime;
                // A line that doesn't convert, or that has no registration time, is skipped
                // without notice.
                if (info != null && CommonFunc.GetDateTimeRegistered(info, out dateTime) && IsTarget(startDateTime, endDateTime, dateTime))
                {
                    infos.Add(info);
                }
            }
            // Called exactly once, even with an empty list. The return value is not used here.
            func(infos);
        }

        /// <summary>
        /// ファイルの全行。ファイルがなければ空。
        /// </summary>
        protected IEnumerable<string> ReadLinesFromSingleFile(string path, DateTime startDateTime, DateTime endDateTime, int maxItemNum)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return Enumerable.Empty<string>();
            }
            // Reads the whole file into memory as UTF-8 and drops blank lines.
            return File.ReadAllLines(path, Encoding.UTF8).Where(line => !string.IsNullOrWhiteSpace(line));
        }

        /// <summary>
        /// 期間内か (両端を含む)。new DateTime(0) の端は制限なし。
        /// </summary>
        protected bool IsTarget(DateTime startDateTime, DateTime endDateTime, DateTime dateTime)
        {
            // Both ends are inclusive. An end at midnight therefore keeps only entries exactly at
            // that instant from the final day.
            return (startDateTime == new DateTime(0) || startDateTime <= dateTime)
                && (endDateTime == new DateTime(0) || dateTime <= endDateTime);
        }
    }
}
