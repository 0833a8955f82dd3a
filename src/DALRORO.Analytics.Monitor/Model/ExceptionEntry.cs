/*
 * Holds an exception as plain strings and lists, recursively for its inner chain, so it can be
 * copied and compared without the exception object. The exception constructor recurses into the
 * inner exception, giving each level the same time and no context message. It then fills Data from
 * the exception's Data dictionary and ExtraInfo from the public properties its type adds beyond
 * Exception.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace DALRORO.Analytics.Monitor.Model
{
    /// <summary>
    /// An exception at an offset from session start, with the caller's context message, the
    /// exception's Data entries, the extra public properties of its type and its inner exception.
    /// </summary>
    internal class ExceptionEntry : IEquatable<ExceptionEntry>
    {
        internal TimeSpan Time { get; private set; }
        internal string Message { get; private set; }
        internal string Type { get; private set; }
        internal string Source { get; private set; }
        internal string Method { get; private set; }
        internal string ExceptionMessage { get; private set; }
        internal string StackTrace { get; private set; }
        internal List<DataEntry> Data { get; private set; }
        internal List<DataEntry> ExtraInfo { get; private set; }
        internal ExceptionEntry Inner { get; private set; }

        internal ExceptionEntry(TimeSpan time, string message, string type, string source, string method, string exceptionMessage, string stackTrace, List<DataEntry> data, List<DataEntry> extraInfo, ExceptionEntry inner)
        {
            Time = time;
            Message = message;
            Type = type;
            Source = source;
            Method = method;
            ExceptionMessage = exceptionMessage;
            StackTrace = stackTrace;
            Data = data;
            ExtraInfo = extraInfo;
            Inner = inner;
        }

        internal ExceptionEntry(TimeSpan time, Exception exception, string message)
            : this(time, message, exception.GetType().FullName, exception.Source, Formatter.FormatMethod(exception.TargetSite), exception.Message, exception.StackTrace, new List<DataEntry>(), new List<DataEntry>(), exception.InnerException == null ? null : new ExceptionEntry(time, exception.InnerException, null))
        {
            // Keys and values go through Convert.ToString, so null values become empty strings.
            foreach (DictionaryEntry entry in exception.Data)
            {
                Data.Add(new DataEntry(Convert.ToString(entry.Key), Convert.ToString(entry.Value)));
            }
            foreach (PropertyInfo property in exception.GetType().GetProperties())
            {
                // Skips any property that Exception also has by name, such as Message or
                // StackTrace, and indexers, which GetValue cannot read without arguments.
                if (typeof(Exception).GetProperty(property.Name) != null || property.GetIndexParameters().Length > 0)
                {
                    continue;
                }
                // A getter that throws is skipped, so one failing property does not lose the rest.
                try
                {
                    ExtraInfo.Add(new DataEntry(property.Name, Convert.ToString(property.GetValue(exception, null))));
                }
                catch (Exception)
                {
                }
            }
        }

        internal ExceptionEntry Copy()
        {
            // Deep copy: both lists and the inner chain are rebuilt, each DataEntry through its
            // own Copy.
            return new ExceptionEntry(Time, Message, Type, Source, Method, ExceptionMessage, StackTrace, Data.ConvertAll(d => d.Copy()), ExtraInfo.ConvertAll(d => d.Copy()), Inner == null ? null : Inner.Copy());
        }

        public bool Equals(ExceptionEntry other)
        {
            // Equality ignores Source, Method, Data, ExtraInfo and Inner; two entries with the
            // same time, messages, type and stack trace are equal.
            return other != null && Time == other.Time && Message == other.Message && Type == other.Type && ExceptionMessage == other.ExceptionMessage && StackTrace == other.StackTrace;
        }
    }
}
