using System;

namespace AutoDailyStorage
{
    /// <summary>
    /// ウィンドウ作業情報（アプリケーション使用情報）
    /// </summary>
    public class WindowWorkInfo
    {
        /// <summary>
        /// ウィンドウタイトル
        /// </summary>
        public string WindowTitle { get; set; }

        /// <summary>
        /// 操作時間合計[分]
        /// </summary> 
        public int SumOfManipulationTime { get; set; }

    }
    
    /// <summary>
    /// ウィンドウ作業情報（アプリケーション使用情報）拡張版（WindowTitle採用）
    /// </summary>
    public class WindowWorkInfoEx
    {
        /// <summary>
        /// ウィンドウタイトル
        /// </summary>
        public string WindowTitle { get; set; }

        /// <summary>
        /// 開始時間
        /// </summary>
        public DateTime StartTime { get; set; }

        /// <summary>
        /// 終了時間
        /// </summary>
        public DateTime EndTime { get; set; }
    }
}
