using System;
using System.Collections.Generic;

namespace Renridor.CardioGX.Engine.Calculations
{
	/// <summary>
	/// Class for utilizing .Net version of RenridorMath - calculation library
	/// RenridorMath provides online calculation of Training load ( TRIMP )
	/// </summary>
	public class TrainingLoadOnlineCalculator : IDisposable
	{
		/// <summary>
		/// Native calculation state. It is created in the constructor and released only through
		/// Dispose.
		/// </summary>
		private RenridorMath.RenridorMath _math;

		/// <summary>
		/// Constructor. Caches settings that are given as arguments.
		/// Creates machine state and starts calculation with give settings,
		/// If Renridor.Math created exception is thrown, it is leaved uncatched,
		/// because it means bad settings (and bad programming) on calling method.
		/// </summary>
		/// <param name="playerAge">Player age</param>
		/// <param name="playerSex">Player sex</param>
		/// <param name="playerVO2Max"></param>
		/// <param name="playerHRSit">Players resting heart rate</param>
		/// <param name="playerHRMax">Players maximum heart rate</param>
		/// <param name="playerWeight">Player weight</param>
		/// <param name="inputDataType">Data sampling rate has changed to enumaration of predefined types</param>
		/// <param name="playerAnaerobicThreshold">Players anaerobic threshold</param>
		public TrainingLoadOnlineCalculator(
			int playerAge,
			PlayerSex playerSex,
			int playerVO2Max,
			int playerHRSit,
			int playerHRMax,
			double playerWeight,
			ExerciseDataType inputDataType,
			byte playerAnaerobicThreshold)
		{
			_math = new RenridorMath.RenridorMath();
			//
			byte age = RenridorMathLimits.CheckPlayerAge( playerAge );
			float weight = RenridorMathLimits.CheckPlayerWeight( playerWeight );
			byte vo2 = RenridorMathLimits.CheckPlayerVo2( playerVO2Max );
			byte gender = RenridorMathLimits.CheckPlayerGender( playerSex );
			byte hrSit = RenridorMathLimits.CheckPlayerHRSit( playerHRSit );
			byte hrMax = RenridorMathLimits.CheckPlayerHRMax( playerHRMax );
			// Fixed starting aerobic threshold. CheckPlayerThresholds may still lower it so it
			// stays below the anaerobic threshold.
			byte aerTh = 0x8F;
			// Runs after hrSit and hrMax are clamped, because the thresholds are bounded against
			// the clamped maximum.
			RenridorMathLimits.CheckPlayerThresholds( hrSit, hrMax, ref aerTh, ref playerAnaerobicThreshold );
			byte sampRate = RenridorMathLimits.CheckSamplingRate( inputDataType );
			// Impactness is always the default here, whatever the sport type.
			float imp =	RenridorMathLimits.Impactness.GetDefault();
			//
			RenridorMath.Interface.RenridorException exception = _math.StartCalculateTrainingLoad(
				weight,
				vo2,
				gender,
				age,
				hrSit,
				hrMax,
				aerTh,
				playerAnaerobicThreshold,
				imp,
				sampRate);
			// A non-zero error code means the calculation did not start, so the constructor throws
			// instead of returning an unusable object.
			if( exception.ErrorCode != 0 )
			{
				throw new Team2EngineCalculationException( string.Format( "ErrorCode: {0} Message: {1}", exception.ErrorCode, exception.Message ) );
			}
		}

		/// <summary>
		/// Gets calculated training load
		/// </summary>
		public int TrainingLoad
		{
			get {
				return _math.TrainingLoad;
			}
		}
		
		/// <summary>
		/// Give Ibis data bytes for calculation
		/// If Renridor.Math created exception is thrown, it is leaved uncatched,
		/// because it means bad settings (and bad programming) on calling method.
		/// </summary>
		/// <param name="samples">Ibis data samples</param>
		public void CalculateTL(ExerciseDataCollection samples)
		{
			// calculation assumes that which ever sample rate the app has caclulator
			// is informed of, sample buffer contains one sample per every second
			if( samples.IsRR )
			{
				throw new ArgumentException( "Data can't be RR", "samples" );
			}
			// make sure that we have samples
			int sampleAmount = samples.Count;
			// An empty collection returns without touching the calculation state, so the training
			// load stays as it was.
			if( sampleAmount <= 0 )
			{
				return;
			}
			//
			byte[] buffer = new byte[sampleAmount];
			//
			int index;
			for( index = 0; index < sampleAmount; index++ )
			{
				// Each value is clamped to 0..255 to fit the byte buffer. For example, 300 becomes
				// 255 and -5 becomes 0.
				buffer[index] = RenridorMathLimits.CheckSampleData( (int)samples[index].Data );
			}
			// pass in all available samples
			RenridorMath.Interface.RenridorException exception = this._math.CalculateTrainingLoad(
				buffer,
				sampleAmount);
			if( exception.ErrorCode != 0 )
			{
                throw new Team2EngineCalculationException(string.Format("ErrorCode: {0} Message: {1}", exception.ErrorCode, exception.Message));
			}
		}
		/// <summary>
		/// Only the declared data type is checked for RR. SortedList enumerates by DateTime key, so
		/// samples reach the buffer in time order.
		/// </summary>
		public void CalculateTL( SortedList<DateTime, int> samples, ExerciseDataType dataType )
		{
			if( dataType == ExerciseDataType.RR )
			{
				throw new ArgumentException( "Data can't be RR", "dataType" );
			}
			//
			int sampleAmount = samples.Count;
			if( sampleAmount <= 0 )
			{
				return;
			}
			byte[] buffer = new byte[sampleAmount];
			//
			int index = 0;
			foreach( KeyValuePair< DateTime, int > sample in samples )
			{
				buffer[index++] = (byte)sample.Value;
			}
			//
			RenridorMath.Interface.RenridorException exception = this._math.CalculateTrainingLoad(
				buffer,
				sampleAmount);
			if( exception.ErrorCode != 0 )
			{
				throw new Team2EngineCalculationException( string.Format( "ErrorCode: {0} Message: {1}", exception.ErrorCode, exception.Message ) );
			}
		}

		#region IDisposable Members

		public void Dispose()
		{
			// Releases the native state. The calculator must not be used after this.
			_math.Dispose();
		}

		#endregion
	}
}
