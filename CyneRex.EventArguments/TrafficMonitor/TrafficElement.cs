/*
 * Defines one traffic entry and a comparer that orders entries by Time. Identity is by Index
 * alone.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CyneRex.EventArguments.TrafficMonitor
{
	public class TrafficElementComparator : IComparer<TrafficElement>
	{
		/// <summary>
		/// Sorts ascending by Time and throws if either element is null.
		/// </summary>
		public int Compare(TrafficElement x, TrafficElement y)
		{
			return x.Time.CompareTo(y.Time);
		}
	}

	[DataContract]
	public class TrafficElement : IEquatable<TrafficElement>
	{
		[DataMember]
		public long Index { get; set; }

		[DataMember]
		public uint Status { get; set; }

		[DataMember]
		public double Time { get; set; }

		[DataMember]
		public uint Result { get; set; }

		[DataMember]
		public string Method { get; set; }

		[DataMember]
		public string Url { get; set; }

		[DataMember]
		public string Domain { get; set; }

		/// <summary>
		/// This property has no DataMember, so it is left out when the object is serialized.
		/// </summary>
		public string Winaddr { get; set; }

		/// <summary>
		/// Two entries are equal whenever their Index values match, even if every other field
		/// differs.
		/// </summary>
		public bool Equals(TrafficElement other)
		{
			if (object.ReferenceEquals(null, other))
			{
				return false;
			}
			return this.Index == other.Index;
		}

		public override bool Equals(object obj)
		{
			if (object.ReferenceEquals(null, obj))
			{
				return false;
			}
			if (object.ReferenceEquals(this, obj))
			{
				return true;
			}
			// A non-TrafficElement object turns into null through "as", so the result is false.
			return this.Equals(obj as TrafficElement);
		}

		public override int GetHashCode()
		{
			// This cast keeps only the low 32 bits of the long Index.
			return (int)this.Index;
		}
	}
}
