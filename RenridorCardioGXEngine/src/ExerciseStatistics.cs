using System;

namespace Renridor.CardioGX.Engine
{
    /// <summary>
    /// Calculated statistics from an Exercise<br/>
    /// Includes AverageHR, Minimumum HR, Maximum HR, Maximum HR% and TimeInSportZones
    /// </summary>
    public class ExerciseStatistics
    {
        /// <summary>
        /// Defaults to zero rather than null, so KCal and TLoad always read as numbers even when
        /// nothing was measured.
        /// </summary>
        protected int _kcal = 0;
        protected int _trainingLoad = 0;

        /// <summary>
        /// The heart-rate figures are nullable so an exercise without samples reports null rather
        /// than a misleading zero.
        /// </summary>
        protected Nullable<int> _avgHR = null;
        protected Nullable<int> _avgHRPrcn = null;
        protected Nullable<int> _minHR = null;
        protected Nullable<int> _maxHR = null;
        protected Nullable<int> _maxHRPrcn = null;
        private Feedback _feedback;

        /// <summary>
        /// TotalTime may be longer than the sum of TimeInSportZones, because time outside every
        /// zone is not counted there.
        /// </summary>
        protected TimeSpan _totalTime;

        protected SportZoneTimeCollection _timeInSportZones;

        /// <summary>
        /// Average HR of the exercise.
        /// </summary>
        public Nullable<Int32> AvgHR { get { return _avgHR; } }
        /// <summary>
        /// Kilocalories consumed during the exercise.
        /// </summary>
        public Int32 KCal { get { return _kcal; } }
        /// <summary>
        /// Training load during the exercise.
        /// </summary>
        public Int32 TLoad { get { return _trainingLoad;} }
        /// <summary>
        /// Average HR percent of maximum HR during the exercise.
        /// </summary>
        public Nullable<Int32> AvgHRPrcn { get { return _avgHRPrcn; } }
        /// <summary>
        /// Minimum HR during the exercise.
        /// </summary>
        public Nullable<Int32> MinHR { get { return _minHR; } }
        /// <summary>
        /// Maximum HR during the exercise.
        /// </summary>
        public Nullable<Int32> MaxHR { get { return _maxHR; } }
        /// <summary>
        /// Maximum HR percent of maximum HR during the exercise.
        /// </summary>
        public Nullable<Int32> MaxHRPrcn { get { return _maxHRPrcn; } }
        /// <summary>
        /// Feedback of the exercise.
        /// </summary>
        public Feedback Feedback { get { return _feedback; } }

        /// <summary>
        /// Total duration of the exercise.
        /// </summary>
        public TimeSpan TotalTime { get { return _totalTime; } }
        /// <summary>
        /// Time calculated by sport zones. This may not cover the whole time. 
        /// </summary>
        public SportZoneTimeCollection TimeInSportZones { get { return _timeInSportZones; } }

        /// <summary>
        /// Creates ExercistStatistics with empty values.
        /// </summary>
        public ExerciseStatistics() : this(new TimeSpan(), null, null, null, null, null, new SportZoneTimeCollection(), 0, 0, Feedback.None)
        {
        }

