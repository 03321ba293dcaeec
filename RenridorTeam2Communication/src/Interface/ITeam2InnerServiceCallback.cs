/*
 * Declares the messages the driver service pushes back to the engine over the duplex channel of
 * ITeam2InnerService; the engine implements this interface and passes it in when it opens that
 * channel. Each operation is one-way, so the service sends without waiting for the engine's
 * handler to finish, and an exception in a handler is not reported back to the service. The
 * messages cover station answers such as settings, status, team lists and finder results,
 * per-transmitter answers keyed by ulDeviceAddress, file and online data streams, and link events
 * for base stations, Bluetooth and transmitters.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace Renridor.Team2.Communication.Interface
{
    /// <summary>
    /// Answers and notifications from the base-station driver service to the engine.
    /// </summary>
    public interface ITeam2InnerServiceCallback
    {
        [OperationContract(IsOneWay = true)]
        void AcceptResponse(TX_DEVICE_INFO btDeviceInfo);

        [OperationContract(IsOneWay = true)]
        void AuthResponse(TX_DEVICE_INFO btDeviceInfo);

        /// <summary>
        /// Two messages carry BasestationAddress data, one as an array and one as a List; an
        /// implementation has to handle both.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void BasestationAddressesResponse(BasestationAddress[] basestations);

        [OperationContract(IsOneWay = true)]
        void BasestationsAddressesResponse(List<BasestationAddress> basestations_addresses);

        /// <summary>
        /// CommunicationState is the WCF enum running from Created through Opened to Closed or
        /// Faulted, the same type BluetoothConnectionStatus uses.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void BasestationConnectionStatus(ulong ulDeviceAddress, CommunicationState communicationState);

        [OperationContract(IsOneWay = true)]
        void BaseStationCurrentSettingsResponse(BsSettings bsSettings);

        /// <summary>
        /// Unlike ErrorResponse it has no device address, only the request name and an error code.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void BaseStationErrorResponse(string request, int errorCode);

        [OperationContract(IsOneWay = true)]
        void BaseStationsFinderResponse(List<BsFinderMessage> basestations_finder_message);

        [OperationContract(IsOneWay = true)]
        void BasestationInfo(string OSversion, string Team2version, string BluegigaTag);

        [OperationContract(IsOneWay = true)]
        void BaseStationOKResponse(string request);

        [OperationContract(IsOneWay = true)]
        void BasestationStatusResponse(BasestationStatus BSStatus);

        [OperationContract(IsOneWay = true)]
        void BasestationTeamList(int parameter, ulong[][] iData);

        [OperationContract(IsOneWay = true)]
        void BSClientResponse(bool success);

        [OperationContract(IsOneWay = true)]
        void CurrentMCUSettingsResponse(ulong ulDeviceAddress, MCUSettings settings);

        [OperationContract(IsOneWay = true)]
        void DiscardResponse(ulong ulDeviceAddress);

        [OperationContract(IsOneWay = true)]
        void DongleStatusResponse(DongleStatus dongleStatus);

        [OperationContract(IsOneWay = true)]
        void ErrorResponse(ulong ulDeviceAddress, string request, int errorCode);

        [OperationContract(IsOneWay = true)]
        void FileHeaderResponse(ulong ulDeviceAddress, bool bLast, FileHeader header);

        [OperationContract(IsOneWay = true)]
        void FileNotification(ulong ulDeviceAddress, int numberOfFiles);

        [OperationContract(IsOneWay = true)]
        void FileReadingProgress(ulong ulDeviceAddress, int bytesRead);

        /// <summary>
        /// A file arrives in packages, each with its number, the total count and the file header,
        /// so the receiver can collect iData until all packages are in.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void FileResponse(ulong ulDeviceAddress, int fileNumber, int packageNumber, int numberOfAllPackages, FileHeader header, int[] iData);

        [OperationContract(IsOneWay = true)]
        void FileUnpackErrorResponse(ulong ulDeviceAddress, int filenumber, int errorCode);

        [OperationContract(IsOneWay = true)]
        void Notification(ulong ulDeviceAddress);

        [OperationContract(IsOneWay = true)]
        void OKResponse(ulong ulDeviceAddress, string request);

        [OperationContract(IsOneWay = true)]
        void OnlineData(ulong ulDeviceAddress, int status, int iLength, int[][] iData);

        [OperationContract(IsOneWay = true)]
        void OnlineHeader(ulong ulDeviceAddress, OnlineHeader header);

        [OperationContract(IsOneWay = true)]
        void ReceiveResponse(ulong ulDeviceAddress, int messageid, int iLength, byte[] bData, bool bLast);

        [OperationContract(IsOneWay = true)]
        void Team2InnerServiceResponse(bool success);

        [OperationContract(IsOneWay = true)]
        void TimeSyncResponse(ulong macAddresses, DateTime timeInBS, int TimeStamp, DateTime BTTime);

        /// <summary>
        /// Both connection events carry the transmitter address and the radio address it uses, the
        /// same pair BasestationStatus holds in ConnectedTransmitters rows 0 and 1.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void TXConnectionClosed(ulong ulDeviceAddress, ulong ulRadioAddress);

        [OperationContract(IsOneWay = true)]
        void TXConnectionOpened(ulong ulDeviceAddress, ulong ulRadioAddress);

        [OperationContract(IsOneWay = true)]
        void TXStatusResponse(ulong ulDeviceAddress, TXStatus status);

        [OperationContract(IsOneWay = true)]
        void TXTeamListResponse(ulong ulDeviceAddress, ulong[][] TeamList);

        [OperationContract(IsOneWay = true)]
        void BluetoothConnectionStatus(ulong ulDeviceAddress, CommunicationState communicationState);
    }
}
