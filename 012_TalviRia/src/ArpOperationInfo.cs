using AutoDailyDevKit;
using System.Data.Linq.Mapping;

namespace TalviRia
{
	/// <summary>
	/// Maps to NotAllowedSoftOperationLog, one row per detected use of software that is not
	/// allowed.
	/// </summary>
	[Table(Name = "NotAllowedSoftOperationLog")]
	public class NotAllowedSoftOperationInfo : IStorageTable
	{
		[Order(0)]
		[Column(Name = "accessTime", CanBeNull = false, DbType = "DATETIME")]
		public System.DateTime OperationDateTime { get; set; }
		[Order(1)]
		[Column(Name = "name", DbType = "TEXT")]
		public string Name { get; set; }
		[Order(2)]
		[Column(Name = "version", DbType = "TEXT")]
		public string Version { get; set; }
		[Order(3)]
		[Column(Name = "exeName", DbType = "TEXT")]
		public string ExeName { get; set; }
		[Order(4)]
		[Column(Name = "hash", DbType = "TEXT")]
		public string Hash { get; set; }
		[Order(5)]
		[Column(Name = "path", DbType = "TEXT")]
		public string Path { get; set; }
		/// <summary>
		/// Reserved is mapped and ordered like the other columns, so it keeps its position at 6.
		/// </summary>
		[Order(6)]
		[Column(Name = "reserved", DbType = "TEXT")]
		public string Reserved { get; set; }
		[Order(7)]
		[Column(Name = "description", DbType = "TEXT")]
		public string Description { get; set; }
		/// <summary>
		/// DetectionRule and ActionType are integer codes whose meaning is defined outside these
		/// records.
		/// </summary>
		[Order(8)]
		[Column(Name = "detectionRule", DbType = "INT")]
		public int DetectionRule { get; set; }
		[Order(9)]
		[Column(Name = "actionType", DbType = "INT")]
		public int ActionType { get; set; }
		[Order(10)]
		[Column(Name = "productName", DbType = "TEXT")]
		public string ProductName { get; set; }
		/// <summary>
		/// 0 means not yet sent to the management server. It must remain the last ordered field.
		/// </summary>
		[Order(11)]
		[Column(Name = "managerSent", DbType = "INT")]
		public int ManagerSent { get; set; }
	}

	/// <summary>
	/// Software event created only through Create. Its fields cannot change after creation.
	/// </summary>
	public class SoftOperationInfo
	{
		/// <summary>
		/// Passes the arguments through unchanged and does no validation, so null strings are kept
		/// as null.
		/// </summary>
		public static SoftOperationInfo Create(
			System.DateTime accessTime,
			string operationDetail,
			string name,
			string version,
			string exeName,
			string hash,
			string path,
			string description,
			string productName)
		{
			return new SoftOperationInfo(accessTime, operationDetail, name, version, exeName, hash, path, description, productName);
		}

		private SoftOperationInfo(
			System.DateTime accessTime,
			string operationDetail,
			string name,
			string version,
			string exeName,
			string hash,
			string path,
			string description,
			string productName)
		{
			AccessTime = accessTime;
			OperationDetail = operationDetail;
			Name = name;
			Version = version;
			ExeName = exeName;
			Hash = hash;
			Path = path;
			Description = description;
			ProductName = productName;
		}
		public System.DateTime AccessTime { get; private set; }
		public string OperationDetail { get; private set; }
		public string Name { get; private set; }
		public string Version { get; private set; }
		public string ExeName { get; private set; }
		public string Hash { get; private set; }
		public string Path { get; private set; }
		public string Description { get; private set; }
		public string ProductName { get; private set; }
	}
}