        /// <summary>
        /// Initializes the data
        /// </summary>
        /// <param name="maxHR">Maximum HR during exerciese.</param>
        /// <param name="maxHRPrcn">Maximum HR% during exercise.</param>
        /// <param name="minHR">Minimum HR during exercise.</param>
        /// <param name="avgHR">Average HR during exerciese</param>
        /// <param name="avgHRPrcn">Average HR% during exerciese.</param>
        /// <param name="totalTime">Total duration of the exercise.</param>
        /// <param name="timeInSportZones">Collection of sport zones.</param>
        /// <param name="kcal">Kilocalories consumed during the exercise.</param>
        /// <param name="trainingLoad">Training load during the exercise.</param>
        /// <param name="feedback">Feedback set for the exercise.</param>
        internal ExerciseStatistics(TimeSpan totalTime,
            Nullable<Int32> maxHR,
            Nullable<Int32> maxHRPrcn,
            Nullable<Int32> minHR,
            Nullable<Int32> avgHR,
            Nullable<Int32> avgHRPrcn,
            SportZoneTimeCollection timeInSportZones,
            Int32 kcal,
            Int32 trainingLoad,
            Feedback feedback)
        {
            // Values are stored exactly as passed; no range check or consistency check between
            // MinHR, AvgHR and MaxHR happens here.
            this._maxHR = maxHR;
            this._maxHRPrcn = maxHRPrcn;
            this._minHR = minHR;
            this._avgHR = avgHR;
            this._avgHRPrcn = avgHRPrcn;
            this._totalTime = totalTime;
            // The collection reference is kept, not copied, so changes the caller makes to it
            // later show through TimeInSportZones.
            this._timeInSportZones = timeInSportZones;
            this._kcal = kcal;
            this._trainingLoad = trainingLoad;
            this._feedback = feedback;
        }

        /// <summary>
        /// Returns ExerciseStatistics object as string
        /// </summary>
        /// <returns>ExerciseStatistics as string</returns>
        public override string ToString()
        {
            // The type name is passed explicitly so the text output keeps that label whatever the
            // runtime type is.
            return Common.ToString(this, "ExerciseStatistics");
        }
    }


    /// <summary>
    /// Instantiouns statistics: HR, %MaxHR, SportZone, kcal, trainingload. <br/>
    /// Note that everything may be null
    /// </summary>
    public class ExerciseInstantStatistics
    {
        /// <summary>
        /// Any of these readings may be null independently, for example HR present while SportZone
        /// is still unknown.
        /// </summary>
        private Nullable<int> _HR;
        private Nullable<int> _maxHRPercent;
        private SportZoneSnap _sportZone;
        private Nullable<int> _kcal;
        private Nullable<int> _tLoad;

        /// <summary>
        /// Heart rate of.
        /// </summary>
        public Nullable<Int32> HR { get { return _HR; } }
        /// <summary>
        /// Percent of maximum heart rate.
        /// </summary>
        public Nullable<Int32> MaxHRPercent { get { return _maxHRPercent; } }
        /// <summary>
        /// Latest sport zone.
        /// </summary>
        public SportZoneSnap SportZone { get { return _sportZone; } }
        /// <summary>
        /// Kilocalories during the exercise.
        /// </summary>
        public Nullable<Int32> KCal { get { return _kcal; } }
        /// <summary>
        /// Training load during the exercise.
        /// </summary>
        public Nullable<Int32> TLoad { get { return _tLoad;} }

        /// <summary>
        /// Constructs ExerciseInstantStaticstics object with all data nulls.
        /// </summary>
        public ExerciseInstantStatistics()
        {
            // Explicit nulls document that an instant snapshot with no data has no zero readings
            // at all.
            this._HR = null;
            this._maxHRPercent = null;
            this._sportZone = null;
            this._kcal = null;
            this._tLoad = null;
        }

        /// <summary>
        /// Parameter order is kcal before tLoad, while the assignments below set tLoad first; the
        /// stored values are unaffected by that order.
        /// </summary>
        internal ExerciseInstantStatistics(Nullable<int> HR, Nullable<int> maxHRPercent, SportZoneSnap sportZone,Nullable<int> kcal, Nullable<int> tLoad)
        {
            this._HR = HR;
            this._maxHRPercent = maxHRPercent;
            this._sportZone = sportZone;
            this._tLoad = tLoad;
            this._kcal = kcal;
        }

        /// <summary>
        /// Prints ExerciseInstantStatistics object as string.
        /// </summary>
        /// <returns>ExerciseInstantStatistics as string</returns>
        public override string ToString()
        {
            return Common.ToString(this, "ExerciseInstantStatistics");
        }
    }
}
