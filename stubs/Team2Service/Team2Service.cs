// STAND-IN: the base-station driver service with simulated devices. The real driver talks to the
// club's radio base stations and the exercisers' heart-rate transmitters; none exist here, so this
// class answers the engine's inner-service calls for one simulated master base station and its
// transmitters, read from Team2Simulation.xml in the program's folder. While the engine receives
// online data, each transmitter plays its heart-rate series as RR intervals in 1/1024 s.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Xml.Serialization;
using Renridor.Team2.Communication.Interface;

namespace Renridor.Team2.Communication
{
    /// <summary>
    /// Both inner-service contracts on one endpoint (Mono serves one binding per address).
    /// </summary>
    [ServiceContract(CallbackContract = typeof(ITeam2InnerServiceCallback))]
    public interface ITeam2Service : ITeam2InnerService, ITeam2InnerServiceR
    {
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class Team2Service : ITeam2Service, IDisposable
    {
        const int TEAM_LIST_BASE_STATION = 0;
        const int TEAM_LIST_NOT_PRESENT = 2;
        const int TEAM_LIST_UNREGISTERED = 3;

        readonly object _sync = new object();
        readonly string _dataFile;
        readonly SimulatedBaseStation _station;
        readonly List<SimulatedTransmitter> _transmitters;
        readonly BlockingCollection<Action<ITeam2InnerServiceCallback>> _outbox = new BlockingCollection<Action<ITeam2InnerServiceCallback>>();
        ITeam2InnerServiceCallback _callback;
        BsSettings _settings;
        ulong[][] _teamList = { new ulong[0], new ulong[0] };
        ulong _address;
        bool _connected;
        DateTime _streamStart;
        Timer _stream;

        public Team2Service()
        {
            _dataFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Team2Simulation.xml");
            Team2Simulation data = Load();
            _station = data.BaseStation;
            _transmitters = data.Transmitters;
            _settings = new BsSettings
            {
                BS_Mode = BsMode.Master, Name = _station.Name, Nickname = _station.Name, SSID = _station.Ssid, Channel = _station.Channel,
                Master_ID = _station.SerialNumber, Team2version = 1, Wifi = true, Is_AP = true, Wifi_encryption = Wifi_encryption._WIFI_NONE,
            };
            var sender = new Thread(Deliver) { IsBackground = true, Name = "Team2Service callbacks" };
            sender.Start();
        }

        Team2Simulation Load()
        {
            using (var stream = File.OpenRead(_dataFile))
                return (Team2Simulation)new XmlSerializer(typeof(Team2Simulation)).Deserialize(stream);
        }

        /// <summary>
        /// Callbacks go out in order on one thread, after the call that caused them has returned.
        /// </summary>
        void Send(Action<ITeam2InnerServiceCallback> callback)
        {
            _outbox.Add(callback);
        }

        void Deliver()
        {
            foreach (Action<ITeam2InnerServiceCallback> callback in _outbox.GetConsumingEnumerable())
            {
                Thread.Sleep(10);
                ITeam2InnerServiceCallback target;
                lock (_sync)
                    target = _callback;
                if (target == null)
                    continue;
                try
                {
                    callback(target);
                }
                catch (Exception e)
                {
                    Console.WriteLine("Team2Service: callback failed: " + e.Message);
                }
            }
        }

        void KeepCallback()
        {
            OperationContext context = OperationContext.Current;
            if (context != null)
                lock (_sync)
                    _callback = context.GetCallbackChannel<ITeam2InnerServiceCallback>();
        }

        SimulatedTransmitter Transmitter(ulong address)
        {
            return _transmitters.FirstOrDefault(t => t.Address == address);
        }

        #region ITeam2InnerService

        public void InitTeam2Service(bool bluetooth, bool baseStation)
        {
            KeepCallback();
            Send(cb => cb.Team2InnerServiceResponse(true));
        }

        public void Find_BaseStations()
        {
            KeepCallback();
            var message = new BsFinderMessage
            {
                BS_Mode = _settings.BS_Mode, BS_ip = _station.Ip, BS_ip_broadcast = _station.Broadcast,
                BS_serialnumber = _station.SerialNumber, BS_sw_version = _station.SoftwareVersion,
            };
            Send(cb => cb.BaseStationsFinderResponse(new List<BsFinderMessage> { message }));
        }

        public void ApplyBasestationSettings()
        {
            ulong address = _address;
            Send(cb => cb.BasestationConnectionStatus(address, CommunicationState.Closed));
            Send(cb => cb.BasestationConnectionStatus(address, CommunicationState.Opened));
        }

        public void startOnlineDataReceiving()
        {
            KeepCallback();
            lock (_sync)
            {
                if (!_connected || _stream != null)
                    return;
                _streamStart = DateTime.Now;
                foreach (SimulatedTransmitter transmitter in _transmitters)
                {
                    transmitter.Played = TimeSpan.Zero;
                    ulong address = transmitter.Address, radio = _station.RadioAddresses[0];
                    Send(cb => cb.TXConnectionOpened(address, radio));
                }
                _stream = new Timer(Stream, null, 1000, 1000);
            }
        }

        /// <summary>
        /// Sends each transmitter's beats since the last packet: the beat times since the stream
        /// start and the RR intervals, both in 1/1024 s.
        /// </summary>
        void Stream(object state)
        {
            lock (_sync)
            {
                if (_stream == null)
                    return;
                TimeSpan elapsed = DateTime.Now - _streamStart;
                foreach (SimulatedTransmitter transmitter in _transmitters)
                {
                    var stamps = new List<int>();
                    var intervals = new List<int>();
                    while (true)
                    {
                        double rr = 60.0 / transmitter.HeartRateAt(transmitter.Played);
                        if (transmitter.Played.TotalSeconds + rr > elapsed.TotalSeconds)
                            break;
                        transmitter.Played += TimeSpan.FromSeconds(rr);
                        stamps.Add((int)Math.Round(transmitter.Played.TotalSeconds * 1024));
                        intervals.Add((int)Math.Round(rr * 1024));
                    }
                    if (stamps.Count == 0)
                        continue;
                    ulong address = transmitter.Address;
                    int[][] data = { stamps.ToArray(), intervals.ToArray() };
                    Send(cb => cb.OnlineData(address, 0, data[0].Length, data));
                }
            }
        }

        public void readBasestationAddresses(string serialNumber)
        {
            SendAddresses();
        }

        void SendAddresses()
        {
            var addresses = new BasestationAddress { serialNbr = _station.SerialNumber, macRadio_addresses = new List<ulong>(_station.RadioAddresses) };
            Send(cb => cb.BasestationAddressesResponse(new[] { addresses }));
        }

        public void ReadBasestationSettings()
        {
            BsSettings settings;
            lock (_sync)
                settings = _settings;
            Send(cb => cb.BaseStationCurrentSettingsResponse(settings));
        }

        public void sendBasestationStatus()
        {
            KeepCallback();
            if (!_connected)
                return;
            var status = new BasestationStatus
            {
                ConnectedTransmitters = new[] { _transmitters.Select(t => t.Address).ToArray(), _transmitters.Select(t => _station.RadioAddresses[0]).ToArray() },
                nbrOfConnections = _transmitters.Count,
                masterBatteryLeftPercent = _station.BatteryLeftPercent,
                masterLowBattery = _station.BatteryLeftPercent < 20,
            };
            Send(cb => cb.BasestationStatusResponse(status));
        }

        public void ReadBasestationTeamList()
        {
            ulong[][] teamList;
            lock (_sync)
                teamList = _teamList;
            Send(cb => cb.BasestationTeamList(1, teamList));
        }

        public void WriteBSSettings(BsSettings settings)
        {
            lock (_sync)
                _settings = settings;
            Send(cb => cb.BaseStationOKResponse("WRITE_SETTINGS"));
            Send(cb => cb.BaseStationCurrentSettingsResponse(settings));
        }

        public void WriteBasestationTeamList(int option, UInt64[][] teamList)
        {
            lock (_sync)
                _teamList = teamList;
            Send(cb => cb.BaseStationOKResponse("WRITE_BS_TEAM_LIST"));
        }

        public void RemoveAuthentication(UInt64 address) { }
        public void StartAuthentication() { }
        public void StopAuthentication() { }
        public void sendBluetoothDongleStatus() { }

        public void deleteAllFiles(UInt64 address)
        {
            TransmitterAnswer(address, "DELETE_FILES", t => Send(cb => cb.OKResponse(address, "DELETE_FILES")));
        }

        public void sendDoneToTransmitter(UInt64 address, int option) { }
        public void GetFile(UInt64 address, int option, int fileNumber, int length) { }
        public void GetFileHeader(UInt64 address, int option, int fileNumber) { }
        public void startFileReading(UInt64 address, int option, bool autoSend) { }
        public void readModuleInfo(UInt64 address) { }

        /// <summary>
        /// Answers a request for a transmitter, or an error when no such transmitter is in range.
        /// </summary>
        void TransmitterAnswer(UInt64 address, string request, Action<SimulatedTransmitter> answer)
        {
            SimulatedTransmitter transmitter = Transmitter(address);
            if (transmitter == null || !_connected)
                Send(cb => cb.ErrorResponse(address, request, 1));
            else
                lock (_sync)
                    answer(transmitter);
        }

        public void readMCUSettings(UInt64 address)
        {
            TransmitterAnswer(address, "READ_MCU_SETTINGS", t =>
            {
                var settings = new MCUSettings { datetime = DateTime.Now, friendlyname = t.FriendlyName, circularMemory = t.CircularMemory, samplingRate = t.SamplingRate, online = t.Online };
                Send(cb => cb.CurrentMCUSettingsResponse(address, settings));
            });
        }

        public void readTXStatus(UInt64 address)
        {
            TransmitterAnswer(address, "READ_TX_STATUS", t =>
            {
                var status = new TXStatus { batteryLeftPercent = t.BatteryLeftPercent, lowBattery = t.BatteryLeftPercent < 20, criticalBattery = t.BatteryLeftPercent < 5 };
                Send(cb => cb.TXStatusResponse(address, status));
            });
        }

        /// <summary>
        /// A transmitter's team list: row 0 the kind of each entry, row 1 its address; until written,
        /// every radio address of the base station as a base-station entry.
        /// </summary>
        public void readTransmitterTeamList(UInt64 address)
        {
            TransmitterAnswer(address, "READ_TX_TEAM_LIST", t =>
            {
                if (t.TeamList == null)
                    t.TeamList = _station.RadioAddresses.ToDictionary(radio => radio, radio => (ulong)TEAM_LIST_BASE_STATION);
                ulong[][] teamList = { t.TeamList.Values.ToArray(), t.TeamList.Keys.ToArray() };
                Send(cb => cb.TXTeamListResponse(address, teamList));
            });
        }

        public void sendRRHeader(UInt64 address)
        {
            TransmitterAnswer(address, "SEND_RR_HEADER", t =>
            {
                var header = new OnlineHeader { DateTime = _streamStart, TXid = address, User_id = (ulong)t.FriendlyName };
                Send(cb => cb.OnlineHeader(address, header));
            });
        }

        public void useFactoryDefaults(UInt64 address) { }

        public void showTransmitterIndication(UInt64 address, int type)
        {
            TransmitterAnswer(address, "SHOW_INDICATION", t => Send(cb => cb.OKResponse(address, "SHOW_INDICATION")));
        }

        public void writeMCUSettings(UInt64 address, int parameter, int friendlyName, DateTime dateTime, byte[] userId, int circularMemory, int samplingRate, bool online)
        {
            TransmitterAnswer(address, "WRITE_MCU_SETTINGS", t =>
            {
                t.FriendlyName = friendlyName;
                t.CircularMemory = circularMemory;
                t.SamplingRate = samplingRate;
                t.Online = online;
                Send(cb => cb.OKResponse(address, "WRITE_MCU_SETTINGS"));
            });
        }

        /// <summary>
        /// Not-present and unregistered entries are removed (address 0: all of them); any other
        /// kind is written for the address.
        /// </summary>
        public void editTransmitterTeamList(UInt64 address, int option, UInt64 allowedRadio)
        {
            TransmitterAnswer(address, "WRITE_TX_TEAM_LIST", t =>
            {
                if (t.TeamList == null)
                    t.TeamList = new Dictionary<ulong, ulong>();
                if (option == TEAM_LIST_NOT_PRESENT || option == TEAM_LIST_UNREGISTERED)
                {
                    if (allowedRadio == 0)
                        t.TeamList.Clear();
                    else
                        t.TeamList.Remove(allowedRadio);
                }
                else
                    t.TeamList[allowedRadio] = (ulong)option;
                Send(cb => cb.OKResponse(address, "WRITE_TX_TEAM_LIST"));
            });
        }

        #endregion

        #region ITeam2InnerServiceR

        public CommunicationState Start_basestation_client(string ipBaseStation, string ipBroadcast, UInt64 serialNumber, Team2Mode mode, out string errorMessage, out int errorCode)
        {
            if (!Available(serialNumber))
            {
                errorMessage = "Base station " + serialNumber + " does not answer";
                errorCode = 1;
                return CommunicationState.Closed;
            }
            ulong address = AddressConverter.To_ulong(ipBaseStation);
            lock (_sync)
            {
                _address = address;
                _connected = true;
            }
            errorMessage = null;
            errorCode = 0;
            Send(cb => cb.BasestationConnectionStatus(address, CommunicationState.Opened));
            SendAddresses();
            return CommunicationState.Opened;
        }

        public CommunicationState StopBaseStationClient()
        {
            lock (_sync)
            {
                if (_stream != null)
                    _stream.Dispose();
                _stream = null;
                if (_connected)
                    foreach (SimulatedTransmitter transmitter in _transmitters)
                    {
                        ulong address = transmitter.Address, radio = _station.RadioAddresses[0];
                        Send(cb => cb.TXConnectionClosed(address, radio));
                    }
                _connected = false;
            }
            return CommunicationState.Closed;
        }

        public CommunicationState StartBTServer(out UInt64 address, out string errorMessage, out int errorCode)
        {
            address = 0;
            errorMessage = "No Bluetooth dongle";
            errorCode = 1;
            return CommunicationState.Closed;
        }

        public CommunicationState StopBTServer(out string errorMessage, out int errorCode)
        {
            errorMessage = null;
            errorCode = 0;
            return CommunicationState.Closed;
        }

        public UInt64 searchBluetoothDongle()
        {
            return 0;
        }

        public bool basestationConnected(UInt64 address)
        {
            if (_connected)
            {
                ulong connected = _address;
                Send(cb => cb.BasestationConnectionStatus(connected, CommunicationState.Opened));
            }
            return _connected;
        }

        /// <summary>
        /// Whether the simulated station with that serial number answers; the data file's
        /// Available flag is read anew each time, so a run can switch the station off and on.
        /// </summary>
        public bool Basestation_available(string ipBroadcast, UInt64 serialNumber)
        {
            return Available(serialNumber);
        }

        bool Available(UInt64 serialNumber)
        {
            return Load().BaseStation.Available && serialNumber.ToString() == _station.SerialNumber;
        }

        #endregion

        public void Dispose()
        {
            StopBaseStationClient();
            _outbox.CompleteAdding();
        }
    }

