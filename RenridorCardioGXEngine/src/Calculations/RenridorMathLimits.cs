using System;

namespace Renridor.CardioGX.Engine.Calculations
{
	/// <summary>
	/// Limits the samples, deteccts insanity and fixes too small and too big values
	/// </summary>
	internal class RenridorMathLimits
	{	
		/// <summary>
		/// Limits player weight in range 40 ... 399 (kg) and turns ( weight to float )
		/// </summary>
		/// <param name="weight">Players weight</param>
		/// <returns>Float.</returns>
		public static float CheckPlayerWeight( double weight )
		{
			// weight must be inside limits
			if( weight > 399 )
			{
				weight = 399;
			}
			else if( weight < 40 )
			{
				weight = 40;
			}
			return (float)weight;
		}
		/// <summary>
		/// Limits player height in range 50 ... 300 (cm) and turns ( height to float )
		/// </summary>
		/// <param name="height">Players height</param>
		/// <returns>Float.</returns>
		public static float CheckPlayerHeight( double height )
		{
			//test wheter player height is inside limits
			if( height > 300 )
			{
				height = 300;
			}
			else if( height < 50 )
			{
				height = 50;
			}
			return (float)height;
		}

		/// <summary>
		/// Limits player age in range 10 ... 100 and turns it to byte
		/// </summary>
		/// <param name="age">Player age</param>
		/// <returns>Byte</returns>
		public static byte CheckPlayerAge( int age )
		{
			//test wheter player age is inside limits
			if( age > 100 )
			{
				age = 100;
			}
			else if( age < 10 )
			{
				age = 10;
			}
			return (byte)age;
		}

		/// <summary>
		/// Ok, this one isn't really limiting gender, because its enumeration
		/// Returns '1' if PlayerSex parameter sex is PlayerSex.MALE, otherwise '0'
		/// </summary>
		/// <param name="gender">Players sex</param>
		/// <returns>Byte</returns>
		public static byte CheckPlayerGender( PlayerSex gender )
		{
			return (byte)( ( gender == PlayerSex.MALE ) ? 1 : 0 );
		}

		/// <summary>
		/// Limits player VO2max in range 10 ... 90
		/// Turns it to byte, because RenridorMath(C) needs it.
		/// </summary>
		/// <param name="vo2">Player VO2 max.</param>
		/// <returns>Byte.</returns>
		public static byte CheckPlayerVo2( int? vo2 )
		{
			// VO2 limited
			if( vo2 > 90 )
			{
				vo2 = 90;
			}
			else if( vo2 < 10 || vo2 == null )
			{
				vo2 = 10;
			}
			// A null value never satisfies > 90 or < 10, so it reaches the == null test and
			// becomes 10. The cast to byte therefore always has a value.
			return (byte)vo2;
		}

		/// <summary>
		/// Limits player HRMax in range 131 ... 240
		/// Turns it to byte, because RenridorMath(C) needs it.
		/// </summary>
		/// <param name="hrMax">Player HRMax</param>
		/// <returns>byte.</returns>
		public static byte CheckPlayerHRMax( int hrMax )
		{
			// The result is always 131..240, so a threshold of hrMax - 1 is at least 130.
			if( hrMax > 240 )
			{
				hrMax = 240;
			}
			else if( hrMax <= 130  )
			{
				// HRMax must be greater than 130 to cast byte properly
				hrMax = 131;
			}
			return (byte)hrMax;
		}

		/// <summary>
		/// Limits player HRSit in range 30 ... 100 and turns it to byte
		/// </summary>
		/// <param name="hrSit">Player HRSit</param>
		/// <returns>Byte</returns>
		public static byte CheckPlayerHRSit( int hrSit )
		{
			// limit number
			if( hrSit > 100 )
			{
				hrSit = 100;
			}
			else if( hrSit < 30 )
			{
				hrSit = 30;
			}
			return (byte)hrSit;
		}
		/// <summary>
		/// Limits player AerobicThreshold > 100 and turns it to byte
		/// </summary>
		/// <param name="aerTh">Player AereobicThreshold</param>
		/// <returns>Byte</returns>
		public static byte CheckPlayerAerobicThreshold( int aerTh )
		{
			// limit number
			if( aerTh <= 100 )
			{
				// Only a lower bound is applied. Callers pass a byte, so the value is already at
				// most 255.
				aerTh = 101;
			}

			return (byte)aerTh;
		}

