using AutoDailyDevKit;
using Newtonsoft.Json;
using System;
using System.Data.Linq.Mapping;

namespace TalviRia
{
	/// <summary>
	/// Maps to UsbOperationLog. Apart from OperationDateTime and ManagerSent, the fields can be set
	/// only through the constructors.
	/// </summary>
	[Table(Name = "UsbOperationLog")]
	public class UsbOperationInfo : IStorageTable
	{
		public UsbOperationInfo() {}

		/// <summary>
		/// Copies nine fields but not ManagerSent, so the copy starts at 0 (unsent).
		/// </summary>
		public UsbOperationInfo(UsbOperationInfo info)
		{
			OperationDateTime = info.OperationDateTime;
			Type = info.Type;
			DriveLetter = info.DriveLetter;
			CopyToDir = info.CopyToDir;
			CopyToFileName = info.CopyToFileName;
			VendorName = info.VendorName;
			ProductName = info.ProductName;
			SerialName = info.SerialName;
			Description = info.Description;
		}

		public UsbOperationInfo(DateTime operationDateTime,
			string type, string driveLetter, string copyToDir, string copyToFileName,
			string vendorName, string productName, string serialName, string description)
		{
			OperationDateTime = operationDateTime;
			Type = type;
			DriveLetter = driveLetter;
			CopyToDir = copyToDir;
			CopyToFileName = copyToFileName;
			VendorName = vendorName;
			ProductName = productName;
			SerialName = serialName;
			Description = description;
		}

		/// <summary>
		/// Column dataTimeFetched, the same name GpsLog uses for its timestamp.
		/// </summary>
		[Order(0)]
		[Column(Name = "dataTimeFetched", CanBeNull = false, DbType = "DATETIME")]
		public DateTime OperationDateTime { get; set; }
		[Order(1)]
		[Column(Name = "type", DbType = "TEXT")]
		public string Type { get; private set; }
		[Order(2)]
		[Column(Name = "driveLetter", DbType = "TEXT")]
		public string DriveLetter { get; private set; }
		[Order(3)]
		[Column(Name = "copyToDir", DbType = "TEXT")]
		public string CopyToDir { get; private set; }
		[Order(4)]
		[Column(Name = "copyToFileName", DbType = "TEXT")]
		public string CopyToFileName { get; private set; }
		[Order(5)]
		[Column(Name = "vendorName", DbType = "TEXT")]
		public string VendorName { get; private set; }
		[Order(6)]
		[Column(Name = "productName", DbType = "TEXT")]
		public string ProductName { get; private set; }
		[Order(7)]
		[Column(Name = "serialName", DbType = "TEXT")]
		public string SerialName { get; private set; }
		[Order(8)]
		[Column(Name = "description", DbType = "TEXT")]
		public string Description { get; private set; }
		[Order(9)]
		[Column(Name = "managerSent", DbType = "INT")]
		public int ManagerSent { get; set; }

		/// <summary>
		/// Compares all fields except ManagerSent, so sent and unsent copies count as equal. The
		/// cast throws InvalidCastException for other types, and a null argument throws
		/// NullReferenceException.
		/// </summary>
		public override bool Equals(object obj)
		{
			UsbOperationInfo i = (UsbOperationInfo)obj;
			if (OperationDateTime != i.OperationDateTime) { return false; }
			if (Type != i.Type) { return false; }
			if (DriveLetter != i.DriveLetter) { return false; }
			if (CopyToDir != i.CopyToDir) { return false; }
			if (CopyToFileName != i.CopyToFileName) { return false; }
			if (VendorName != i.VendorName) { return false; }
			if (ProductName != i.ProductName) { return false; }
			if (SerialName != i.SerialName) { return false; }
			if (Description != i.Description) { return false; }
			return true;
		}

		/// <summary>
		/// Built from OperationDateTime, which Equals compares, so equal records hash alike.
		/// </summary>
		public override int GetHashCode()
		{
			return OperationDateTime.GetHashCode();
		}
	}
}
