using System;
using System.Collections.Generic;
using Renridor.Exercise;
using Renridor.CardioGX.Engine.Diagnostics;
using RenridorMath;
using RenridorMath.Interface;

namespace Renridor.CardioGX.Engine.Calculations
{
    /// <summary>
    /// Computes whole-session statistics, calories and coaching feedback for an exercise, plus the
    /// training load through a separate entry point. The instance constructor holds no state, so
    /// every method is static.
    /// </summary>
    public sealed class ExerciseStatisticsCalculator
    {
        #region Constructor

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1053:StaticHolderTypesShouldNotHaveConstructors", Justification="Keep this way so that we can change this class later in the future")]
        public ExerciseStatisticsCalculator()
        {
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Calculates the training load, KCal and statistics about the exercise.
        /// </summary>
        /// <param name="samplesRR">The exercise data RR samples.</param>
        /// <param name="samplesHR">The exercise heartrate data samples per minute.</param>
        /// <param name="playerMaxHR">Player's maximum heart rate.</param>
        /// <param name="sportZoneSnapCollection">Sport zone.</param>
        /// <param name="duration">Exercise's total duration.</param>
        /// <param name="calculateKCalAndTL">If true calculate the training load and KCal values.</param>
        /// <param name="playerSex">The player sex.</param>
        /// <param name="playerAge">The player age.</param>
        /// <param name="playerMinHR">Player's minimum heart rate.</param>
        /// <param name="playerWeight">The player weight.</param>
        /// <param name="playerHeight">The player height.</param>
        /// <param name="playerVO2Max">The player VO2 maximum.</param>
        /// <param name="playerAnaerobicThreshold">The player anaerobic threshold value [40 - 99]%.</param>
        /// <returns>The calculated statistics.</returns>
        public static ExerciseStatistics Exercise(ExerciseDataCollection samplesRR, ExerciseDataCollection samplesHR, int playerMaxHR, SportZoneSnapCollection sportZoneSnapCollection, TimeSpan duration,
                                                  bool calculateKCalAndTL, PlayerSex playerSex, int playerAge, int playerMinHR, double playerWeight, double playerHeight, int? playerVO2Max, byte playerAnaerobicThreshold)
        {
            // Passing null for the calculator makes the full overload compute calories from the HR
            // samples when calories are requested.
            return Exercise(samplesRR, samplesHR, playerMaxHR, sportZoneSnapCollection, duration, calculateKCalAndTL, playerSex, playerAge, playerMinHR, playerWeight, playerHeight, playerVO2Max, playerAnaerobicThreshold, null);
        }

        /// <summary>
        /// Calculates the training load, KCal and statistics about the exercise.
        /// </summary>
        /// <param name="samplesRR">The exercise data RR samples.</param>
        /// <param name="samplesHR">The exercise heartrate data samples per minute.</param>
        /// <param name="playerMaxHR">Player's maximum heart rate.</param>
        /// <param name="sportZoneSnapCollection">Sport zone.</param>
        /// <param name="duration">Exercise's total duration.</param>
        /// <param name="calculateKCalAndTL">If true calculate the training load and KCal values.</param>
        /// <param name="playerSex">The player sex.</param>
        /// <param name="playerAge">The player age.</param>
        /// <param name="playerMinHR">Player's minimum heart rate.</param>
        /// <param name="playerWeight">The player weight.</param>
        /// <param name="playerHeight">The player height.</param>
        /// <param name="playerVO2Max">The player VO2 maximum.</param>
        /// <param name="playerAnaerobicThreshold">The player anaerobic threshold value [40 - 99]%.</param>
        /// <param name="calc">Calculated KCal value.</param>
        /// <returns>The calculated statistics.</returns>
        public static ExerciseStatistics Exercise(ExerciseDataCollection samplesRR, ExerciseDataCollection samplesHR, int playerMaxHR, SportZoneSnapCollection sportZoneSnapCollection, TimeSpan duration,
                                                  bool calculateKCalAndTL, PlayerSex playerSex, int playerAge, int playerMinHR, double playerWeight, double playerHeight, int? playerVO2Max, byte playerAnaerobicThreshold, KCalOnlineCalculator calc)
        {
            // With no HR samples there is no min, max or average, so an empty statistics object is
            // returned before the int.MaxValue and int.MinValue seeds could leak into the result.
            if (samplesHR.Count == 0)
            {
                return new ExerciseStatistics();
            }

            // Zone times come from the RR samples, not the HR samples, so the two collections can
            // produce figures based on different data.
            SportZoneTimeCollection sportZoneTimes = ExerciseTimeStatisticsCalculator.TimeInSportZonesEx(samplesRR, sportZoneSnapCollection);

            int minHrValue = int.MaxValue;
            int maxHrValue = int.MinValue;
            // A long sum keeps a long session from overflowing before it is divided.
            long sumHrValue = 0;

            foreach (ExerciseDataSample sample in samplesHR)
            {
                minHrValue = Math.Min(minHrValue, sample.Data);
                maxHrValue = Math.Max(maxHrValue, sample.Data);
                sumHrValue += sample.Data;
            }

            // The sum is reused to hold the rounded average, for example 12345 over 100 samples
            // gives 123.45 + 0.5, which truncates to 123.
            sumHrValue = (int)(sumHrValue / (double)samplesHR.Count + 0.5);

            int? peakHrValuePercent = null;
            int? avgHrValuePercent = null;

            // A max HR of zero would divide by zero in the percent conversion, so both percentages
            // are left null.
            if (playerMaxHR != 0)
            {
                peakHrValuePercent = ExerciseDataConvertor.ConvertHRsampleToPersentValue(maxHrValue, 0, playerMaxHR, PercentValues.HR_percent);
                avgHrValuePercent = ExerciseDataConvertor.ConvertHRsampleToPersentValue((int)sumHrValue, 0, playerMaxHR, PercentValues.HR_percent);
            }

            // The training load stays 0 in these statistics even when calculateKCalAndTL is true.
            int trainingLoadValue = 0;
            int kCal = 0;
            Feedback feedback = Feedback.None;
            if (calculateKCalAndTL)
            {
                // A running online calculator already holds the calories for this session, so its
                // value is used instead of recomputing from the samples.
                if (calc != null)
                {
                    kCal = calc.KCal;
                }
                else
                {
                    kCal = EnergyExpenditure(playerAge, playerSex, playerVO2Max, playerMinHR, playerMaxHR, playerWeight, playerHeight, samplesHR);
                }

                // A failure in the feedback calculation is logged and leaves the feedback as None,
                // so the rest of the statistics are still returned.
                try
                {
                    feedback = ExerciseStatisticsCalculator.CalculateFeedback(playerAge, playerSex, playerVO2Max, playerMinHR, playerMaxHR, playerWeight, playerHeight, samplesHR, sportZoneSnapCollection);
                }
                catch (Exception e)
                {
                    Renridor.CardioGX.Engine.Diagnostics.Logger.HandleException(e);
                }
            }

            return new ExerciseStatistics(duration, maxHrValue, peakHrValuePercent, minHrValue, (int)sumHrValue, avgHrValuePercent, sportZoneTimes, kCal, trainingLoadValue, feedback);
        }

        /// <summary>
        /// Calculate EnergyExpenditure (KCal)
        /// </summary>
        /// <param name="playerAge">Player's age [10 - 100]</param>
        /// <param name="playerSex">Player's sex</param>
        /// <param name="playerVO2Max">[10 - 90], not mandatory, if not given set to null</param>
        /// <param name="playerHRSit">Player's resting heart rate (35 - 85)[BPM], If bad or missing set to 0s</param>
        /// <param name="playerHRMax">Player's maximum heart rate (159 - 200)[BPM]</param>
        /// <param name="playerWeight">Player's weight (40.0 - 399.0)[kg]</param>
        /// <param name="playerHeight">Player's height (122.0 - 220.0)[cm]</param>
        /// <param name="samples">Exercise data samples. If data type differs from target device data type exception will be thrown.</param>
        /// <returns></returns>
        public static int EnergyExpenditure(int playerAge, PlayerSex playerSex, int? playerVO2Max, int playerHRSit, int playerHRMax, double playerWeight, double playerHeight, ExerciseDataCollection samples)
        {
            // The calorie calculator needs heart-rate samples, so RR intervals are rejected
            // outright rather than converted.
            if (samples.DataType == ExerciseDataType.RR)
            {
                throw new ArgumentException(paramName: "samples", message: "Data can't be RR");
            }

            if (samples.Count < 1)
            {
                return 0;
            }
            else
            {
                // Out-of-range or undefined player data yields 0 kcal instead of an error. Height
                // and VO2 max are not range-checked here.
                if (playerSex == PlayerSex.NotDefined || playerAge < 10 || playerAge > 100 || playerWeight < 40.0 || playerWeight > 399.0)
                {
                    return 0;
                }
            }

            KCalOnlineCalculator kCalCalc = new KCalOnlineCalculator(playerAge, playerSex, playerVO2Max, playerHRSit, playerHRMax, playerWeight, playerHeight, samples.DataType);

            kCalCalc.CalculateKCal(samples);
            return kCalCalc.KCal;
        }

        /// <summary>
        /// Maps a raw byte to a known sampling rate. Any unknown value falls back to one sample per
        /// second.
        /// </summary>
        internal static Renridor.Exercise.Sampling.Rate GetRate(byte samplingRate)
        {
            Renridor.Exercise.Sampling.Rate rate = Renridor.Exercise.Sampling.Rate.One_per_second;

            switch (samplingRate)
            {
                case (byte)Renridor.Exercise.Sampling.Rate.One_per_second:
                    rate = Renridor.Exercise.Sampling.Rate.One_per_second;
                    break;
                case (byte)Renridor.Exercise.Sampling.Rate.Two_per_second:
                    rate = Renridor.Exercise.Sampling.Rate.Two_per_second;
                    break;
                case (byte)Renridor.Exercise.Sampling.Rate.Five_per_second:
                    rate = Renridor.Exercise.Sampling.Rate.Five_per_second;
                    break;
                case (byte)Renridor.Exercise.Sampling.Rate.One_per_fifteen_sec:
                    rate = Renridor.Exercise.Sampling.Rate.One_per_fifteen_sec;
                    break;
                case (byte)Renridor.Exercise.Sampling.Rate.One_per_minute:
                    rate = Renridor.Exercise.Sampling.Rate.One_per_minute;
                    break;
                default:
                    rate = Renridor.Exercise.Sampling.Rate.One_per_second;
                    break;
            }

            return rate;
        }

        /// <summary>
        /// Calculates the training load from the exercise data.
        /// </summary>
        /// <param name="playerAge">Player's age [10 - 100]</param>
        /// <param name="playerSex">Player's sex</param>
        /// <param name="playerVO2Max">[10 - 90], not mandatory, if not given set to null</param>
        /// <param name="playerHRSit">Player's resting heart rate (35 - 85)[BPM], If bad or missing set to 0s</param>
        /// <param name="playerHRMax">Player's maximum heart rate (159 - 200)[BPM]</param>
        /// <param name="playerWeight">Player's weight (40.0 - 399.0)[kg]</param>
        /// <param name="samples">Exercise data samples. If data type differs from target device data type exception will be thrown.</param>
        /// <param name="playerAnaerobicThreshold">The player anaerobic threshold value.</param>
        /// <returns>The calculated training load.</returns>
        public static int TrainingLoad(int playerAge, PlayerSex playerSex, int? playerVO2Max, int playerHRSit, int playerHRMax, double playerWeight, ExerciseDataCollection samples, byte playerAnaerobicThreshold)
        {
            // RR intervals are rejected here as well, because the samples are passed on as bytes
            // of heart rate.
            if (samples.DataType == ExerciseDataType.RR)
            {
                throw new ArgumentException(paramName: "samples", message: "Data can't be RR");
            }

            if (samples.Count < 1)
            {
                return 0;
            }
            else
            {
                // Unlike the calorie method, a VO2 max given outside 10 to 90 also makes the
                // result 0, while a null VO2 max is accepted.
                if (playerSex == PlayerSex.NotDefined || playerAge < 10 || playerAge > 100 || playerWeight < 40.0 || playerWeight > 399.0 || (playerVO2Max != null && (playerVO2Max < 10 || playerVO2Max > 90)))
                {
                    return 0;
                }
            }

            // The sample count and every sample value are clamped to the limits of the native math
            // library before being copied into the byte array.
            int samplesNumber = RenridorMathLimits.CheckSamplesAmount(samples.Count);
            byte[] sampleArray = new byte[samplesNumber];
            for (int i = 0; i < samplesNumber; i++)
            {
                sampleArray[i] = RenridorMathLimits.CheckSampleData(samples[i].Data);
            }

            byte age = RenridorMathLimits.CheckPlayerAge(playerAge);
            float weight = RenridorMathLimits.CheckPlayerWeight(playerWeight);
            byte vo2 = RenridorMathLimits.CheckPlayerVo2(playerVO2Max);
            byte sex = RenridorMathLimits.CheckPlayerGender(playerSex);
            byte hrSit = RenridorMathLimits.CheckPlayerHRSit(playerHRSit);
            // A resting HR of zero means missing, so 60 bpm is used in place of whatever the clamp
            // returned.
            if (playerHRSit == 0)
            {
                hrSit = 60;
            }
            byte hrMax = RenridorMathLimits.CheckPlayerHRMax(playerHRMax);
            // 143 is only the starting value for the aerobic threshold. CheckPlayerThresholds may
            // adjust both thresholds by reference against the resting and maximum HR.
            byte anaeThreshold = 143;
            RenridorMathLimits.CheckPlayerThresholds(hrSit, hrMax, ref anaeThreshold, ref playerAnaerobicThreshold);
            byte inputSampRate = RenridorMathLimits.CheckSamplingRate(samples.DataType);
            float impactness = RenridorMathLimits.Impactness.GetDefault();
            // Target training time passed to the library call. It does not change the
            // training-load value read back.
            short targetTrainingTime = 300;

            int trainingLoadValue = int.MinValue;

            using (RenridorMath.RenridorMath pm = new RenridorMath.RenridorMath())
            {
                RenridorException pe = pm.CalculateTrainingLoadAndRecovery(sampleArray, samplesNumber, weight, vo2, sex, age, hrSit, hrMax, anaeThreshold, playerAnaerobicThreshold, impactness, inputSampRate, targetTrainingTime);

                // Any non-zero error code from the library gives a training load of 0, so the
                // int.MinValue seed is never returned.
                if (pe.ErrorCode == 0)
                {
                    trainingLoadValue = pm.TrainingLoad;
                }   
                else
                {
                    trainingLoadValue = 0;
                }
            }

            return trainingLoadValue;
        }

        /// <summary>
        /// Does real time calculation for exercise statistics
        /// </summary>
        /// <param name="dataSamplesRR">Exercise data collection which contais all RR values</param>
        /// <param name="dataSamplesHR">Exercise data collectionm which contains all HR values</param>
        /// <param name="playerSettingsHRMax">Player's settings attribute of field HRMax</param>
        /// <param name="playerSettingsHRSit">Player's settings attribute of field HRSit</param>
        /// <param name="sportZoneSnapCollection">Sport zone individuals</param>
        /// <param name="trainingLoadCalculator">Training load calculator (running already)</param>
        /// <param name="kcalCalculator">KCal calculator (running already)</param>
        /// <returns>Calculation results</returns>
        internal static ExerciseInstantStatistics InstantGalaxy(ExerciseDataCollection dataSamplesRR, ExerciseDataCollection dataSamplesHR, int playerSettingsHRMax, int playerSettingsHRSit, SportZoneSnapCollection sportZoneSnapCollection, TrainingLoadOnlineCalculator trainingLoadCalculator, KCalOnlineCalculator kcalCalculator)
        {
            if (dataSamplesHR == null)
            {
                throw new ArgumentNullException("dataSamplesHR");
            }

            if (dataSamplesRR.Count == 0)
            {
                return new ExerciseInstantStatistics();
            }
            if (dataSamplesHR.Count == 0)
            {
                return new ExerciseInstantStatistics();
            }

            int? heartRateValue = null;
            int? heartRateValuePercent = null;
            {
                //calculate last hr smaple
                ExerciseDataSample sample = dataSamplesHR[dataSamplesHR.Count - 1];
                heartRateValue = sample.Data;
                if (heartRateValue.HasValue)
                {                    
                    heartRateValuePercent = ExerciseDataConvertor.ConvertHRsampleToPersentValue(heartRateValue.Value, playerSettingsHRSit, playerSettingsHRMax, PercentValues.HR_percent);
                }
            }

            int? trainingLoad = null;
            if (trainingLoadCalculator != null)
            {
                trainingLoad = trainingLoadCalculator.TrainingLoad;
            }

            int? kcal = null;
            if (kcalCalculator != null)
            {
                kcal = kcalCalculator.KCal;
            }

            return new ExerciseInstantStatistics(heartRateValue, heartRateValuePercent, sportZoneSnapCollection.FindByHR(heartRateValue.HasValue ? heartRateValue.Value : 0), kcal, trainingLoad);
        }

        /// <summary>
        /// Calculate feedback.
        /// </summary>
        /// <param name="playerAge">Player's age [10 - 100]</param>
        /// <param name="playerSex">Player's sex</param>
        /// <param name="playerVO2Max">[10 - 90], not mandatory, if not given set to null</param>
        /// <param name="playerHRSit">Player's resting heart rate (35 - 85)[BPM], If bad or missing set to 0s</param>
        /// <param name="playerHRMax">Player's maximum heart rate (159 - 200)[BPM]</param>
        /// <param name="playerWeight">Player's weight (40.0 - 399.0)[kg]</param>
        /// <param name="playerHeight">Player's height (122.0 - 220.0)[cm]</param>
        /// <param name="samples">Exercise data samples. If data type differs from target device data type exception will be thrown.</param>
        /// <param name="sportZonesLimits">Sport zone.</param>
        /// <returns></returns>
        public static Feedback CalculateFeedback(int playerAge, PlayerSex playerSex, int? playerVO2Max, int playerHRSit, int playerHRMax, double playerWeight, double playerHeight, ExerciseDataCollection samples, SportZoneSnapCollection sportZonesLimits)
        {
            // Feedback works on heart-rate samples only, so RR data raises an ArgumentException.
            // Callers such as Exercise catch and log it.
            if (samples.DataType == ExerciseDataType.RR)
            {
                throw new ArgumentException(paramName: "samples", message: "Data can't be RR");
            }

            if (samples.Count < 1)
            {
                return Feedback.None;
            }
            else
            {
                if (playerSex == PlayerSex.NotDefined || playerAge < 10 || playerAge > 100 || playerWeight < 40.0 || playerWeight > 399.0)
                {
                    return Feedback.None;
                }
            }

            byte age = RenridorMathLimits.CheckPlayerAge(playerAge);
            float weight = RenridorMathLimits.CheckPlayerWeight(playerWeight);
            byte sex = RenridorMathLimits.CheckPlayerGender(playerSex);
            float height;
            // A height of zero means unknown, so 175 cm is used. Any other height is clamped.
            if (playerHeight == 0)
            {
                height = 175;
            }
            else
            {
                height = (float)RenridorMathLimits.CheckPlayerHeight((float)playerHeight);
            }
            byte hrSit = RenridorMathLimits.CheckPlayerHRSit(playerHRSit);
            if (playerHRSit == 0)
            {
                hrSit = 60;
            }
            byte hrMax = RenridorMathLimits.CheckPlayerHRMax(playerHRMax);
            // The checked VO2 value is discarded and not passed to the feedback calculation.
            RenridorMathLimits.CheckPlayerVo2(playerVO2Max);
            byte inputSampRate = RenridorMathLimits.CheckSamplingRate(samples.DataType);

            Renridor.Exercise.Training trainingData = new Renridor.Exercise.Training();
            User user = new User();

            // The library takes a birthdate, so the clamped age is turned back into one counted
            // from today.
            user.Birthdate = DateTime.Now.Date.AddYears(-age);
            user.Gender = (sex == 1 ? Gender.Male : Gender.Female);
            user.Weight = weight;
            user.HR_rest = hrSit;
            user.HR_max = hrMax;
            user.Height = height;
            trainingData.User = user;

            List<Renridor.Exercise.LimitHeartrate> limitHeartrates = new List<Renridor.Exercise.LimitHeartrate>();
            trainingData.HR_limits = limitHeartrates;

            foreach (SportZoneSnap snap in sportZonesLimits)
            {
                Renridor.Exercise.LimitHeartrate limitHeartrate = new Renridor.Exercise.LimitHeartrate();
                // Zone lower limits below 15 bpm are raised to 15, and an open upper limit
                // (int.MaxValue) is capped at the player's max HR.
                limitHeartrate.Low = snap.LowerLimit < 15 ? 15 : snap.LowerLimit;
                limitHeartrate.High = snap.UpperLimit == int.MaxValue ? hrMax : snap.UpperLimit;
                trainingData.HR_limits.Add(limitHeartrate);
            }

            // The zone limits are handed over in the reverse order of the snap collection.
            limitHeartrates.Reverse();

            List<Renridor.Exercise.Samples> sampleList = new List<Samples>();
            trainingData.Samples = sampleList;

            List<double> heartrates = new List<double>();

            foreach (ExerciseDataSample sample in samples)
            {
                heartrates.Add(RenridorMathLimits.CheckSampleData(sample.Data));
            }

            // If building the sample block fails, for example through the sampling-rate cast, the
            // result is no feedback instead of an exception.
            try
            {
                Renridor.Exercise.Samples trainingSamples = new Renridor.Exercise.Samples();
                trainingSamples.Heartrates = heartrates;
                trainingSamples.Sampling_rate = (Renridor.Exercise.Sampling.Rate)inputSampRate;
                sampleList.Add(trainingSamples);
            }
            catch
            {
                return Feedback.None;
            }

            RenridorMath.Interface.Execution execution;
            using (RenridorMath.RenridorMath renridorMath = new RenridorMath.RenridorMath())
            {
                execution = renridorMath.CalculateTrainingFeedback(ref trainingData);
            }

            // A non-empty execution state means the library reported a problem, so any feedback it
            // set is ignored.
            if (execution.State != String.Empty)
            {
                return Feedback.None;
            }

            return trainingData.Feedback != null ? (Feedback)trainingData.Feedback : Feedback.None;
        }

        #endregion
    }
}