		/// <summary>
		/// Limits player  Threshold > 120 and turns it to byte
		/// </summary>
		/// <param name="anTh">Player anaerobic threshold</param>
		/// <returns>Byte</returns>
		public static byte CheckPlayerAnAerobicThreshold( int anTh )
		{
			// limit number
			if( anTh < 120 )
			{
				// Only a lower bound is applied here. The upper bound against HRMax is set in
				// CheckPlayerThresholds.
				anTh = 120;
			}
			return (byte)anTh;
		}
		/// <summary>
		/// Order matters. Both thresholds are first raised to their minimums, then the anaerobic
		/// one is pushed below hrMax, and only then the aerobic one below the anaerobic one. The
		/// result is aerTh &lt; anAerTh &lt; hrMax. Example: hrMax 131, anAerTh 200 and aerTh 140
		/// give anAerTh 130 and aerTh 129.
		/// </summary>
		public static void CheckPlayerThresholds( byte hrSit, byte hrMax, ref byte aerTh, ref byte anAerTh )
		{
			// examine and fix aerobic threshold
			aerTh = CheckPlayerAerobicThreshold( aerTh );
			// examine and fix anaerobic threshold
			anAerTh = CheckPlayerAnAerobicThreshold( anAerTh );
			// test AnAer and HRMax relation 
			if( anAerTh >= hrMax )
			{
				// With hrMax from CheckPlayerHRMax (131..240) this result is 130..239, so it stays
				// above the minimum of 120.
				anAerTh = (byte)( hrMax - 1 );
			}
			// test Aer and AnAer relation 
			if( aerTh >= anAerTh )
			{
				// anAerTh is at least 120 here, so the result is at least 119 and the byte
				// subtraction cannot wrap.
				aerTh = (byte)( anAerTh - 1 ); 
			}

		}

		/// <summary>
		/// Limits input data type.
		/// Ibis supports only 1s 2s and 5s sampling rates,
		/// RR and HR_BeatToBeat give sampling rate as 1s
		/// </summary>
		/// <param name="inputDataType">Input data type.</param>
		/// <returns>byte .</returns>
		public static byte CheckSamplingRate( ExerciseDataType inputDataType )
		{
			// Ibis supports only 1s 2s and 5s sampling rates,
			// RR, HR_BeatToBeat give sampling rate as 1s
			if( inputDataType == ExerciseDataType.RR ||
				inputDataType == ExerciseDataType.HR_BeatToBeat )
			{
				inputDataType = ExerciseDataType.HR_1;
			}
			// The numeric value of the enum is used as the rate and capped at 60.
			byte sampleRate = (byte)inputDataType;
			if( sampleRate < 0 )
			{
				sampleRate = 0;
			}
			if( sampleRate > 60 )
			{
				sampleRate = 60;
			}
			return sampleRate;
		}
		public const int SAMPLES_AMOUNT_MIN_VALUE = 1;
		public const int SAMPLES_AMOUNT_MAX_VALUE = 10000000;
		/// <summary>
		/// Only the upper limit is applied. Zero or negative counts pass through unchanged.
		/// </summary>
		public static int CheckSamplesAmount( int samplesAmount )
		{
			if( samplesAmount > SAMPLES_AMOUNT_MAX_VALUE )
			{
				samplesAmount = SAMPLES_AMOUNT_MAX_VALUE;
			}
			return samplesAmount;
		}
		/// <summary>
		/// Clamps to 0..255. For example, 300 gives 255 and -1 gives 0.
		/// </summary>
		public static byte CheckSampleData( int data )
		{
			if( data > 255 )
			{
				return 255;
			}
			else if( data < 0 )
			{
				return 0;
			}
			//
			return (byte)data;
		}
		/// <summary>
		/// Type of role player does in playing the game.
		/// </summary>
		public enum SportActivityTypeType
		{
			Continuous = 0x01,
			Intermittent = 0x02,
			Strength = 0x03,
		}
		public class Impactness
		{
			static float[] _continuous = new float[]
			{
				0.8f,
				1.2f
			};
			static float[] _intermittent = new float[]
			{
				1.3f,
				1.8f
			};
			static float[] _strength = new float[]
			{
				2.4f,
				3.0f
			};
			static float _default = 1.3f;

			/// <summary>
			/// Equals the typical intermittent value.
			/// </summary>
			public static float GetDefault()
			{
				return _default;
			}
			public static float GetImpactness( SportActivityTypeType sportActivityType, bool isAtypicalTraining )
			{
				// Index 0 is the typical value and index 1 the atypical one, so every array must
				// hold two entries.
				int what = isAtypicalTraining ? 1 : 0;
				// Values outside the enum fall back to the default.
				switch( sportActivityType )
				{
					case SportActivityTypeType.Continuous:
						//
						return _continuous[what];
					//
					case SportActivityTypeType.Intermittent:
						//
						return _intermittent[what];
					//
					case SportActivityTypeType.Strength:
						//
						return _strength[what];
					//
					default:
						//
						return _default;
				}
			}
		}

	}
}
