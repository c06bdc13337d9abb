/*
 * Declares the MEF export attributes and metadata views that let a host find monitor plug-ins by
 * contract and tell them apart by MonitoringId. The SpecificInterface namespace holds per-feature
 * interfaces through which the host hands each monitor its settings and callbacks. Metadata
 * attributes expose their public properties as export metadata, and MEF maps that metadata by
 * property name onto the view interfaces. Id maps onto IMonitoringIdMetadataView, and LogId and
 * LogDataType map onto IMonitoringLogDataTypeMetadataView.
 */
using System;
using System.ComponentModel.Composition;
using TalviRia;

namespace ADMonitorPlugIn
{
	/// <summary>
	/// This attribute exports nothing itself; placed beside an export attribute on the same class,
	/// it adds an Id entry to that export's metadata.
	/// </summary>
	[MetadataAttribute]
	public class MonitoringIdAttribute : Attribute, IMonitoringIdMetadataView
	{
		public MonitoringIdAttribute(MonitoringId rId)
		{
			Id = rId;
		}

		public MonitoringId Id
		{
			get;
			private set;
		}
	}

	[MetadataAttribute]
	[AttributeUsage(AttributeTargets.Class)]
	public class ExportMonitorScanSettingAttribute : ExportAttribute
	{
		public ExportMonitorScanSettingAttribute() : base(typeof(IMonitorScanSetting))
		{
		}
	}

	public interface IMonitoringIdMetadataView
	{
		MonitoringId Id { get; }
	}

	public interface IMonitoringLogDataTypeMetadataView
	{
		MonitoringId LogId { get; }
		Type LogDataType { get; }
	}

	[MetadataAttribute]
	[AttributeUsage(AttributeTargets.Class)]
	public class ExportMonitorDeleteAttribute : ExportAttribute
	{
		public ExportMonitorDeleteAttribute() : base(typeof(IMonitorDelete))
		{
		}
	}

	public interface IMonitorDelete
	{
		void Delete();
	}

	[MetadataAttribute]
	[AttributeUsage(AttributeTargets.Class)]
	public class ExportMonitorLogReadAttribute : ExportAttribute, IMonitoringLogDataTypeMetadataView
	{
		public ExportMonitorLogReadAttribute(MonitoringId rLogId, Type rLogTypeData)
			: base(typeof(IMonitorLogRead))
		{
			LogId = rLogId;
			LogDataType = rLogTypeData;
		}

		public MonitoringId LogId
		{
			get;
			private set;
		}

		public Type LogDataType
		{
			get;
			private set;
		}
	}

	/// <summary>
	/// Results are delivered item by item through the callback instead of being returned. The
	/// overloads differ in whether the read is bounded by item count, by end time, or by both.
	/// </summary>
	public interface IMonitorLogRead
	{
		void LogReadByPeriod(DateTime startDateTime, int maxItemNum, Action<object> action);
		void LogReadByPeriod(DateTime startDateTime, DateTime endDateTime, Action<object> action);
		void LogReadByPeriod(DateTime startDateTime, DateTime endDateTime, int maxItemNum, Func<object,bool> func);
	}

	namespace SpecificInterface
	{
		[MetadataAttribute]
		[AttributeUsage(AttributeTargets.Class)]
		public class ExportClientLoadAttribute : ExportAttribute
		{
			public ExportClientLoadAttribute() : base(typeof(IClientLoad))
			{
			}
		}

		public interface IClientLoad
		{
			System.Collections.Generic.IEnumerable<TalviRia.ClientLoadInfo> GetClientLoadList();
			void ChangeInterval(int interval);
			void ChangeMeasureType(byte measureType);
		}

		public interface INotAllowedSoftOperation
		{
			// string appName, string guestUserName, string host, byte[] imageData, bool imageIsZipped
			void SetParameter(Func<string, string, string, byte[], bool, int> sendDesktopImage);
		}

		public interface IPowerOnOff
		{
			/// <summary>
			/// Both arguments are callbacks, so the last checked time is read from and written back
			/// through the host instead of being passed as a value.
			/// </summary>
			void SetParameter(Func<DateTime> lastCheckedDateTime, Action<DateTime> checkedDateTime);
		}

		public interface IPrintOperation
		{
			void SetParameter(Action setGenerateHtmlFlag, Action<AutoDailyDevKit.UserSettings> writeUserSettings, Action makePrintCtrlDat);
		}

		public interface IPrivateInfo
		{
			void SetParameter(int privateInfoCheckInterval, string privateInfosFilePath);

			void GetPrivateInfoProc();
		}

		public interface IRunningState
		{
			void SetParameter(Func<string> serverUrl);
		}

		public interface ISoftOperation
		{
			void SetParameter(Action setGenerateHtmlFlag, Action<TalviRia.SoftOperationInfo> addSoftOperationInfo, Action<int> removeSoftOperationInfo,
				Func<string, string, string, bool, TalviRia.AlertInfo, int> sendAlertData);
		}

		public interface IFileOperation
		{
			void SetParameter(bool dropFileOperation);
		}

		public interface IUsbOperation
		{
			void SetParameter(bool dropCopy, bool dropOpen, bool dropUsbOperation,
				Func<string, string, string, bool, TalviRia.AlertInfo, int> sendAlertData);
		}


		public interface IInjection
		{
			void SetParameter(Action maxPrintLimitReached);
		}
	}
}
