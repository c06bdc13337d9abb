namespace AutoDaily
{
    /// <summary>
    /// 印刷制御ファイルの透かし印刷の指定 (ユーザ設定の WatermarkPrintInfo と同じ内容)
    /// </summary>
    public class WatermarkSetting
    {
        public int PrintPosition { get; set; }
        public string Text { get; set; }
        public int FontColor { get; set; }
    }
}
