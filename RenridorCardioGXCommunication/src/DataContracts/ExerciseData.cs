/*
 * Carries one exerciser's recorded exercise: a series of samples, what kind of samples they are,
 * the time span and the computed statistics. Arrays of these are sent to FinalizeSession. The
 * class only holds values; it does not check that TimeBegin precedes TimeEnd or that Data fits
 * DataType.
 */
using System;
using System.Runtime.Serialization;

namespace Renridor.CardioGX.Communication.DataContracts
{
    [DataContract]
    public class ExerciseData
    {
        private int _exerciserId;
        private DateTime _timeBegin;
        private DateTime _timeEnd;
        /// <summary>
        /// Samples are shorts. How they are read depends on DataType, which is HR1, HR5 or RR.
        /// </summary>
        private short[] _data;
        private ExerciseDataType _dataType;
        private ExerciseStatistics _statistics;

        [DataMember]
        public int ExerciserId
        {
            get { return _exerciserId; }
            set { _exerciserId = value; }
        }

        [DataMember]
        public DateTime TimeBegin
        {
            get { return _timeBegin; }
            set { _timeBegin = value; }
        }

        [DataMember]
        public DateTime TimeEnd
        {
            get { return _timeEnd; }
            set { _timeEnd = value; }
        }

        [DataMember]
        public short[] Data
        {
            get { return _data; }
            set { _data = value; }
        }

        [DataMember]
        public ExerciseDataType DataType
        {
            get { return _dataType; }
            set { _dataType = value; }
        }

        /// <summary>
        /// A nested contract that stays null unless set.
        /// </summary>
        [DataMember]
        public ExerciseStatistics Statistics
        {
            get { return _statistics; }
            set { _statistics = value; }
        }
    }
}
