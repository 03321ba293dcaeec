using System;
using System.Collections.Generic;
using System.Linq;
using Renridor.CardioGX.Engine.DAL;
using Renridor.CardioGX.Engine.Hardware;

namespace Renridor.CardioGX.Engine.OnlineMode
{
    /// <summary>
    /// A player of the online session, with the transmitter it wears.
    /// </summary>
    public class OnlinePlayer : IPlayerCore
    {
        private readonly object _syncRoot = new object();
        private int? _transmitterNumber;

        public OnlinePlayer(int id, string name, int maxHR, int age, int anaerobicThreshold, PlayerSex sex, double weight, double height,
            int vo2Max, ITransmitterReadOnly transmitter, bool isInstructor)
        {
            Id = id;
            PlayerName = name;
            MaxHR = maxHR;
            Age = age;
            AnaerobicThreshold = anaerobicThreshold;
            Sex = sex;
            Weight = weight;
            Height = height;
            VO2Max = vo2Max;
            IsInstructor = isInstructor;
            if (transmitter != null)
            {
                _transmitterNumber = transmitter.FriendlyName;
                TransmitterAddress = transmitter.Address;
            }
        }

        public object SyncRoot { get { return _syncRoot; } }
        public int? Id { get; private set; }
        public string PlayerName { get; set; }
        public int Age { get; set; }
        public PlayerSex Sex { get; set; }
        public double Weight { get; set; }
        public double Height { get; set; }
        public bool IsInstructor { get; set; }
        public int MaxHR { get; set; }
        public int MinHR { get; set; }
        public int AnaerobicThreshold { get; set; }
        public int? VO2Max { get; set; }
        public UInt64? TransmitterAddress { get; private set; }

        /// <summary>
        /// The friendly number of the player's transmitter; a new number takes the address of the
        /// registered transmitter that has it.
        /// </summary>
        public int? TransmitterNumber
        {
            get { return _transmitterNumber; }
            set
            {
                if (value != _transmitterNumber && value.HasValue)
                {
                    ITransmitterReadOnly transmitter = HardwareManager.InstanceReadOnly.Transmitters.FindByFriendlyName(value.Value);
                    TransmitterAddress = transmitter != null ? transmitter.Address : (UInt64?)null;
                }
                _transmitterNumber = value;
            }
        }

        /// <summary>
        /// Energy (kcal) needs the player's sex, age, weight and maximum heart rate.
        /// </summary>
        public bool EnergyCalcSupported
        {
            get { return Sex != PlayerSex.NotDefined && Age > 0 && Weight > 0 && MaxHR > 0; }
        }

        /// <summary>
        /// The session's zones with their limits turned into this player's heart rates: a percent
        /// of the maximum heart rate, or of the anaerobic threshold for threshold zone sets; a
        /// MaxHR upper limit is open, a MinHR lower limit is 0.
        /// </summary>
        public SportZoneSnapCollection PlayerSportZoneSet(SportZoneSnapCollection sessionSportZones)
        {
            var playerZones = new SportZoneSnapCollection();
            if (sessionSportZones == null)
                return playerZones;

            playerZones.SportZoneType = sessionSportZones.SportZoneType;
            int reference = sessionSportZones.SportZoneType == SportZonesType.AnaerobicThreshold ? AnaerobicThreshold : MaxHR;
            foreach (SportZoneSnap zone in sessionSportZones)
            {
                playerZones.Add(new SportZoneSnap(zone.Name, zone.Color,
                    SportZoneValueType.Value, HeartRate(zone.UpperLimitType, zone.UpperLimit, reference, true),
                    SportZoneValueType.Value, HeartRate(zone.LowerLimitType, zone.LowerLimit, reference, false)));
            }
            return playerZones;
        }

        private int HeartRate(SportZoneValueType type, int value, int reference, bool upper)
        {
            switch (type)
            {
                case SportZoneValueType.Percent:
                    return (int)Math.Round(value * reference / 100.0);
                case SportZoneValueType.MaxHR:
                    return upper ? int.MaxValue : MaxHR;
                case SportZoneValueType.MinHR:
                    return upper ? MinHR : 0;
                case SportZoneValueType.UpperThreshold:
                case SportZoneValueType.LowerThreshold:
                    return AnaerobicThreshold;
                default:
                    return value;
            }
        }

