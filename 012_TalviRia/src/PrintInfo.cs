using AutoDailyDevKit;
using Newtonsoft.Json;
using System;
using System.Data.Linq.Mapping;

namespace TalviRia
{
	/// <summary>
	/// Gives each property its position in the older print record layout, alongside the current
	/// Order.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
	public sealed class OldPrintInfoOrderAttribute : Attribute
	{
		private readonly int order_;
		public OldPrintInfoOrderAttribute(int order)
		{
			order_ = order;
		}
		public int Order { get { return order_; } }
	}

	/// <summary>
	/// Print job without storage mapping. OldPrintInfoOrder leaves old slot 3 unused here because
	/// this type has no watermark flag.
	/// </summary>
	public class PrintOperationInfo
	{
		[Order(0), OldPrintInfoOrder(0)]
		public System.DateTime OperationDateTime { get; set; }
		/// <summary>
		/// Size is at 1 in the current order but 5 in the old one. Keep both numbers when
		/// reordering.
		/// </summary>
		[Order(1), OldPrintInfoOrder(5)]
		public string Size { get; set; }
		[Order(2), OldPrintInfoOrder(1)]
		public string Title { get; set; }
		[Order(3), OldPrintInfoOrder(2)]
		public int PageNum { get; set; }
		[Order(4), OldPrintInfoOrder(4)]
		public string PrinterName { get; set; }
		[Order(5), OldPrintInfoOrder(6)]
		public bool Color { get; set; }
		[Order(6), OldPrintInfoOrder(7)]
		public bool Duplex { get; set; }
		[Order(7), OldPrintInfoOrder(8)]
		public string ExePath { get; set; }

		/// <summary>
		/// Copies all eight fields from src. src must not be null.
		/// </summary>
		public void Copy(PrintOperationInfo src)
		{
			OperationDateTime = src.OperationDateTime;
			Size = src.Size;
			Title = src.Title;
			PageNum = src.PageNum;
			PrinterName = src.PrinterName;
			Color = src.Color;
			Duplex = src.Duplex;
			ExePath = src.ExePath;
		}
	}

	/// <summary>
	/// Stored print job. It adds DoWatermarkPrint and ManagerSent to the fields of
	/// PrintOperationInfo.
	/// </summary>
	[Table(Name = "PrinterLog")]
	public class PrintOperationInfoEx : IStorageTable
	{
		[Order(0), OldPrintInfoOrder(0)]
		[Column(Name = "accessTime", CanBeNull = false, DbType = "DATETIME")]
		public System.DateTime OperationDateTime { get; set; }
		[Order(1), OldPrintInfoOrder(5)]
		[Column(Name = "size", DbType = "TEXT")]
		public string Size { get; set; }
		[Order(2), OldPrintInfoOrder(1)]
		[Column(Name = "title", DbType = "TEXT")]
		public string Title { get; set; }
		[Order(3), OldPrintInfoOrder(2)]
		[Column(Name = "pageNum", DbType = "INT")]
		public int PageNum { get; set; }
		[Order(4), OldPrintInfoOrder(4)]
		[Column(Name = "printerName", DbType = "TEXT")]
		public string PrinterName { get; set; }
		[Order(5), OldPrintInfoOrder(6)]
		[Column(Name = "color", DbType = "BIT")]
		public bool Color { get; set; }
		[Order(6), OldPrintInfoOrder(7)]
		[Column(Name = "duplex", DbType = "BIT")]
		public bool Duplex { get; set; }
		[Order(7), OldPrintInfoOrder(8)]
		[Column(Name = "exePath", DbType = "TEXT")]
		public string ExePath { get; set; }
		/// <summary>
		/// Fills old slot 3, which follows Title (old 1) and PageNum (old 2).
		/// </summary>
		[Order(8), OldPrintInfoOrder(3)]
		[Column(Name = "doWatermarkPrint", DbType = "BIT")]
		public bool DoWatermarkPrint { get; set; }
		/// <summary>
		/// Has no old-layout position, so the older print layout does not include the send flag.
		/// </summary>
		[Order(9)]
		[Column(Name = "managerSent", DbType = "INT")]
		public int ManagerSent { get; set; }
	}
}
