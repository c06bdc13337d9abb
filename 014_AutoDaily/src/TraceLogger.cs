/*
 * Exposes a log4net logger named TraceLogger; its static constructor sets LogFolder and loads XML
 * configuration on first access.
 */
using System;
using log4net;
using log4net.Config;
using AutoDailyDevKit;

namespace AutoDaily
{
	public static class TraceLogger
	{
		static readonly ILog log;

		static TraceLogger()
		{
			Environment.SetEnvironmentVariable("LogFolder", GlobalParams.LogFolderPath);
			XmlConfigurator.Configure();

			log = LogManager.GetLogger("TraceLogger");
		}

		public static ILog Log
		{
			get { return log; }
		}
	}
}
