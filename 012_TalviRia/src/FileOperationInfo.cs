using AutoDailyDevKit;
using System.Data.Linq.Mapping;

namespace TalviRia
{
	/// <summary>
	/// Has no Table mapping and only ManagerSent has a Column, so this type acts as the input to
	/// FileOperationInfoEx rather than as a stored row.
	/// </summary>
	public class FileOperationInfo : IStorageTable
	{
		public FileOperationInfo() {}

		[Order(0)]
		public System.DateTime OperationDateTime { get; set; }
		[Order(1)]
		public string FileName { get; set; }
		[Order(2)]
		public string FilePath { get; set; }
		[Order(3)]
		public long FileSize { get; set; }
		[Order(4)]
		public string Hash { get; set; }
		[Order(5)]
		public string ProgramPath { get; set; }
		[Order(6)]
		public int OperationType { get; set; }
		[Order(7)]
		public System.DateTime CreatedDateTime { get; set; }
		[Order(8)]
		public System.DateTime UpdatedDateTime { get; set; }
		[Order(9)]
		public System.DateTime LastAccessDateTime { get; set; }
		[Order(10)]
		[Column(Name = "managerSent", DbType = "INT")]
		public int ManagerSent { get; set; }
	}

	/// <summary>
	/// Maps to FileOperationLog. It adds the file name and path from before the operation.
	/// </summary>
	[Table(Name = "FileOperationLog")]
	public class FileOperationInfoEx : IStorageTable
	{
		public FileOperationInfoEx() {}

		/// <summary>
		/// Copies ten fields. BeforeFileName, BeforeFilePath and ManagerSent stay at their defaults
		/// (null, null, 0).
		/// </summary>
		public FileOperationInfoEx(FileOperationInfo info)
		{
			OperationDateTime = info.OperationDateTime;
			FileName = info.FileName;
			FilePath = info.FilePath;
			FileSize = info.FileSize;
			Hash = info.Hash;
			ProgramPath = info.ProgramPath;
			OperationType = info.OperationType;
			CreatedDateTime = info.CreatedDateTime;
			UpdatedDateTime = info.UpdatedDateTime;
			LastAccessDateTime = info.LastAccessDateTime;
		}

		/// <summary>
		/// Copy constructor that also leaves out BeforeFileName, BeforeFilePath and ManagerSent, so
		/// the copy counts as unsent.
		/// </summary>
		public FileOperationInfoEx(FileOperationInfoEx info)
		{
			OperationDateTime = info.OperationDateTime;
			FileName = info.FileName;
			FilePath = info.FilePath;
			FileSize = info.FileSize;
			Hash = info.Hash;
			ProgramPath = info.ProgramPath;
			OperationType = info.OperationType;
			CreatedDateTime = info.CreatedDateTime;
			UpdatedDateTime = info.UpdatedDateTime;
			LastAccessDateTime = info.LastAccessDateTime;
		}

		/// <summary>
		/// Column operationTime, which differs from the operationDateTime used by PowerOnOffLog.
		/// </summary>
		[Order(0)]
		[Column(Name = "operationTime", CanBeNull = false, DbType = "DATETIME")]
		public System.DateTime OperationDateTime { get; set; }
		[Order(1)]
		[Column(Name = "fileName", DbType = "TEXT")]
		public string FileName { get; set; }
		[Order(2)]
		[Column(Name = "filePath", DbType = "TEXT")]
		public string FilePath { get; set; }
		[Order(3)]
		[Column(Name = "fileSize", DbType = "INT")]
		public long FileSize { get; set; }
		[Order(4)]
		[Column(Name = "hash", DbType = "TEXT")]
		public string Hash { get; set; }
		[Order(5)]
		[Column(Name = "programPath", DbType = "TEXT")]
		public string ProgramPath { get; set; }
		[Order(6)]
		[Column(Name = "operationType", DbType = "INT")]
		public int OperationType { get; set; }
		[Order(7)]
		[Column(Name = "createdDateTime", DbType = "DATETIME")]
		public System.DateTime CreatedDateTime { get; set; }
		[Order(8)]
		[Column(Name = "updatedDateTime", DbType = "DATETIME")]
		public System.DateTime UpdatedDateTime { get; set; }
		[Order(9)]
		[Column(Name = "lastAccessDateTime", DbType = "DATETIME")]
		public System.DateTime LastAccessDateTime { get; set; }
		/// <summary>
		/// Order values 10 and 11 come before managerSent at 12, so the send flag stays last.
		/// </summary>
		[Order(10)]
		[Column(Name = "beforeFileName", DbType = "TEXT")]
		public string BeforeFileName { get; set; }
		[Order(11)]
		[Column(Name = "beforeFilePath", DbType = "TEXT")]
		public string BeforeFilePath { get; set; }
		[Order(12)]
		[Column(Name = "managerSent", DbType = "INT")]
		public int ManagerSent { get; set; }
	}
}
