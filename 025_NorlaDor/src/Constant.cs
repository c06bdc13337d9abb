namespace NorlaDor
{
    /// <summary>
    /// 定数用静的クラス
    /// </summary>
    public class Constant
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        private Constant()
        {}

        /// <summary>
        /// 標準ウィンドウのスタイル設定
        /// </summary>
        public const int GWL_STYLE = -16;

        /// <summary>
        /// 拡張ウィンドウのスタイル設定
        /// </summary>
        public const int GWL_EXSTYLE = -20;

        /// <summary>
        /// WS_EX_CONTEXTHELPボタンの建値
        /// </summary>
        public const int WS_EX_CONTEXTHELP = 1024;

        /// <summary>
        /// 最大化ボタンの建値
        /// </summary>
        public const int WS_MAXIMIZEBOX = 0x10000;

        /// <summary>
        /// 最小化ボタンの建値
        /// </summary>
        public const int WS_MINIMIZEBOX = 0x0020000;

        /// <summary>
        /// 閉じるボタン、アイコン消去
        /// </summary>
        public const int WS_SYSMENU = 0x0080000;

        /// <summary>
        /// WM_SYSKEYDOWN 計
        /// </summary>
        public const int WM_SYSKEYDOWN = 0x0104;

        /// <summary>
        /// WM_SYSCOMMAND計
        /// </summary>
        public const int WM_SYSCOMMAND = 0x0112;

        /// <summary>
        /// SC_CONTEXTHELP
        /// </summary>
        public const int SC_CONTEXTHELP = 0x0f180;

        /// <summary>
        /// VK_F4
        /// </summary>
        public const int VK_F4 = 0x73;
    }
}
