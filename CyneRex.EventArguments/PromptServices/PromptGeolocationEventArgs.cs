/*
 * Builds a location reading from one semicolon-separated string. The constructor keeps the raw
 * string in Value and parses each field into a numeric property by its position. It also stores
 * the caller's yes/no answer.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;

namespace CyneRex.EventArguments.PromptServices
{
	[DataContract]
	public class PromptGeolocationEventArgs : EventArgs
	{
		[DataMember]
		public double Latitude { get; set; }

		[DataMember]
		public double Longitude { get; set; }

		[DataMember]
		public double Altitude { get; set; }

		[DataMember]
		public double Accuracy { get; set; }

		[DataMember]
		public double AltitudeAccuracy { get; set; }

		[DataMember]
		public double Heading { get; set; }

		[DataMember]
		public double Speed { get; set; }

		[DataMember]
		public bool Answer { get; set; }

		[DataMember]
		public string Value { get; private set; }

		public PromptGeolocationEventArgs(string value, bool answer)
		{
			this.Value = value;
			// A null value throws here. Fields past the seventh are ignored, and properties with
			// no field stay 0. For example, "51.5;-0.12" sets Latitude 51.5 and Longitude -0.12
			// and leaves the rest at 0.
			string[] fields = value.Split(new char[] { ';' });
			for (int i = 0; i < fields.Length; i++)
			{
				// A blank field becomes 0. Invariant culture means '.' is always the decimal
				// separator, and non-numeric text throws a FormatException.
				double parsed = (string.IsNullOrWhiteSpace(fields[i]) ? 0 : Convert.ToDouble(fields[i], CultureInfo.InvariantCulture));
				if (i == 0)
				{
					this.Latitude = parsed;
				}
				else if (i == 1)
				{
					this.Longitude = parsed;
				}
				else if (i == 2)
				{
					this.Altitude = parsed;
				}
				else if (i == 3)
				{
					this.Accuracy = parsed;
				}
				else if (i == 4)
				{
					this.AltitudeAccuracy = parsed;
				}
				else if (i == 5)
				{
					this.Heading = parsed;
				}
				else if (i == 6)
				{
					this.Speed = parsed;
				}
			}
			this.Answer = answer;
		}
	}
}
