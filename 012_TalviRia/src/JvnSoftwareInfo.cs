/*
 * Mutable record of one software product's installed and latest version, when it was checked,
 * whether it is current, and a description.
 */
using System;

namespace TalviRia
{
    /// <summary>
    /// JVNチェック用特殊処理ソフトウェア情報
    /// </summary>
    public class JvnSoftwareInfo
    {
        public string Name { get; set; }                  // 名称
        public string InstalledVersion { get; set; }     // 現在のバージョン
        public string LatestVersion { get; set; }        // 最新のバージョン
        public DateTime CheckDateTime { get; set; }
        /// <summary>
        /// Set by the caller, not derived from the two version strings.
        /// </summary>
        public bool Latest { get; set; }        // 最新のバージョンかどうか
        public string Description { get; set; }          // 説明文
    }
}
