/*
 * Export attributes that publish a class under one of the SpecificInterface contracts, each by
 * passing that interface type to the ExportAttribute base constructor. Only
 * ExportStorageMonitorAttribute adds metadata of its own.
 */
using System;
using System.ComponentModel.Composition;

namespace ADMonitorPlugIn.SpecificInterface
{
	/// <summary>
	/// This has the same shape as ExportMonitorLogReadAttribute but uses IStorageMonitor as the
	/// contract. Storage monitors therefore expose the same LogId and LogDataType metadata,
	/// readable through IMonitoringLogDataTypeMetadataView.
	/// </summary>
	[MetadataAttribute]
	[AttributeUsage(AttributeTargets.Class)]
	public class ExportStorageMonitorAttribute : ExportAttribute, IMonitoringLogDataTypeMetadataView
	{
		public ExportStorageMonitorAttribute(MonitoringId rLogId, Type rLogTypeData)
			: base(typeof(IStorageMonitor))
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
	/// The remaining attributes add no properties beyond those of ExportAttribute. Parts exported
	/// with them are told apart only by contract type, or by a MonitoringIdAttribute on the same
	/// class.
	/// </summary>
	[MetadataAttribute]
	[AttributeUsage(AttributeTargets.Class)]
	public class ExportInjectionAttribute : ExportAttribute
	{
		public ExportInjectionAttribute()
			: base(typeof(IInjection))
		{
		}
	}

	[MetadataAttribute]
	[AttributeUsage(AttributeTargets.Class)]
	public class ExportRunningStateAttribute : ExportAttribute
	{
		public ExportRunningStateAttribute()
			: base(typeof(IRunningState))
		{
		}
	}

	[MetadataAttribute]
	[AttributeUsage(AttributeTargets.Class)]
	public class ExportNotAllowedSoftOperationAttribute : ExportAttribute
	{
		public ExportNotAllowedSoftOperationAttribute()
			: base(typeof(INotAllowedSoftOperation))
		{
		}
	}

	[MetadataAttribute]
	[AttributeUsage(AttributeTargets.Class)]
	public class ExportPowerOnOffAttribute : ExportAttribute
	{
		public ExportPowerOnOffAttribute()
			: base(typeof(IPowerOnOff))
		{
		}
	}

	[MetadataAttribute]
	[AttributeUsage(AttributeTargets.Class)]
	public class ExportPrintOperationAttribute : ExportAttribute
	{
		public ExportPrintOperationAttribute()
			: base(typeof(IPrintOperation))
		{
		}
	}

	[MetadataAttribute]
	[AttributeUsage(AttributeTargets.Class)]
	public class ExportSoftOperationAttribute : ExportAttribute
	{
		public ExportSoftOperationAttribute()
			: base(typeof(ISoftOperation))
		{
		}
	}

	[MetadataAttribute]
	[AttributeUsage(AttributeTargets.Class)]
	public class ExportFileOperationAttribute : ExportAttribute
	{
		public ExportFileOperationAttribute()
			: base(typeof(IFileOperation))
		{
		}
	}

	[MetadataAttribute]
	[AttributeUsage(AttributeTargets.Class)]
	public class ExportUsbOperationAttribute : ExportAttribute
	{
		public ExportUsbOperationAttribute()
			: base(typeof(IUsbOperation))
		{
		}
	}

	[MetadataAttribute]
	[AttributeUsage(AttributeTargets.Class)]
	public class ExportPrivateInfoAttribute : ExportAttribute
	{
		public ExportPrivateInfoAttribute()
			: base(typeof(IPrivateInfo))
		{
		}
	}

	[MetadataAttribute]
	[AttributeUsage(AttributeTargets.Class)]
	public class ExportWebHistoryAttribute : ExportAttribute
	{
		public ExportWebHistoryAttribute()
			: base(typeof(IWebHistory))
		{
		}
	}
}
