/*
 * Exposes a log4net logger named PerformanceLogger; its static constructor sets LogFolder and
 * loads XML configuration on first access.
 */
using System;
using log4net;
using log4net.Config;
using AutoDailyDevKit;

namespace AutoDaily
{
	public static class PerformanceLogger
	{
		static readonly ILog log;

		static PerformanceLogger()
		{
			Environment.SetEnvironmentVariable("LogFolder", GlobalParams.LogFolderPath);
			XmlConfigurator.Configure();

			log = LogManager.GetLogger("PerformanceLogger");
		}

		public static ILog Log
		{
			get { return log; }
		}
	}
}
