/*
 * Shares one log4net logger named AutoDailyLogger across the application.
 */
using AutoDailyDevKit;
using log4net;

namespace AutoDaily
{
	public static class AutoDailyLogger
	{
		static readonly ILog log = LogManager.GetLogger("AutoDailyLogger");

		public static ILog Log
		{
			get { return log; }
		}
	}
}
