/*
 * Declares the two WCF contracts through which the engine drives the driver service.
 * ITeam2InnerService is a duplex contract, so a client must supply an ITeam2InnerServiceCallback
 * implementation when it opens the channel, and the results of its commands arrive there rather
 * than as return values. ITeam2InnerServiceR is a plain request-reply contract whose calls block
 * until the service answers with a value or a CommunicationState plus out error details.
 */
using System;
using System.ServiceModel;

namespace Renridor.Team2.Communication.Interface
{
    /// <summary>
    /// Requests from the engine to the base-station driver service. Every operation is one-way:
    /// the answers come back through ITeam2InnerServiceCallback.
    /// </summary>
    [ServiceContract(CallbackContract = typeof(ITeam2InnerServiceCallback))]
    public interface ITeam2InnerService
    {
        /// <summary>
        /// WCF requires one-way operations to return void; the call returns once the message is
        /// handed to the channel, so the caller gets no result and no service fault from it.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void InitTeam2Service(bool bluetooth, bool baseStation);

        [OperationContract(IsOneWay = true)]
        void Find_BaseStations();

        [OperationContract(IsOneWay = true)]
        void ApplyBasestationSettings();

        [OperationContract(IsOneWay = true)]
        void startOnlineDataReceiving();

        [OperationContract(IsOneWay = true)]
        void readBasestationAddresses(string serialNumber);

        [OperationContract(IsOneWay = true)]
        void ReadBasestationSettings();

        [OperationContract(IsOneWay = true)]
        void sendBasestationStatus();

        [OperationContract(IsOneWay = true)]
        void ReadBasestationTeamList();

        /// <summary>
        /// Takes the same BsSettings type that BaseStationCurrentSettingsResponse delivers in the
        /// callback.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void WriteBSSettings(BsSettings settings);

        /// <summary>
        /// teamList has the same ulong[][] shape, with an int alongside, that BasestationTeamList
        /// delivers in the callback.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void WriteBasestationTeamList(int option, UInt64[][] teamList);

        [OperationContract(IsOneWay = true)]
        void RemoveAuthentication(UInt64 address);

        [OperationContract(IsOneWay = true)]
        void StartAuthentication();

        [OperationContract(IsOneWay = true)]
        void StopAuthentication();

        [OperationContract(IsOneWay = true)]
        void sendBluetoothDongleStatus();

        [OperationContract(IsOneWay = true)]
        void deleteAllFiles(UInt64 address);

        [OperationContract(IsOneWay = true)]
        void sendDoneToTransmitter(UInt64 address, int option);

        [OperationContract(IsOneWay = true)]
        void GetFile(UInt64 address, int option, int fileNumber, int length);

        [OperationContract(IsOneWay = true)]
        void GetFileHeader(UInt64 address, int option, int fileNumber);

        [OperationContract(IsOneWay = true)]
        void startFileReading(UInt64 address, int option, bool autoSend);

        [OperationContract(IsOneWay = true)]
        void readModuleInfo(UInt64 address);

        [OperationContract(IsOneWay = true)]
        void readMCUSettings(UInt64 address);

        [OperationContract(IsOneWay = true)]
        void readTXStatus(UInt64 address);

        [OperationContract(IsOneWay = true)]
        void readTransmitterTeamList(UInt64 address);

        [OperationContract(IsOneWay = true)]
        void sendRRHeader(UInt64 address);

        [OperationContract(IsOneWay = true)]
        void useFactoryDefaults(UInt64 address);

        [OperationContract(IsOneWay = true)]
        void showTransmitterIndication(UInt64 address, int type);

        /// <summary>
        /// Sends the transmitter settings as separate values: dateTime, friendlyName,
        /// circularMemory, samplingRate and online match the MCUSettings fields of
        /// CurrentMCUSettingsResponse, while parameter and userId have no MCUSettings counterpart.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void writeMCUSettings(UInt64 address, int parameter, int friendlyName, DateTime dateTime, byte[] userId, int circularMemory, int samplingRate, bool online);

        [OperationContract(IsOneWay = true)]
        void editTransmitterTeamList(UInt64 address, int option, UInt64 allowedRadio);
    }

    /// <summary>
    /// Requests whose answer the engine waits for.
    /// </summary>
    [ServiceContract]
    public interface ITeam2InnerServiceR
    {
        /// <summary>
        /// The reply carries errorMessage and errorCode as out values next to the returned
        /// CommunicationState, and the caller is blocked until that reply arrives.
        /// </summary>
        [OperationContract]
        System.ServiceModel.CommunicationState Start_basestation_client(string ipBaseStation, string ipBroadcast, UInt64 serialNumber, Team2Mode mode, out string errorMessage, out int errorCode);

        [OperationContract]
        System.ServiceModel.CommunicationState StopBaseStationClient();

        [OperationContract]
        System.ServiceModel.CommunicationState StartBTServer(out UInt64 address, out string errorMessage, out int errorCode);

        [OperationContract]
        System.ServiceModel.CommunicationState StopBTServer(out string errorMessage, out int errorCode);

        /// <summary>
        /// Returns its answer directly, unlike the one-way commands, whose answers arrive later on
        /// the callback.
        /// </summary>
        [OperationContract]
        UInt64 searchBluetoothDongle();

        [OperationContract]
        bool basestationConnected(UInt64 address);

        /// <summary>
        /// Takes the same ipBroadcast and serialNumber pair that Start_basestation_client takes.
        /// </summary>
        [OperationContract]
        bool Basestation_available(string ipBroadcast, UInt64 serialNumber);
    }
}
