/*
 * Query contract for stored monitoring logs, by count alone or by count and time range.
 */
using System;
using System.Collections.Generic;

namespace ADMonitorPlugIn.SpecificInterface
{
	public interface IStorageMonitor
	{
		IEnumerable<TTable> GetStorageLogList<TTable>(int maxItemNum);
		IEnumerable<TTable> GetStorageLogList<TTable>(DateTime startDatetime, int maxItemNum, DateTime? endDatetime = null);
	}
}
