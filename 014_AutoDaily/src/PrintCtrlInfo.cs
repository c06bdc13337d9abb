/*
 * Holds print control settings as plain properties: excluded keywords and printers, watermark
 * options, monochrome and color counts with their maxima, and what to do on reaching them.
 */
using System;
using System.Collections.Generic;

namespace AutoDaily
{
    public class PrintCtrlInfo
    {
		public int Version { get; set; }
		public List<string> ExceptKeyWordList { get; set; }
		public List<string> ExceptPrinterList { get; set; }
		public bool DoWatermarkPrint { get; set; }
		public List<WatermarkSetting> WatermarkSettingList { get; set; }
		public int MonochromePrintNum { get; set; }
		public int ColorPrintNum { get; set; }
		/// <summary>
		/// The maxima are long while the counts are int.
		/// </summary>
		public long MaxMonochromePrintNum { get; set; }
		public long MaxColorPrintNum { get; set; }
		public int ActionWhenMax { get; set; }
		public int MailWhenMax { get; set; }
		public bool ForceWatermark { get; set; }
		public string ForceWatermarkText { get; set; }
		public List<string> MonochromePrinterNameList { get; set; }
	}
}
