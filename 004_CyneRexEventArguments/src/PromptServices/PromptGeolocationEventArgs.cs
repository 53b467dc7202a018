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

		/// <summary>
		/// Parses a semicolon-separated list in the order latitude, longitude, altitude, accuracy,
		/// altitude accuracy, heading, speed; a null value throws.
		/// </summary>
		public PromptGeolocationEventArgs(string value, bool answer)
		{
			this.Value = value;
			string str = value;
			char[] chrArray = new char[] { ';' };
			string[] strArrays = str.Split(chrArray);
			for (int i = 0; i < (int)strArrays.Length; i++)
			{
				// Blank fields become 0 and invariant culture means the decimal point is always
				// '.', e.g. "55.7;;120" gives 55.7, 0, 120.
				double num = (string.IsNullOrWhiteSpace(strArrays[i]) ? 0 : Convert.ToDouble(strArrays[i], CultureInfo.InvariantCulture));
				int num1 = i;
				// Fields past the seventh are ignored; missing trailing fields keep 0.
				if (num1 == 0)
				{
					this.Latitude = num;
				}
				else if (num1 == 1)
				{
					this.Longitude = num;
				}
				else if (num1 == 2)
				{
					this.Altitude = num;
				}
				else if (num1 == 3)
				{
					this.Accuracy = num;
				}
				else if (num1 == 4)
				{
					this.AltitudeAccuracy = num;
				}
				else if (num1 == 5)
				{
					this.Heading = num;
				}
				else if (num1 == 6)
				{
					this.Speed = num;
				}
			}
			this.Answer = answer;
		}
	}
}
