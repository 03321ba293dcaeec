/*
 * Describes one session as returned by GetSessions and GetSessionSettings: id, name, type name,
 * start time and length, instructor details, motivation options, advertisements and the sport
 * zones with their scheme. Each motivation option is a pair of an enable flag and an int value.
 * The class keeps the value even when its flag is false, so readers should check the flag first.
 * Only BeginTime and Duration are stored; no end time is kept here.
 */
using System;
using System.Runtime.Serialization;

namespace Renridor.CardioGX.Communication.DataContracts
{
    [DataContract]
    public class SessionSettings
    {
        private int _sessionId;
        /// <summary>
        /// Serialized as Name, not SessionName, because the wire name comes from the property.
        /// </summary>
        private string _sessionName;
        private string _sessionTypeName;
        private DateTime _beginTime;
        private TimeSpan _duration;
        private bool _highlightInstructor;
        private bool _motivationSameZoneEnabled;
        private int _motivationSameZoneValue;
        private bool _motivationKCalEnabled;
        private int _motivationKCalValue;
        private AdvertisementData[] _advertisements;
        private SportZoneData[] _sportZones;
        private SportZonesType _sportZonesType;
        private int _instructorId;
        private string _instructorName;

        /// <summary>
        /// Starts both arrays empty for instances built with new. The deserializer does not run
        /// this constructor, so a received message without these elements leaves them null.
        /// </summary>
        public SessionSettings()
        {
            _advertisements = new AdvertisementData[0];
            _sportZones = new SportZoneData[0];
        }

        [DataMember]
        public int SessionId
        {
            get { return _sessionId; }
            set { _sessionId = value; }
        }

        [DataMember]
        public string Name
        {
            get { return _sessionName; }
            set { _sessionName = value; }
        }

        [DataMember]
        public DateTime BeginTime
        {
            get { return _beginTime; }
            set { _beginTime = value; }
        }

        /// <summary>
        /// The length as a TimeSpan. For example, a session starting at BeginTime with Duration
        /// 00:45:00 has no separate end value stored.
        /// </summary>
        [DataMember]
        public TimeSpan Duration
        {
            get { return _duration; }
            set { _duration = value; }
        }

        [DataMember]
        public bool HighlightInstructor
        {
            get { return _highlightInstructor; }
            set { _highlightInstructor = value; }
        }

        [DataMember]
        public bool MotivationKCalEnabled
        {
            get { return _motivationKCalEnabled; }
            set { _motivationKCalEnabled = value; }
        }

        [DataMember]
        public bool MotivationSameZoneEnabled
        {
            get { return _motivationSameZoneEnabled; }
            set { _motivationSameZoneEnabled = value; }
        }

        [DataMember]
        public int MotivationSameZoneValue
        {
            get { return _motivationSameZoneValue; }
            set { _motivationSameZoneValue = value; }
        }

        [DataMember]
        public int MotivationKCalValue
        {
            get { return _motivationKCalValue; }
            set { _motivationKCalValue = value; }
        }

        [DataMember]
        public AdvertisementData[] Advertisements
        {
            get { return _advertisements; }
            set { _advertisements = value; }
        }

        /// <summary>
        /// The order of zones is kept as given and is not sorted by their limits here.
        /// </summary>
        [DataMember]
        public SportZoneData[] SportZones
        {
            get { return _sportZones; }
            set { _sportZones = value; }
        }

        /// <summary>
        /// Only HR (0) and AnaerobicThreshold (3) exist, with HRMax and Custom as aliases. The
        /// limit type for each zone lives in SportZoneData.
        /// </summary>
        [DataMember]
        public SportZonesType SportZonesType
        {
            get { return _sportZonesType; }
            set { _sportZonesType = value; }
        }

        [DataMember]
        public string SessionTypeName
        {
            get { return _sessionTypeName; }
            set { _sessionTypeName = value; }
        }

        /// <summary>
        /// An int that stays 0 until set. It is stored alongside InstructorName and
        /// HighlightInstructor without any link enforced between them.
        /// </summary>
        [DataMember]
        public int InstructorId
        {
            get { return _instructorId; }
            set { _instructorId = value; }
        }

        [DataMember]
        public string InstructorName
        {
            get { return _instructorName; }
            set { _instructorName = value; }
        }


    }
}
