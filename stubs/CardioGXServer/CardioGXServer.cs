// STAND-IN: the club's CardioGX server (the reception side), which is not part of this repository.
// It serves ICardioGXService on net.tcp://localhost:51298/CardioGXService from the data file
// CardioGXServer.xml: today's sessions with their sport zones and advertisements, the exercisers,
// the hardware registrations and the common settings. It writes the running states and the
// finished sessions' results back into the file, and tells subscribed clients when the file changes.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Xml.Serialization;
using Renridor.CardioGX.Communication.DataContracts;
using Renridor.CardioGX.Communication.ServiceContracts;

namespace CardioGXServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class CardioGXService : ICardioGXService, IDisposable
    {
        public const string DefaultAddress = "net.tcp://localhost:51298/CardioGXService";

        readonly object _sync = new object();
        readonly string _dataFile;
        readonly List<ICardioGXClientCallback> _clients = new List<ICardioGXClientCallback>();
        readonly FileSystemWatcher _watcher;
        ServiceHost _host;
        DateTime _ownWrite = DateTime.MinValue;

        public CardioGXService(string dataFile)
        {
            _dataFile = Path.GetFullPath(dataFile);
            _watcher = new FileSystemWatcher(Path.GetDirectoryName(_dataFile), Path.GetFileName(_dataFile));
            _watcher.Changed += (sender, e) => DataFileChanged();
            _watcher.EnableRaisingEvents = true;
        }

        public void Open(string address)
        {
            var binding = new NetTcpBinding(SecurityMode.None, false) { MaxReceivedMessageSize = int.MaxValue, MaxBufferSize = int.MaxValue };
            binding.ReaderQuotas.MaxArrayLength = int.MaxValue;
            _host = new ServiceHost(this);
            _host.AddServiceEndpoint(typeof(ICardioGXService), binding, address);
            _host.Open();
        }

        public void Dispose()
        {
            _watcher.Dispose();
            if (_host != null)
                _host.Abort();
        }

        Club Load()
        {
            lock (_sync)
                using (var stream = File.OpenRead(_dataFile))
                    return (Club)new XmlSerializer(typeof(Club)).Deserialize(stream);
        }

        void Save(Club club)
        {
            lock (_sync)
            {
                _ownWrite = DateTime.Now;
                using (var stream = File.Create(_dataFile))
                    new XmlSerializer(typeof(Club)).Serialize(stream, club);
            }
        }

        /// <summary>
        /// Someone else edited the data file: the subscribed clients reload today's sessions.
        /// </summary>
        void DataFileChanged()
        {
            if (DateTime.Now - _ownWrite < TimeSpan.FromSeconds(2))
                return;
            Notify(client => client.OnSessionListChanged(DateTime.Today));
        }

        void Notify(Action<ICardioGXClientCallback> callback)
        {
            ICardioGXClientCallback[] clients;
            lock (_sync)
                clients = _clients.ToArray();
            foreach (ICardioGXClientCallback client in clients)
                ThreadPool.QueueUserWorkItem(state =>
                {
                    try { callback(client); }
                    catch (Exception) { lock (_sync) _clients.Remove(client); }
                });
        }

        #region ICardioGXService

        public string GetServerVersion()
        {
            return typeof(CardioGXService).Assembly.GetName().Version.ToString();
        }

        public HardwareSettings GetHardwareSettings()
        {
            Club club = Load();
            return new HardwareSettings
            {
                BaseStationSettings = club.BaseStations.Select(b => new BaseStationSettings
                {
                    SerialNumber = b.SerialNumber, Name = b.Name, NickName = b.NickName, EssId = b.EssId, Channel = b.Channel,
                    IsMaster = b.IsMaster, IsConfigured = b.IsConfigured, Addresses = b.Addresses.ToArray(),
                }).ToArray(),
                TransmitterSettings = club.Transmitters.Select(t => new TransmitterSettings { Address = t.Address, FriendlyName = t.FriendlyName }).ToArray(),
            };
        }

        public int[] GetSessionsIds(DateTime date)
        {
            return Load().SessionsOn(date).Select(s => s.Id).ToArray();
        }

        public SessionSettings[] GetSessions(DateTime date)
        {
            Club club = Load();
            return club.SessionsOn(date).Select(s => Settings(club, s, date)).ToArray();
        }

        public int[] GetParticipantsIds(int sessionId)
        {
            return Load().Session(sessionId).ParticipantIds;
        }

        public SessionSettings GetSessionSettings(int sessionId)
        {
            Club club = Load();
            return Settings(club, club.Session(sessionId), DateTime.Today);
        }

        public CommonSettings GetCommonSettings()
        {
            return new CommonSettings { Language = Load().Language };
        }

        public ExerciserSettings GetExerciserSettings(int sessionId, int exerciserId)
        {
            ServerExerciser e = Load().Exercisers.Single(x => x.Id == exerciserId);
            return new ExerciserSettings
            {
                ExerciserId = e.Id, Nickname = e.Nickname, TransmitterNumber = e.TransmitterNumber, Age = e.Age, Sex = e.Sex,
                Weight = e.Weight, Height = e.Height, MaxHR = e.MaxHR, AnaerobicThreshold = e.AnaerobicThreshold,
            };
        }

        /// <summary>
        /// Stores the session's results; a session with nothing to store, or one already finalized
        /// that day, is refused.
        /// </summary>
        public void FinalizeSession(int sessionId, FinishedSessionParameters finishedSession, ExerciseData[] exercisesData)
        {
            if (exercisesData == null || exercisesData.Length == 0)
                throw new FaultException("No exercise data for session " + sessionId);
            Club club = Load();
            if (club.Results.Any(r => r.SessionId == sessionId && r.SessionBegin.Date == finishedSession.BeginTime.Date))
                throw new FaultException("Session " + sessionId + " is already finalized");
            club.Session(sessionId).Running = false;
            foreach (ExerciseData data in exercisesData)
                club.Results.Add(new ServerResult
                {
                    SessionId = sessionId, SessionBegin = finishedSession.BeginTime, SessionEnd = finishedSession.EndTime,
                    ExerciserId = data.ExerciserId, TimeBegin = data.TimeBegin, TimeEnd = data.TimeEnd, Samples = data.Data == null ? 0 : data.Data.Length,
                    HRMin = data.Statistics.HRMin, HRAvg = data.Statistics.HRAvg, HRMax = data.Statistics.HRMax, KCal = data.Statistics.KCal,
                    TrainingLoad = data.Statistics.TrainingLoad, Feedback = data.Statistics.Feedback,
                    ZoneSeconds = string.Join(" ", (data.Statistics.TimeInSportZones ?? new TimeSpan[0]).Select(t => (int)t.TotalSeconds)),
                });
            Save(club);
        }

        public void SetSessionPreRunningStatus(int sessionId, bool isRunning)
        {
            Club club = Load();
            club.Session(sessionId).PreRunning = isRunning;
            Save(club);
        }

        public void SetSessionRunningStatus(int sessionId, bool isRunning)
        {
            Club club = Load();
            club.Session(sessionId).Running = isRunning;
            Save(club);
            Notify(client => client.OnSessionChanged(sessionId));
        }

        public bool Subscribe()
        {
            ICardioGXClientCallback client = OperationContext.Current.GetCallbackChannel<ICardioGXClientCallback>();
            lock (_sync)
                if (!_clients.Contains(client))
                    _clients.Add(client);
            return true;
        }

        public bool CanOperateWithHardware()
        {
            return true;
        }

        public bool Unsubscribe()
        {
            ICardioGXClientCallback client = OperationContext.Current.GetCallbackChannel<ICardioGXClientCallback>();
            lock (_sync)
                return _clients.Remove(client);
        }

        #endregion

        static SessionSettings Settings(Club club, ServerSession session, DateTime date)
        {
            ServerSessionType type = club.SessionTypes.Single(t => t.Name == session.Type);
            ServerExerciser instructor = club.Exercisers.FirstOrDefault(e => e.Id == session.InstructorId);
            return new SessionSettings
            {
                SessionId = session.Id, Name = session.Name, BeginTime = date.Date + session.Time.TimeOfDay,
                Duration = TimeSpan.FromMinutes(session.Minutes), SessionTypeName = type.Name, SportZonesType = type.ZonesType,
                InstructorId = session.InstructorId, InstructorName = instructor == null ? "" : instructor.Nickname,
                MotivationKCalEnabled = type.MotivationKCalEnabled, MotivationKCalValue = type.MotivationKCalValue,
                MotivationSameZoneEnabled = type.MotivationSameZoneEnabled, MotivationSameZoneValue = type.MotivationSameZoneValue,
                Advertisements = type.Advertisements.Select(a => new AdvertisementData { Name = a.Name, Image = a.Image }).ToArray(),
                SportZones = type.Zones.Select(z => new SportZoneData
                {
                    Name = z.Name, Color = ColorTranslator.FromHtml(z.Color), UpperLimit = z.Upper, UpperLimitType = z.UpperType,
                    LowerLimit = z.Lower, LowerLimitType = z.LowerType,
                }).ToArray(),
            };
        }

        static void Main(string[] args)
        {
            string dataFile = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CardioGXServer.xml");
            using (var service = new CardioGXService(dataFile))
            {
                service.Open(DefaultAddress);
                Console.WriteLine("CardioGX server stand-in on " + DefaultAddress + ", data " + dataFile);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }

    [XmlRoot("Club")]
    public class Club
    {
        [XmlAttribute] public string Language { get; set; }
        [XmlElement("BaseStation")] public List<ServerBaseStation> BaseStations { get; set; }
        [XmlElement("Transmitter")] public List<ServerTransmitter> Transmitters { get; set; }
        [XmlElement("Exerciser")] public List<ServerExerciser> Exercisers { get; set; }
        [XmlElement("SessionType")] public List<ServerSessionType> SessionTypes { get; set; }
        [XmlElement("Session")] public List<ServerSession> Sessions { get; set; }
        [XmlElement("Result")] public List<ServerResult> Results { get; set; }

        public IEnumerable<ServerSession> SessionsOn(DateTime date)
        {
            return Sessions.Where(s => s.Daily || s.Time.Date == date.Date);
        }

        public ServerSession Session(int id)
        {
            return Sessions.Single(s => s.Id == id);
        }
    }

    public class ServerBaseStation
    {
        [XmlAttribute] public string SerialNumber { get; set; }
        [XmlAttribute] public string Name { get; set; }
        [XmlAttribute] public string NickName { get; set; }
        [XmlAttribute] public string EssId { get; set; }
        [XmlAttribute] public int Channel { get; set; }
        [XmlAttribute] public bool IsMaster { get; set; }
        [XmlAttribute] public bool IsConfigured { get; set; }
        [XmlElement("Address")] public List<ulong> Addresses { get; set; }
    }

    public class ServerTransmitter
    {
        [XmlAttribute] public ulong Address { get; set; }
        [XmlAttribute] public int FriendlyName { get; set; }
    }

    public class ServerExerciser
    {
        [XmlAttribute] public int Id { get; set; }
        [XmlAttribute] public string Nickname { get; set; }
        [XmlAttribute] public int TransmitterNumber { get; set; }
        [XmlAttribute] public int Age { get; set; }
        [XmlAttribute] public PlayerSex Sex { get; set; }
        [XmlAttribute] public double Weight { get; set; }
        [XmlAttribute] public double Height { get; set; }
        [XmlAttribute] public int MaxHR { get; set; }
        [XmlAttribute] public int AnaerobicThreshold { get; set; }
    }

    public class ServerSessionType
    {
        [XmlAttribute] public string Name { get; set; }
        [XmlAttribute] public SportZonesType ZonesType { get; set; }
        [XmlAttribute] public bool MotivationKCalEnabled { get; set; }
        [XmlAttribute] public int MotivationKCalValue { get; set; }
        [XmlAttribute] public bool MotivationSameZoneEnabled { get; set; }
        [XmlAttribute] public int MotivationSameZoneValue { get; set; }
        [XmlElement("Zone")] public List<ServerZone> Zones { get; set; }
        [XmlElement("Advertisement")] public List<ServerAdvertisement> Advertisements { get; set; }
    }

    public class ServerAdvertisement
    {
        [XmlAttribute] public string Name { get; set; }
        [XmlAttribute] public byte[] Image { get; set; }
    }

    public class ServerZone
    {
        [XmlAttribute] public string Name { get; set; }
        [XmlAttribute] public string Color { get; set; }
        [XmlAttribute] public int Upper { get; set; }
        [XmlAttribute] public SportZoneValueType UpperType { get; set; }
        [XmlAttribute] public int Lower { get; set; }
        [XmlAttribute] public SportZoneValueType LowerType { get; set; }
    }

    public class ServerSession
    {
        [XmlAttribute] public int Id { get; set; }
        [XmlAttribute] public string Name { get; set; }
        [XmlAttribute] public string Type { get; set; }
        [XmlAttribute] public bool Daily { get; set; }
        [XmlAttribute] public DateTime Time { get; set; }
        [XmlAttribute] public int Minutes { get; set; }
        [XmlAttribute] public int InstructorId { get; set; }
        [XmlAttribute] public string Participants { get; set; }
        [XmlAttribute] public bool PreRunning { get; set; }
        [XmlAttribute] public bool Running { get; set; }

        [XmlIgnore]
        public int[] ParticipantIds
        {
            get { return (Participants ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray(); }
        }
    }

    public class ServerResult
    {
        [XmlAttribute] public int SessionId { get; set; }
        [XmlAttribute] public DateTime SessionBegin { get; set; }
        [XmlAttribute] public DateTime SessionEnd { get; set; }
        [XmlAttribute] public int ExerciserId { get; set; }
        [XmlAttribute] public DateTime TimeBegin { get; set; }
        [XmlAttribute] public DateTime TimeEnd { get; set; }
        [XmlAttribute] public int Samples { get; set; }
        [XmlAttribute] public int HRMin { get; set; }
        [XmlAttribute] public int HRAvg { get; set; }
        [XmlAttribute] public int HRMax { get; set; }
        [XmlAttribute] public int KCal { get; set; }
        [XmlAttribute] public int TrainingLoad { get; set; }
        [XmlAttribute] public int Feedback { get; set; }
        [XmlAttribute] public string ZoneSeconds { get; set; }
    }
}
