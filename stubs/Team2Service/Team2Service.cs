// STAND-IN: the base-station driver service. The real driver talks to the radio base stations
// and the heart-rate transmitters; none exist here, so this class takes its place behind the
// engine's inner-service contracts.
using System;
using System.ServiceModel;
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
    public class Team2Service : ITeam2Service
    {
        public void InitTeam2Service(bool bluetooth, bool baseStation) { }
        public void Find_BaseStations() { }
        public void ApplyBasestationSettings() { }
        public void startOnlineDataReceiving() { }
        public void readBasestationAddresses(string serialNumber) { }
        public void ReadBasestationSettings() { }
        public void sendBasestationStatus() { }
        public void ReadBasestationTeamList() { }
        public void WriteBSSettings(BsSettings settings) { }
        public void WriteBasestationTeamList(int option, UInt64[][] teamList) { }
        public void RemoveAuthentication(UInt64 address) { }
        public void StartAuthentication() { }
        public void StopAuthentication() { }
        public void sendBluetoothDongleStatus() { }
        public void deleteAllFiles(UInt64 address) { }
        public void sendDoneToTransmitter(UInt64 address, int option) { }
        public void GetFile(UInt64 address, int option, int fileNumber, int length) { }
        public void GetFileHeader(UInt64 address, int option, int fileNumber) { }
        public void startFileReading(UInt64 address, int option, bool autoSend) { }
        public void readModuleInfo(UInt64 address) { }
        public void readMCUSettings(UInt64 address) { }
        public void readTXStatus(UInt64 address) { }
        public void readTransmitterTeamList(UInt64 address) { }
        public void sendRRHeader(UInt64 address) { }
        public void useFactoryDefaults(UInt64 address) { }
        public void showTransmitterIndication(UInt64 address, int type) { }
        public void writeMCUSettings(UInt64 address, int parameter, int friendlyName, DateTime dateTime, byte[] userId, int circularMemory, int samplingRate, bool online) { }
        public void editTransmitterTeamList(UInt64 address, int option, UInt64 allowedRadio) { }

        public CommunicationState Start_basestation_client(string ipBaseStation, string ipBroadcast, UInt64 serialNumber, Team2Mode mode, out string errorMessage, out int errorCode)
        {
            errorMessage = "No base station";
            errorCode = 1;
            return CommunicationState.Closed;
        }

        public CommunicationState StopBaseStationClient() { return CommunicationState.Closed; }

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

        public UInt64 searchBluetoothDongle() { return 0; }
        public bool basestationConnected(UInt64 address) { return false; }
        public bool Basestation_available(string ipBroadcast, UInt64 serialNumber) { return false; }
    }
}
