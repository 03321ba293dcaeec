using System;
using System.Collections.Generic;

namespace Renridor.CardioGX.Engine.Calculations
{
	/// <summary>
	/// ExerciseStatisticsCalculator sealed class.
	/// Class provides statistical methods in order to gather information from ExerciseDataCollection objects.
	/// </summary>
	public sealed class ExerciseTimeStatisticsCalculator
	{
		    /// <summary>
		    /// Empty input returns the freshly built collection untouched. Cut data is summed piece
		    /// by piece into the same collection, so time between pieces is not counted.
		    /// </summary>
		    public static SportZoneTimeCollection TimeInSportZonesEx( ExerciseDataCollection samples, SportZoneSnapCollection sportZoneSnapCollection )
		    {
		        SportZoneTimeCollection sportZoneTimeCollection = new SportZoneTimeCollection( sportZoneSnapCollection );
        
		        if( samples.Count == 0 )
		        {
		        }
		        else if( samples.IsDataCut == false )
		        {
		            sportZoneTimeCollection = TimeInSportZonesEx( samples, 0, samples[0].Time, samples.Count - 1, samples[samples.Count - 1].Time, sportZoneSnapCollection, sportZoneTimeCollection );
		        }
		        else
		        {
		            foreach( ExerciseDataCollection.PieceIndexes sessionIndexPair in samples.SessionIndexes )
		            {
		                sportZoneTimeCollection = TimeInSportZonesEx( samples, sessionIndexPair.start, sessionIndexPair.startTime, sessionIndexPair.end, sessionIndexPair.endTime, sportZoneSnapCollection, sportZoneTimeCollection );
		            }
		        }
		        return sportZoneTimeCollection;
		    }
  
		    /// <summary>
		    /// Adds to the given collection and returns it. An endIndex past the data is clamped to
		    /// the last sample, and a beginIndex past it adds nothing.
		    /// </summary>
		    private static SportZoneTimeCollection TimeInSportZonesEx( ExerciseDataCollection samples, int beginIndex, DateTime beginTime, int endIndex, DateTime endTime, SportZoneSnapCollection sportZoneSnapCollection, SportZoneTimeCollection sportZoneTimeCollection )
		    {
		        if( samples.Count  == 0 || beginIndex >= samples.Count )
		        {
		            return sportZoneTimeCollection;
		        }

		        if( endIndex >= samples.Count )
		        {
		            endIndex = samples.Count - 1;
		        }
		        TimeSpan sampleInterval;
		        switch( samples.DataType )
		        {
		            case ExerciseDataType.HR_1:
		            case ExerciseDataType.HR_2:
		            case ExerciseDataType.HR_5:
		            case ExerciseDataType.HR_15:
		            case ExerciseDataType.HR_30:
		            case ExerciseDataType.HR_60:
		                // The enum value counts as seconds here, as in the first-sample step
		                // below. A gap longer than three periods is taken as missing data, so a
		                // value of 5 allows gaps up to 15 s.
		                sampleInterval = new TimeSpan( 0, 0, 0, 3 * (int)( samples.DataType ) );
		                break;
		            default:
		                sampleInterval = new TimeSpan( 0, 0, 0, 12 ); // If no data for 12 sec then zone <50%
		                break;
		        }
		        // A sample's time marks the end of the interval it covers. The start is found by
		        // stepping back one RR interval (in ms) or one sample period.
		        DateTime previous = samples[beginIndex].Time; // Let's assume that samples are taken in sequential order
		        if( samples.IsRR )
		        {
		            previous = previous.AddMilliseconds( -samples[beginIndex].Data );
		        }
		        else
		        {
		            previous = previous.AddSeconds( -(int)samples.DataType ); //Calculate the exact time of the first data sample to be included
		        }
        
		        // Time before the requested start is never counted.
		        if( previous < beginTime ) // beginTime given by user (features may cut session from both ends)
		        {
		            previous = beginTime;
		        }
		        int heartRate = 0; //Initialised zero
		        TimeSpan timeSpan = TimeSpan.Zero;
		        for( int index = beginIndex; index <= endIndex; index++ )
		        {
		            timeSpan = ( samples[index].Time - previous );
		            heartRate = samples.IsRR ? ExerciseDataConvertor.InstantHeartRate( samples[index].Data ) : samples[index].Data; // Calculate data behind the current sample
		            // A gap that is too long is still added, but to the zone for heart rate 0.
		            if( timeSpan > sampleInterval ) // don't calculate too large timeintervals as not-zone-indexes
		            {
		                heartRate = 0;
		            }
		            sportZoneTimeCollection[sportZoneSnapCollection.FindByHR( heartRate )].Time += timeSpan;
		            previous = samples[index].Time;
		        }
		        // Add time for last sample to the end of the session session.
		        timeSpan = endTime - samples[endIndex].Time;
		        // The tail after the last sample uses the heart rate from the last loop step,
		        // which is 0 if that step's gap was too long.
		        if( timeSpan <= sampleInterval ) // don't calculate too large timeintervals as not-zone-indexes
		        {
		            sportZoneTimeCollection[sportZoneSnapCollection.FindByHR( heartRate )].Time += timeSpan;
		        }
		        return sportZoneTimeCollection;
		    }
        
		/// <summary>
		/// Static method used to calculate total active exercise time.
		/// Total exercise time is interval between first and last sample in the data collection that was inputted,
		/// but only those samples that were measured when user was exercising.
		/// If no session intervals are given, total exercise time is calculated using only the endpoints of the ExerciseDataCollection samples.
		/// </summary>
		/// <param name="exerciseTimeBegin">Date and time of first exercise data sample.</param>
		/// <param name="exerciseTimeEnd">Date and time of last exercise data sample.</param>		
		/// <param name="exerciseSessionMarkers">List of session markers in exercise data sample group.</param>
		/// <param name="allTrainingData">True: Count total exercise time only as the difference between the first and last exercise data sample. False: Count total exercise time as sum of all session markers in session markers list.</param>
		/// <returns>TimeSpan object containing the math's result.</returns>
		public static TimeSpan ExerciseTotalTime( DateTime exerciseTimeBegin, DateTime exerciseTimeEnd, IEnumerable< DateTimeInterval > exerciseSessionMarkers, bool allTrainingData )
		{
			TimeSpan totalTime;
			totalTime = new TimeSpan();
			// When allTrainingData is true the markers are never read and may be null.
			if( allTrainingData )
			{
				totalTime = exerciseTimeEnd - exerciseTimeBegin;
			}
			else
			{
				foreach( DateTimeInterval dateTimeInterval in exerciseSessionMarkers )
				{
					// Intervals are summed as given: overlaps count twice and reversed ones
					// subtract.
					totalTime += dateTimeInterval.endTime - dateTimeInterval.beginTime;
				}
			}
			return totalTime;
		}
	}
}
