/*
 * Exposes a collection of traffic entries kept in ascending order of their long keys.
 */
using System;
using System.Collections.Generic;

namespace CyneRex.EventArguments.TrafficMonitor
{
	public class TrafficStatisticsEventArgs : EventArgs
	{
		/// <summary>
		/// Nothing initializes this list, so it stays null until it is set.
		/// </summary>
		public SortedList<long, TrafficElement> TrafficStatistic { get; set; }
	}
}