    [XmlRoot("Team2Simulation")]
    public class Team2Simulation
    {
        public SimulatedBaseStation BaseStation { get; set; }

        [XmlElement("Transmitter")]
        public List<SimulatedTransmitter> Transmitters { get; set; }
    }

    public class SimulatedBaseStation
    {
        [XmlAttribute] public string SerialNumber { get; set; }
        [XmlAttribute] public string Ip { get; set; }
        [XmlAttribute] public string Broadcast { get; set; }
        [XmlAttribute] public string SoftwareVersion { get; set; }
        [XmlAttribute] public bool Available { get; set; }
        [XmlAttribute] public string Name { get; set; }
        [XmlAttribute] public string Ssid { get; set; }
        [XmlAttribute] public int Channel { get; set; }
        [XmlAttribute] public int BatteryLeftPercent { get; set; }

        [XmlElement("RadioAddress")]
        public List<ulong> RadioAddresses { get; set; }
    }

    public class SimulatedTransmitter
    {
        public SimulatedTransmitter()
        {
            CircularMemory = 1;
            SamplingRate = 1;
            Online = true;
            SecondsPerValue = 10;
        }

        [XmlAttribute] public ulong Address { get; set; }
        [XmlAttribute] public int FriendlyName { get; set; }
        [XmlAttribute] public int BatteryLeftPercent { get; set; }
        [XmlAttribute] public int SecondsPerValue { get; set; }
        [XmlAttribute] public string HeartRates { get; set; }
        [XmlIgnore] public int CircularMemory { get; set; }
        [XmlIgnore] public int SamplingRate { get; set; }
        [XmlIgnore] public bool Online { get; set; }
        [XmlIgnore] public TimeSpan Played { get; set; }
        [XmlIgnore] public Dictionary<ulong, ulong> TeamList { get; set; }

        /// <summary>
        /// The heart rate of the series at a time of the stream, the series played in a loop.
        /// </summary>
        public double HeartRateAt(TimeSpan time)
        {
            int[] series = HeartRates.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();
            return series[(int)(time.TotalSeconds / SecondsPerValue) % series.Length];
        }
    }
}
