/*
 * Log message with a time offset; StatisticsMonitor stamps it with the uptime since session start.
 * Equality compares both fields, and Copy duplicates them.
 */
using System;

namespace DALRORO.Analytics.Monitor.Model
{
	internal class LogEntry : IEquatable<LogEntry>
	{
		public TimeSpan Time
		{
			get;
			set;
		}
		public string Message
		{
			get;
			set;
		}

		public LogEntry(TimeSpan time, string message)
		{
			Time = time;
			Message = message;
		}

		public LogEntry Copy()
		{
			return new LogEntry(Time, Message);
		}

		public bool Equals(LogEntry other)
		{
			return other != null && Time == other.Time && Message == other.Message;
		}
	}
}
