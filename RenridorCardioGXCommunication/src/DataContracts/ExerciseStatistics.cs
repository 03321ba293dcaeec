/*
 * Holds the summary figures for one exercise: heart-rate minimum, maximum and average, the
 * exerciser's own HR max and anaerobic threshold, calories, training load, total time, time per
 * sport zone and a feedback number. Heart-rate figures are shorts here, while ExerciserSettings
 * keeps MaxHR and AnaerobicThreshold as ints, so values above 32767 cannot be carried over.
 */
using System;
using System.Runtime.Serialization;

namespace Renridor.CardioGX.Communication.DataContracts
{
    [DataContract]
    public class ExerciseStatistics
    {
        private short _hrMin;
        private short _hrMax;
        /// <summary>
        /// These two are stored separately from HRMax, HRMin and HRAvg below and are set
        /// independently of them.
        /// </summary>
        private short _exerciserHRMax;
        private short _exerciserAnaerobicThreshold;
        private short _hrAvg;
        private int _kcal;
        private int _trainingLoad;
        /// <summary>
        /// The field is _duration, but the property and the wire name are TotalTime.
        /// </summary>
        private TimeSpan _duration;
        /// <summary>
        /// One TimeSpan per entry. Nothing here ties its length or order to
        /// SessionSettings.SportZones, so the pairing is left to the code that fills it.
        /// </summary>
        private TimeSpan[] _timeInSportZones;
        private int _feedback;

        [DataMember]
        public short ExerciserHRMax
        {
            get { return _exerciserHRMax; }
            set { _exerciserHRMax = value; }
        }

        [DataMember]
        public short ExerciserAnaerobicThreshold
        {
            get { return _exerciserAnaerobicThreshold; }
            set { _exerciserAnaerobicThreshold = value; }
        }

        [DataMember]
        public short HRMax
        {
            get { return _hrMax; }
            set { _hrMax = value; }
        }

        [DataMember]
        public short HRMin
        {
            get { return _hrMin; }
            set { _hrMin = value; }
        }

        [DataMember]
        public short HRAvg
        {
            get { return _hrAvg; }
            set { _hrAvg = value; }
        }

        [DataMember]
        public int KCal
        {
            get { return _kcal; }
            set { _kcal = value; }
        }

        [DataMember]
        public int TrainingLoad
        {
            get { return _trainingLoad; }
            set { _trainingLoad = value; }
        }

        [DataMember]
        public TimeSpan TotalTime
        {
            get { return _duration; }
            set { _duration = value; }
        }

        [DataMember]
        public TimeSpan[] TimeInSportZones
        {
            get { return _timeInSportZones; }
            set { _timeInSportZones = value; }
        }

        /// <summary>
        /// A plain int whose range is not defined in this class.
        /// </summary>
        [DataMember]
        public int Feedback
        {
            get { return _feedback; }
            set { _feedback = value; }
        }
    }
}
