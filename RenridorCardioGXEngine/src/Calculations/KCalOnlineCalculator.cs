using System;
using System.Collections.Generic;

namespace Renridor.CardioGX.Engine.Calculations
{
	/// <summary>
	/// Class for utilizing .Net version of RenridorMath - calculation library
	/// RenridorMath provides online calculation of Kcal consumption
	/// </summary>
	public class KCalOnlineCalculator : IDisposable
	{
		private RenridorMath.RenridorMath _math;
		private Renridor.Exercise.Training _training;
		private User _user;
		private List< Renridor.Exercise.Samples > _samples;
		private Renridor.Exercise.Samples _sample;
		/// <summary>
		/// Kept when the rate from the data type matches none of the cases in the constructor's
		/// switch.
		/// </summary>
		private Renridor.Exercise.Sampling.Rate _samplingRate = Renridor.Exercise.Sampling.Rate.HR_1;

		/// <summary>
		/// Constructor. Caches settings that are given as arguments.
		/// Creates machine state and starts calculation with give settings,
		/// If Renridor.Math created exception is thrown, it is leaved uncatched,
		/// because it means bad settings (and bad programming) on calling method.
		/// </summary>
		public KCalOnlineCalculator(
			int playerAge,
			PlayerSex playerSex,
			Nullable< int > playerVO2Max,
			int playerHRSit,
			int playerHRMax,
			double playerWeight,
			double playerHeight,
			ExerciseDataType inputDataType)
		{
			_math = new RenridorMath.RenridorMath();
			//
			byte age = RenridorMathLimits.CheckPlayerAge( playerAge );
			float weight = RenridorMathLimits.CheckPlayerWeight( playerWeight );
			// A height of 0 counts as unknown and becomes 175 cm, instead of being clamped up to
			// 50.
			float height = (playerHeight == 0) ? 175 : RenridorMathLimits.CheckPlayerHeight( playerHeight );
			byte gender = RenridorMathLimits.CheckPlayerGender( playerSex );
			byte hrSit = RenridorMathLimits.CheckPlayerHRSit( playerHRSit );
			// Tests the raw argument, not the clamped one. A 0 means unknown and gives 60 rather
			// than the clamp result of 30.
			if( playerHRSit == 0 )
			{
				hrSit = 60;
			}
			byte hrMax = RenridorMathLimits.CheckPlayerHRMax( playerHRMax );
			// A null VO2max is clamped to 10.
			byte vo2 = RenridorMathLimits.CheckPlayerVo2( playerVO2Max );
			byte sampRate = RenridorMathLimits.CheckSamplingRate( inputDataType );
			//
			_training = new Renridor.Exercise.Training();
			_user = new User();
			// Only the age is known, so the birthdate is 1 January of (current year - age). For
			// example, age 30 gives 1 January thirty years back.
			_user.Birthdate = new DateTime( DateTime.Now.Year - age, 1, 1 );
			// CheckPlayerGender returns 1 only for male.
			_user.Gender = ( ( gender == 1 ) ? Gender.Male : Gender.Female );
			_user.Weight = weight;
			_user.HR_rest = hrSit;
			_user.HR_max = hrMax;
			_user.Height = height;
			_training.User = _user;
			//
			switch( sampRate )
			{
				case 1:
					_samplingRate = Renridor.Exercise.Sampling.Rate.HR_1;
					break;
				case 2:
					_samplingRate = Renridor.Exercise.Sampling.Rate.HR_2;
					break;
				case 5:
					_samplingRate = Renridor.Exercise.Sampling.Rate.HR_5;
					break;
				case 15:	
					_samplingRate =  Renridor.Exercise.Sampling.Rate.HR_15;
					break;
				case 60:

					_samplingRate =  Renridor.Exercise.Sampling.Rate.HR_60;
					break;
					
			}
			//
			_samples = new List<Renridor.Exercise.Samples>();
			_training.Samples = _samples;
			_sample = new Renridor.Exercise.Samples();
			_sample.Heartrates = new List<double>();
			_sample.Sampling_rate = _samplingRate;
			// The training holds exactly one Samples entry. Every CalculateKCal call appends to
			// its Heartrates.
			_training.Samples.Add(_sample);
		}

		/// <summary>
		/// Gets calculated calorie consumption
		/// </summary>
		public int KCal
		{
			get {
				// Gives 0 while no calories have been computed. Math.Round rounds halves to even,
				// so 2.5 gives 2 and 3.5 gives 4.
				return (_training.Calories.HasValue) ? (int)System.Math.Round(_training.Calories.Value) : 0;
			}
		}

		/// <summary>
		/// Give Ibis data bytes for calculation
		/// If Renridor.Math created exception is thrown, it is leaved uncatched,
		/// because it means bad settings (and bad programming) on calling method.
		/// </summary>
		/// <param name="samples">Ibis data samples</param>
		public void CalculateKCal( ExerciseDataCollection samples )
		{
			if( samples.DataType == ExerciseDataType.RR )
			{
				throw new ArgumentException( "Data can't be RR", "dataType" );
			}
			// make sure that we have samples
			int sampleAmount = samples.Count;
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
				buffer[index] = RenridorMathLimits.CheckSampleData( samples[index].Data );
			}
			//


			//below is new kcal calculator
			
			List<double> hrsamples = new List<double>(sampleAmount);

			int j;
			for (j = 0; j < sampleAmount; j++)
			{
				hrsamples.Add((double)RenridorMathLimits.CheckSampleData(samples[j].Data));




			}
			// Samples build up across calls, and the summary below is recomputed over all of them,
			// so KCal reflects every sample given so far.
			_sample.Heartrates.AddRange(hrsamples);

			_math.CalculateTrainingSummary(ref _training);



			//	end of kcal 

		}

		public void CalculateKCal( SortedList< DateTime, int > samples, ExerciseDataType dataType )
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
				buffer[index++] = RenridorMathLimits.CheckSampleData( sample.Value );
			}

			//below is new kcal calculator
			List<double> hrsamples = new List<double>(sampleAmount);

			// SortedList enumerates in DateTime order, so heart rates are appended in time order.
			foreach (KeyValuePair<DateTime, int> sample in samples)
			{
				hrsamples.Add((double)RenridorMathLimits.CheckSampleData( sample.Value ) );
			}
			_sample.Heartrates.AddRange(hrsamples);

			_math.CalculateTrainingSummary(ref _training);



			//	end of kcal 
		}

		#region IDisposable Members

		public void Dispose()
		{
			_math.Dispose();
		}

		#endregion
	}
}
