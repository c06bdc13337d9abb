using AutoDailyDevKit;
using Newtonsoft.Json;
using System.Data.Linq.Mapping;

namespace TalviRia
{
	/// <summary>
	/// Maps to ClipboardLog. Besides the clipboard content, it stores file details and timestamps
	/// for file entries.
	/// </summary>
	[Table(Name = "ClipboardLog")]
	public class ClipboardInfo : IStorageTable
	{
		[Order(0)]
		[Column(Name = "fetchedTime", CanBeNull = false, DbType = "DATETIME")]
		public System.DateTime OperationDateTime { get; set; }
		[Order(1)]
		[Column(Name = "fetchType", DbType = "INT")]
		public int FetchType { get; set; }
		[Order(2)]
		[Column(Name = "infoFetched", DbType = "TEXT")]
		public string InfoFetched { get; set; }
		[Order(3)]
		[Column(Name = "keyword", DbType = "TEXT")]
		public string Keyword { get; set; }
		/// <summary>
		/// KeywordNum is stored separately from the Keyword text it relates to.
		/// </summary>
		[Order(4)]
		[Column(Name = "keywordNum", DbType = "INT")]
		public int KeywordNum { get; set; }
		[Order(5)]
		[Column(Name = "filePath", DbType = "TEXT")]
		public string FilePath { get; set; }
		/// <summary>
		/// The property is a long, while the column is declared INT.
		/// </summary>
		[Order(6)]
		[Column(Name = "fileSize", DbType = "INT")]
		public long FileSize { get; set; }
		[Order(7)]
		[Column(Name = "hash", DbType = "TEXT")]
		public string Hash { get; set; }
		/// <summary>
		/// These three timestamps match the ones in DateTimeRelavant, but this class does not
		/// inherit from it.
		/// </summary>
		[Order(8)]
		[Column(Name = "createdDateTime", DbType = "DATETIME")]
		public System.DateTime CreatedDateTime { get; set; }
		[Order(9)]
		[Column(Name = "updatedDateTime", DbType = "DATETIME")]
		public System.DateTime UpdatedDateTime { get; set; }
		[Order(10)]
		[Column(Name = "lastAccessDateTime", DbType = "DATETIME")]
		public System.DateTime LastAccessDateTime { get; set; }
		[Order(11)]
		[Column(Name = "managerSent", DbType = "INT")]
		public int ManagerSent { get; set; }
	}
}
