/*
 * Holds tunable limits and timings; StatisticsMonitor reads the session, exception and log caps,
 * the attempt count, and the retry and auto-send intervals.
 */
using System;

namespace DALRORO.Analytics.Monitor {
	internal class InternalSettings
	{
		internal int MaxExceptionStackTrace = 10000;
		internal int MaxExceptionExtraInfo = 1000;
		internal int MaxFeatureIdSize = 1000;
		internal int MaxMessageAttempts = 3;
		internal TimeSpan RetrySendInterval = TimeSpan.FromSeconds(30);
		internal int MaxLogMessageLength = 512;
		public TimeSpan AutoSendInterval = TimeSpan.FromDays(1);
		internal int MaxSessions = 10;
		internal int MaxSessionExceptions = 10;
		internal int MaxSessionLogs = 10;
	}
}