        public override string ToString()
        {
            return string.Format("{0} (id={1}, tx={2})", PlayerName, Id, TransmitterNumber);
        }
    }

    public class OnlinePlayerCollection : List<IPlayer>, IPlayerCollection
    {
        public IPlayer FindByTXAddress(UInt64 txAddress)
        {
            return Find(player => player.TransmitterAddress == txAddress);
        }

        public IPlayer FindById(int playerId)
        {
            return Find(player => player.Id == playerId);
        }

        public bool Exists(IPlayer player)
        {
            return Contains(player);
        }
    }

    public class OnlinePlayerEventArgs : EventArgs
    {
        public OnlinePlayerEventArgs(OnlineExercise exercise)
        {
            Exercise = exercise;
        }

        public OnlineExercise Exercise { get; private set; }
    }

    /// <summary>
    /// The online session: its name, sport zones, the exercises of its players and its times.
    /// </summary>
    public class OnlineSession : IDisposable
    {
        public OnlineSession(string name, SportZoneSnapCollection sportZones, Dictionary<ulong, OnlineExercise> exercises)
        {
            Name = name;
            SportZones = sportZones;
            Exercises = exercises;
        }

        public string Name { get; private set; }
        public SportZoneSnapCollection SportZones { get; private set; }
        public Dictionary<ulong, OnlineExercise> Exercises { get; private set; }
        public DateTime TimeBegin { get; set; }
        public DateTime TimeEnd { get; set; }

        public void Dispose()
        {
            Exercises = null;
        }
    }

    /// <summary>
    /// What one exercise produced for the UI: its latest instant statistics.
    /// </summary>
    public class OnlineDataToUIEventsArgs : EventArgs
    {
        public OnlineDataToUIEventsArgs()
        {
            InstantStat = new ExerciseInstantStatistics();
        }

        public ExerciseInstantStatistics InstantStat { get; set; }
    }

    /// <summary>
    /// An exercise with the UI data gathered for it, oldest first.
    /// </summary>
    public class OnlineDataExerciseSortedPair
    {
        public OnlineDataExerciseSortedPair(OnlineExercise exercise)
        {
            Exercise = exercise;
            Data = new List<OnlineDataToUIEventsArgs>();
        }

        public OnlineExercise Exercise { get; private set; }
        public List<OnlineDataToUIEventsArgs> Data { get; private set; }
    }

    /// <summary>
    /// Gathers the UI data of the exercises between two UI updates; Data hands it over and starts
    /// a new gathering.
    /// </summary>
    public class OnlineDataToUIContainer
    {
        private readonly object _syncRoot = new object();
        private List<OnlineDataExerciseSortedPair> _pairs = new List<OnlineDataExerciseSortedPair>();

        public void Add(OnlineExercise exercise, OnlineDataToUIEventsArgs data)
        {
            if (exercise == null || data == null)
                return;
            lock (_syncRoot)
            {
                OnlineDataExerciseSortedPair pair = _pairs.Find(p => p.Exercise == exercise);
                if (pair == null)
                {
                    pair = new OnlineDataExerciseSortedPair(exercise);
                    _pairs.Add(pair);
                }
                pair.Data.Add(data);
            }
        }

        public void Clear()
        {
            lock (_syncRoot)
                _pairs = new List<OnlineDataExerciseSortedPair>();
        }

        public int Count
        {
            get { lock (_syncRoot) return _pairs.Sum(p => p.Data.Count); }
        }

        public List<OnlineDataExerciseSortedPair> Data
        {
            get
            {
                lock (_syncRoot)
                {
                    List<OnlineDataExerciseSortedPair> data = _pairs;
                    _pairs = new List<OnlineDataExerciseSortedPair>();
                    return data;
                }
            }
        }
    }

    public class OnlineDataToUIContainerEventArgs : EventArgs
    {
        public OnlineDataToUIContainerEventArgs(List<OnlineDataExerciseSortedPair> container)
        {
            Container = container;
        }

        public List<OnlineDataExerciseSortedPair> Container { get; private set; }
    }
}

namespace Renridor.CardioGX.Engine
{
    /// <summary>
    /// Raised by the exercise view when it has handed the online results over for upload.
    /// </summary>
    public class UploadEventArgs : EventArgs
    {
        public UploadEventArgs(bool sessionStopped)
        {
            Session_stopped = sessionStopped;
        }

        public bool Session_stopped { get; private set; }
    }
}
