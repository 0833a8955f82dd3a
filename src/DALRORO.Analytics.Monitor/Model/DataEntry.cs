/*
 * Mutable key/value pair with value equality on both strings; Copy returns a new entry that holds
 * the same two strings.
 */
using System;

namespace DALRORO.Analytics.Monitor.Model
{
	internal class DataEntry : IEquatable<DataEntry>
	{
		public DataEntry(string key, string value)
		{
			Key = key;
			Value = value;
		}

		public string Key
		{
			get;
			set;
		}

		public string Value
		{
			get;
			set;
		}

		public DataEntry Copy()
		{
			return new DataEntry(Key, Value);
		}

		public bool Equals(DataEntry other)
		{
			return other != null && Key == other.Key && Value == other.Value;
		}
	}
}
