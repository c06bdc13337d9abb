/*
 * Mutable snapshot of one antivirus product's status. It holds the product name, a raw integer
 * state, whether definitions refresh automatically, whether real-time protection is on, and when
 * the values were taken.
 */
using System;

namespace TalviRia
{
    /// <summary>
    /// ウイルス対策ソフトの情報
    /// </summary>
    public class AntiVirusSoftwareInfo
    {
        /// <summary>
        /// Leaves every property at its default (null name, state 0, both flags false,
        /// DateTime.MinValue) for callers that fill the properties afterwards.
        /// </summary>
        public AntiVirusSoftwareInfo() { }

        /// <summary>
        /// ウイルス対策ソフトの情報
        /// </summary>
        /// <param name="productName">display name</param>
        /// <param name="state">int</param>
        /// <param name="refreshVirusDefinitionAutomatically">bool</param>
        /// <param name="realtimeGuard">bool</param>
        /// <param name="timeStamp">timestamp</param>
        public AntiVirusSoftwareInfo(string productName, int state, bool refreshVirusDefinitionAutomatically, bool realtimeGuard, DateTime timeStamp)
        {
            this.ProductName = productName;
            this.State = state;
            this.RefreshVirusDefinitionAutomatically = refreshVirusDefinitionAutomatically;
            this.RealtimeGuard = realtimeGuard;
            this.TimeStamp = timeStamp;
        }

        #region プロパティ
        public string ProductName { get; set; }                    // 製品名
        /// <summary>
        /// Kept as the integer supplied; nothing in this class interprets it.
        /// </summary>
        public int State { get; set; }
        public bool RefreshVirusDefinitionAutomatically { get; set; }
        public bool RealtimeGuard { get; set; }
        public DateTime TimeStamp { get; set; }                    // タイムスタンプ
        #endregion
    }
}
