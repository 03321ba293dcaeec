using System;

namespace Renridor.CardioGX.Engine.Calculations
{
	/// <summary>
	/// Class that can be used to store time interval.
	/// </summary>
	public class DateTimeInterval
	{
		public DateTime beginTime;	///< Beginning time of the interval.
		public DateTime endTime;	///< Ending time of the interval.
		/// <summary>
		/// No order is enforced. An end before the begin gives a negative duration.
		/// </summary>
		public DateTimeInterval( DateTime beginTime, DateTime endTime )
		{
			this.beginTime = beginTime;
			this.endTime = endTime;
		}
	}
}
