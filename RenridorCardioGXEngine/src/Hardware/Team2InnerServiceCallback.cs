/*
 * Receives callbacks from the Team2 inner service and hands each one to the hardware manager as
 * queued work rather than acting on it here. Nearly every method writes one "SERVICE CALLBACK"
 * line to LogWriter and then enqueues a Task on Manager.Queue. That Task has a TaskType naming the
 * callback and an object[] holding the callback arguments in a fixed order. TimeSyncResponse only
 * logs, and OnlineData only enqueues. The one IHardwareManager passed to the constructor is the
 * only state, and every callback shares it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;

using Renridor.CardioGX.Engine.Diagnostics;
using Renridor.CardioGX.Utilities;
using Renridor.Team2.Communication;
using Renridor.Team2.Communication.Interface;

namespace Renridor.CardioGX.Engine.Hardware
{
    /// <summary>
    /// InstanceContextMode.Single makes WCF route every callback to this one object, so the manager
    /// reference below is shared by all incoming calls; no method keeps per-call state in fields.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    internal class Team2InnerServiceCallback : ITeam2InnerServiceCallback
    {
        #region Properties 
        /// <summary>
        /// Assigned only by the constructor and never changed. Every callback goes through it to
        /// reach Queue, so a null manager makes the first callback throw a NullReferenceException.
        /// </summary>
        private IHardwareManager _manager;
        private IHardwareManager Manager
        {
            // Read-only access; callbacks use Manager rather than the field, and nothing here can
            // swap the manager after construction.
            get { return _manager; }
        }
        #endregion

        #region Constructor

        /// <param name="manager"></param>
        internal Team2InnerServiceCallback(IHardwareManager manager)
        {
            // Only stores the reference; nothing reaches the queue until the service calls back.
            _manager = manager;
        }
        #endregion

        #region ITeam2InnerServiceCallback Members

        /// <summary>
        /// Manager
        /// Handles ServiceCallback TX_DEVICE_ACCEPTED;
        /// If success, confirms accept and initiates DongleAuthentication 
        /// </summary>
        /// <param name="btDeviceInfo">
        /// resultCode: 28001 TX_DEVICE_ACCEPTED, if device is accepted.
        /// countCode: 0 if poll fails.
        /// </param>
        public void AcceptResponse(TX_DEVICE_INFO btDeviceInfo)
        {
            LogWriter.AddMessage("SERVICE CALLBACK: AcceptResponse");

            // The device info struct is passed unchanged as the single payload element at index 0.
            // Nothing here inspects its result code, so any check happens wherever
            // DongleAcceptCallback is processed.
            Manager.Queue.Enqueue(new Task(null, TaskType.DongleAcceptCallback, new object[] { btDeviceInfo }));
        }

        /// <summary>
        /// Manager
        /// DLL v1.1 returns struct.
        /// Authentication failed handling is handled by underlying DLL.
        /// Authentication succeeded handling handles change of console state from DongleAuth to TxAuth.
        /// CardioGX v1.0 does not yet provide authentication in itself.
        /// </summary>
        /// <param name="btDeviceInfo"></param>
        public void AuthResponse(TX_DEVICE_INFO btDeviceInfo)
        {
            LogWriter.AddMessage("SERVICE CALLBACK: AuthResponse");
            // Same shape as AcceptResponse but tagged DongleDoAuthenticationCallback. The struct
            // is not examined, so success and failure replies both reach the queue.
            Manager.Queue.Enqueue(new Task(null, TaskType.DongleDoAuthenticationCallback, new object[] { btDeviceInfo }));
        }

        /// <summary>
        /// Handler not implemented
        /// NonSpec
        /// </summary>
        /// <param name="basestations"></param>
        public void BasestationAddressesResponse(BasestationAddress[] basestations)
        {
            // Builds one multi-line log entry. A header line gives the array length; then each
            // basestation gets a 1-based numbered line with its serial number, followed by one
            // tab-indented line per radio address. A null array throws at Length before anything
            // is logged or queued.
            string text = "SERVICE CALLBACK: BasestationAddressesResponse, Length=" + basestations.Length + Environment.NewLine;
            for (int basestationIndex = 0; basestationIndex < basestations.Length; basestationIndex++)
            {
                text += string.Format("Basestation {0}, SN={1}:" + Environment.NewLine, (basestationIndex + 1).ToString(), basestations[basestationIndex].serialNbr);
                foreach (ulong address in basestations[basestationIndex].macRadio_addresses)
                {
                    // Each address is printed in decimal and then in hex, so 255 appears as
                    // "Address: 255 (FF)".
                    text += string.Format("\tAddress: {0} ({1})" + Environment.NewLine, address.ToString(), address.ToString("X"));
                }
            }
            LogWriter.AddMessage(text);

            // Enqueued only after the log entry, with the array itself as the one payload element.
            Manager.Queue.Enqueue(new Task(null, TaskType.BaseStationGetAddressesCallback, new object[] { basestations }));
        }

        /// <summary>
        /// Handler not implemented
        /// NonSpec
        /// </summary>
        /// <param name="basestations_addresses"></param>
        public void BasestationsAddressesResponse(List<BasestationAddress> basestations_addresses)
        {
            // The header reuses the BasestationAddressesResponse wording. Entries from the array
            // and list overloads therefore look alike apart from "Count:" in place of "Length=".
            string text = string.Format("SERVICE CALLBACK: BasestationAddressesResponse Count: {0}" + Environment.NewLine
                    , basestations_addresses.Count.ToString());

            for (int i = 0; i < basestations_addresses.Count; i++)
            {
                // Numbering is 1-based, so with two basestations the lines read "Basestation 1,
                // ..." and "Basestation 2, ...".
                text += string.Format("Basestation {0}, SN={1}:" + Environment.NewLine, (i + 1).ToString(), basestations_addresses[i].serialNbr);

                foreach (ulong address in basestations_addresses[i].macRadio_addresses)
                {
                    text += string.Format("\tAddress: {0} ({1})" + Environment.NewLine, address.ToString(), address.ToString("X"));
                }
            }
            LogWriter.AddMessage(text);

            // ToArray turns the list into the same BasestationAddress[] payload the array overload
            // queues. The BaseStationGetAddressesCallback consumer can then cast index 0 to one
            // type whichever overload fired.
            Manager.Queue.Enqueue(new Task(null, TaskType.BaseStationGetAddressesCallback, new object[] { basestations_addresses.ToArray() }));
        }

        /// <summary>
        /// System.ServiceModel.ICommunicationObject callback. DLL v1.5.
        /// </summary>
        /// <param name="ulDeviceAddress"></param>
        /// <param name="communicationState"></param>
        public void BasestationConnectionStatus(ulong ulDeviceAddress, CommunicationState communicationState)
        {
            // The address is logged three ways: decimal, hex, and the form returned by
            // AddressConverter.To_ip_address, followed by the state name.
            LogWriter.AddMessage(string.Format("SERVICE CALLBACK: BasestationConnectionStatus:" + Environment.NewLine
                + " Address {0} ({1}, {2})\n CommunicationState {3}"
                , ulDeviceAddress.ToString(), ulDeviceAddress.ToString("X"), AddressConverter.To_ip_address(ulDeviceAddress), communicationState.ToString()));

            // Payload order is address, then state; the consumer reads both by position.
            Manager.Queue.Enqueue(new Task(null, TaskType.BaseStationConnectionStatusCallback, new object[] { ulDeviceAddress, communicationState }));
        }

        /// <summary>
        /// DLL v1.1
        /// </summary>
        /// <param name="bsSettings"></param>
        public void BaseStationCurrentSettingsResponse(BsSettings bsSettings) 
        {
            // Placeholders run from 0 to 24 and exactly 25 arguments follow in the same order.
            // Adding or removing a settings field means changing both sides; an index with no
            // matching argument makes string.Format throw FormatException.
            LogWriter.AddMessage(string.Format("SERVICE CALLBACK: BaseStationCurrentSettingsResponse:" + Environment.NewLine
                + "\tArea_code {0}\n\tBS_Mode {1}\n\tChannel {2}\n\tEthernet_gateway {3}\n\tEthernet_netmask {4}\n\tEthernet_static_IP {5}"
                + "\n\tFactorySettings {6}\n\tIs_AP {7}\n\tIs_DHCP_client_LAN {8}\n\tIs_DHCP_client_Wifi {9}\n\tIs_DHCP_server_LAN {10}"
                + "\n\tIs_DHCP_server_Wifi {11}\n\tIs_Static_IP_LAN {12}\n\tIs_Static_IP_Wifi {13}\n\tIs_Wifi_client {14}\n\tMaster_ID {15}"
                + "\n\tName {16}\n\tNickname {17}\n\tSSID {18}\n\tTeam2version {19}\n\tWifi {20}\n\tWifi_client_gateway {21}\n\tWifi_client_netmask {22}"
                + "\n\tWifi_client_static_IP {23}\n\tWifi_encryption {24}\n"
                , bsSettings.Area_code.ToString(), bsSettings.BS_Mode.ToString(), bsSettings.Channel.ToString(), bsSettings.Ethernet_gateway, bsSettings.Ethernet_netmask, bsSettings.Ethernet_static_IP
                , bsSettings.FactorySettings.ToString(), bsSettings.Is_AP.ToString(), bsSettings.Is_DHCP_client_LAN.ToString(), bsSettings.Is_DHCP_client_Wifi.ToString(), bsSettings.Is_DHCP_server_LAN.ToString()
                , bsSettings.Is_DHCP_server_Wifi.ToString(), bsSettings.Is_Static_IP_LAN.ToString(), bsSettings.Is_Static_IP_Wifi.ToString(), bsSettings.Is_Wifi_client.ToString(), bsSettings.Master_ID
                , bsSettings.Name, bsSettings.Nickname, bsSettings.SSID, bsSettings.Team2version, bsSettings.Wifi.ToString(), bsSettings.Wifi_client_gateway, bsSettings.Wifi_client_netmask
                , bsSettings.Wifi_client_static_IP, bsSettings.Wifi_encryption.ToString()));

            // The BsSettings value itself is queued, not the formatted text; the log entry serves
            // diagnostics only.
            Manager.Queue.Enqueue(new Task(null, TaskType.BaseStationGetSettingsCallback, new object[] { bsSettings }));
        }

        /// <summary>
        /// DLL v1.0
        /// </summary>
        /// <param name="request"></param>
        /// <param name="errorCode"></param>
        public void BaseStationErrorResponse(string request, int errorCode)
        {
            // The request name and the numeric code are logged as received; no code value is
            // interpreted here.
            LogWriter.AddMessage(string.Format("SERVICE CALLBACK: BaseStationErrorResponse: \nRequest {0}\nError code {1}"
                , request, errorCode));

            // Payload order is the request string, then the int error code.
            Manager.Queue.Enqueue(new Task(null, TaskType.BaseStationErrorCallback, new object[] { request, errorCode }));
        }

        /// <summary>
        /// DLL v1.1
        /// </summary>
        /// <param name="basestations_finder_message"></param>
        public void BaseStationsFinderResponse(List<BsFinderMessage> basestations_finder_message)
        {
            // The entry starts with the message count, then gives each finder message its own line
            // through its ToString(1, "; ", string.Empty) overload.
            string text = "SERVICE CALLBACK: BaseStationsFinderResponse";
            text += string.Format(", Count: {0}", basestations_finder_message.Count);

            foreach (BsFinderMessage bs in basestations_finder_message)
            {
                text += Environment.NewLine + bs.ToString(1, "; ", string.Empty);
            }
            LogWriter.AddMessage(text);

            // Unlike BasestationsAddressesResponse, the List itself is queued, not an array. The
            // FindBaseStationsCallback consumer must therefore expect List<BsFinderMessage> at
            // index 0.
            Manager.Queue.Enqueue(new Task(null, TaskType.FindBaseStationsCallback, new object[] { basestations_finder_message }));
        }

        /// <summary>
        /// Renridor.Team2.Communication.Interface.ITeam2InnerServiceCallback interface method
        /// Handler not implemented
        /// NonSpec
        /// </summary>
        /// <param name="OSversion"></param>
        /// <param name="Team2version"></param>
        /// <param name="BluegigaTag"></param>
        public void BasestationInfo(string OSversion, string Team2version, string BluegigaTag)
        {
            LogWriter.AddMessage(string.Format("SERVICE CALLBACK: BasestationInfo\n OSVersion {0}\n Team2version {1}\n BluegigaTag {2}", OSversion, Team2version, BluegigaTag));

            // The three strings are queued in parameter order: OS version, Team2 version, then the
            // tag.
            Manager.Queue.Enqueue(new Task(null, TaskType.BaseStationInfoCallback, new object[] { OSversion, Team2version, BluegigaTag }));
        }

        /// <summary>
        /// Handler not implemented
        /// NonSpec
        /// </summary>
        /// <param name="request"></param>
        public void BaseStationOKResponse(string request)
        {
            LogWriter.AddMessage(string.Format("SERVICE CALLBACK: BaseStationOKResponse \n Request {0}", request));

            // Unlike BaseStationErrorResponse, only the request name is carried, with no code.
            Manager.Queue.Enqueue(new Task(null, TaskType.BaseStationOkCallback, new object[] { request }));
        }

        /// <summary>
        /// AdvancedUnit
        /// Internal status of basestation.
        /// </summary>
        /// <param name="BSStatus"></param>
        public void BasestationStatusResponse(BasestationStatus BSStatus)
        {
            string text = string.Format("SERVICE CALLBACK: BasestationStatusResponse \n");
            // The status object formats itself over several lines, using Environment.NewLine as
            // the separator.
            text += BSStatus.ToString(1, Environment.NewLine, string.Empty);
            LogWriter.AddMessage(text);

            // BaseStationGetStatusCallback is also used by DongleStatusResponse, which converts
            // dongle data into a BasestationStatus. One consumer therefore handles status from
            // either source.
            Manager.Queue.Enqueue(new Task(null, TaskType.BaseStationGetStatusCallback, new object[] { BSStatus }));
        }

        /// <summary>
        /// Handler not implemented
        /// NonSpec
        /// </summary>
        /// <param name="parameter"></param>
        /// <param name="iData"></param>
        public void BasestationTeamList(int parameter, ulong[][] iData)
        {
            string text = "SERVICE CALLBACK: BasestationTeamList";
            // The entry records the option value and the number of rows before any row is read.
            text += string.Format("; option={0}; Length={1}", parameter, iData.Length);
            // Row lengths are read only when the row exists, so an empty outer array logs just
            // "Length=0".
            if (iData.Length> 0)
                text += string.Format("; [0]={0}", iData[0].Length);
            if (iData.Length > 1)
            {
                text += string.Format("; [1]={0}\n", iData[1].Length);
                // Rows 0 and 1 are paired by index: entry i of row 1 is printed as an address and
                // entry i of row 0 as its parameter, so row 0 must be at least as long as row 1.
                // For iData = {{1, 2}, {10, 11}} this prints "parameter=1; address=10 (A)" and
                // "parameter=2; address=11 (B)".
                for (int i = 0; i < iData[1].Length; i++)
                {
                    text += string.Format("\tparameter={0}; address={1} ({2})\n", iData[0][i].ToString(), iData[1][i].ToString(), iData[1][i].ToString("X"));
                }
            }
            LogWriter.AddMessage(text);

            // The jagged array is queued as received, together with the option value; the log loop
            // only reads it.
            Manager.Queue.Enqueue(new Task(null, TaskType.BaseStationGetTeamListCallback, new object[] { parameter, iData }));
        }

        /// <summary>
        /// Handler not implemented
        /// NonSpec
        /// </summary>
        /// <param name="success"></param>
        public void BSClientResponse(bool success)
        {
            LogWriter.AddMessage("SERVICE CALLBACK: BSClientResponse: success=" + success);

            // The success flag is the only payload element.
            Manager.Queue.Enqueue(new Task(null, TaskType.BaseStationClientCallback, new object[] { success }));
        }

        /// <summary>
        /// Handler not implemented
        /// NonSpec
        /// </summary>
        /// <param name="ulDeviceAddress"></param>
        /// <param name="settings"></param>
        public void CurrentMCUSettingsResponse(ulong ulDeviceAddress, MCUSettings settings)
        {
            // Logs the device address in decimal and hex, then datetime and friendlyname, then the
            // settings' own ToString(1, "; ") output.
            string text = "SERVICE CALLBACK: CurrentMCUSettingsResponse device=" + ulDeviceAddress + " (" + ulDeviceAddress.ToString("X") +")";
            text += ", datetime=" + settings.datetime;
            text += ", friendlyname=" + settings.friendlyname;
            text += " " + settings.ToString(1, "; ");
            LogWriter.AddMessage(text);

            // Payload order is device address, then the MCUSettings object.
            Manager.Queue.Enqueue(new Task(null, TaskType.TransmitterGetSettingsCallback, new object[] { ulDeviceAddress, settings }));
        }

        /// <summary>
        /// Handler not implemented
        /// NonSpec
        /// </summary>
        /// <param name="ulDeviceAddress"></param>
        public void DiscardResponse(ulong ulDeviceAddress)
        {
            LogWriter.AddMessage(string.Format("SERVICE CALLBACK: DiscardResponse device {0} ({1})"
                , ulDeviceAddress, ulDeviceAddress.ToString("X")));

            // Only the device address is queued.
            Manager.Queue.Enqueue(new Task(null, TaskType.TransmitterDiscardCallback, new object[] { ulDeviceAddress }));
        }

        /// <summary>
        /// AdvancedUnit
        /// Status of dongle, passed on as a basestation status.
        /// </summary>
        /// <param name="dongleStatus"></param>
        public void DongleStatusResponse(DongleStatus dongleStatus)
        {
            // Unlike BasestationStatusResponse, this log line carries no status details.
            LogWriter.AddMessage("SERVICE CALLBACK: DongleStatusResponse");

            // Convert to basestation status
            BasestationStatus status = new BasestationStatus();
            // Dongle status is reshaped into a BasestationStatus so it can follow the same
            // BaseStationGetStatusCallback path as a basestation status.
            status.nbrOfConnections = dongleStatus.nbrOfConnections;
            if(dongleStatus.ConnectedTransmitters!=null)
            {
                // Creates two rows sized to the dongle's transmitter count. Row 0 is then replaced
                // by a reference to the dongle's own array, so only row 1 keeps what
                // InitializeArrayUlong produced.
                status.ConnectedTransmitters = Common.InitializeArrayUlong(2, dongleStatus.ConnectedTransmitters.Length);
                status.ConnectedTransmitters[0] = dongleStatus.ConnectedTransmitters;
            }
            else
            {
                // Without a transmitter list, two zero-length rows are still created. Consumers
                // indexing ConnectedTransmitters[0] or [1] therefore get empty rows, not null.
                status.ConnectedTransmitters = Common.InitializeArrayUlong(2, 0);
            }

            // Uses the same task type as BasestationStatusResponse, with the converted status at
            // index 0.
            Manager.Queue.Enqueue(new Task(null, TaskType.BaseStationGetStatusCallback, new object[] { status }));
        }

        /// <param name="ulDeviceAddress"></param>
        /// <param name="request"></param>
        /// <param name="errorCode"></param>
        public void ErrorResponse(ulong ulDeviceAddress, string request, int errorCode)
        {
            LogWriter.AddMessage(string.Format("SERVICE CALLBACK: ErrorResponse \n" +
                " DeviceAddress {0} ({1}) \n" + 
                " Request {2} \n" +
                " ErrorCode {3}"
                , ulDeviceAddress.ToString(), ulDeviceAddress.ToString("X"), request, errorCode));

            // Transmitter-side counterpart of BaseStationErrorResponse; payload order is address,
            // request, then error code.
            Manager.Queue.Enqueue(new Task(null, TaskType.TransmitterErrorCallback, new object[] { ulDeviceAddress, request, errorCode }));
        }

        /// <summary>
        /// AdvancedUnit
        /// DLL v1.0
        /// </summary>
        /// <param name="ulDeviceAddress"></param>
        /// <param name="bLast"></param>
        /// <param name="header"></param>
        public void FileHeaderResponse(ulong ulDeviceAddress, bool bLast, Renridor.Team2.Communication.Interface.FileHeader header)
        {
            LogWriter.AddMessage(string.Format("SERVICE CALLBACK: FileHeaderResponse: device {0} ({1})"
                , ulDeviceAddress, ulDeviceAddress.ToString("X")));

            // bLast is passed on unchanged, so deciding whether more headers follow is left to the
            // consumer.
            Manager.Queue.Enqueue(new Task(null, TaskType.TransmitterGetFileHeaderCallback, new object[] { ulDeviceAddress, bLast, header }));
        }

        /// <summary>
        /// Handler not implemented
        /// NonSpec
        /// </summary>
        /// <param name="ulDeviceAddress"></param>
        /// <param name="numberOfFiles"></param>
        public void FileNotification(ulong ulDeviceAddress, int numberOfFiles)
        {
            LogWriter.AddMessage(string.Format("SERVICE CALLBACK: FileNotification: device {0} ({1}) numberOfFiles {2}"
                , ulDeviceAddress, ulDeviceAddress.ToString("X"), numberOfFiles));

            // One notification produces two tasks enqueued back to back. The first is the
            // notification itself; the second is TransmitterSetFilesDone with the same address and
            // the literal 1. Swapping these lines changes the order in which the manager receives
            // them.
            Manager.Queue.Enqueue(new Task(null, TaskType.TransmitterFileNotificationCallback, new object[] { ulDeviceAddress, numberOfFiles }));
            Manager.Queue.Enqueue(new Task(null, TaskType.TransmitterSetFilesDone, new object[] { ulDeviceAddress, 1 }));
        }

        /// <summary>
        /// AdvancedUnit
        /// DLL v1.0
        /// </summary>
        /// <param name="ulDeviceAddress"></param>
        /// <param name="bytesRead"></param>
        public void FileReadingProgress(ulong ulDeviceAddress, int bytesRead)
        {
            LogWriter.AddMessage(string.Format("SERVICE CALLBACK: FileReadingProgress: device {0} ({1}) bytesRead {2}"
                , ulDeviceAddress, ulDeviceAddress.ToString("X"), bytesRead));

            // The byte count is queued as reported, next to the device address.
            Manager.Queue.Enqueue(new Task(null, TaskType.TransmitterFileReadingProgressCallback, new object[] { ulDeviceAddress, bytesRead }));
        }

        /// <summary>
        /// DLL v1.6
        /// </summary>
        /// <param name="ulDeviceAddress"></param>
        /// <param name="fileNumber"></param>
        /// <param name="packageNumber"></param>
        /// <param name="numberOfAllPackages"></param>
        /// <param name="header"></param>
        /// <param name="iData"></param>
        public void FileResponse(ulong ulDeviceAddress, int fileNumber, int packageNumber, int numberOfAllPackages, Renridor.Team2.Communication.Interface.FileHeader header, int[] iData)
        {
            // The log shows only the address and the header text; the file number, package
            // counters and data go only into the task.
            LogWriter.AddMessage(string.Format("SERVICE CALLBACK: FileResponse: device {0} ({1}) {2}"
                , ulDeviceAddress, ulDeviceAddress.ToString("X"), header.ToString()));

            // Payload order is address, fileNumber, packageNumber, numberOfAllPackages, header,
            // data. The consumer reads by position, so this order must stay fixed.
            Manager.Queue.Enqueue(new Task(null, TaskType.TransmitterGetFilesCallback, new object[] { ulDeviceAddress, fileNumber, packageNumber, numberOfAllPackages, header, iData }));
        }

        /// <summary>
        /// Handler not implemented
        /// NonSpec
        /// </summary>
        /// <param name="ulDeviceAddress"></param>
        /// <param name="filenumber"></param>
        /// <param name="errorCode"></param>
        public void FileUnpackErrorResponse(ulong ulDeviceAddress, int filenumber, int errorCode)
        {
            LogWriter.AddMessage(string.Format("SERVICE CALLBACK: FileUnpackErrorResponse: device {0} ({1}) filenumber {2} errorcode {3}"
                , ulDeviceAddress, ulDeviceAddress.ToString("X"), filenumber, errorCode));

            // Payload order is address, file number, then error code, matching the logged fields.
            Manager.Queue.Enqueue(new Task(null, TaskType.TransmitterFileUnpackErrorResponse, new object[] { ulDeviceAddress, filenumber, errorCode }));
        }

        /// <summary>
        /// Handler not implemented
        /// NonSpec
        /// </summary>
        /// <param name="ulDeviceAddress"></param>
        public void Notification(ulong ulDeviceAddress)
        {
            LogWriter.AddMessage(string.Format("SERVICE CALLBACK: Notification \n DeviceAddess {0} ({1})"
                , ulDeviceAddress, ulDeviceAddress.ToString("X")));

            // Only the device address is queued.
            Manager.Queue.Enqueue(new Task(null, TaskType.TransmitterNotification, new object[] { ulDeviceAddress }));
        }

        /// <summary>
        /// Handler not implemented
        /// NonSpec
        /// </summary>
        /// <param name="ulDeviceAddress"></param>
        /// <param name="request"></param>
        public void OKResponse(ulong ulDeviceAddress, string request)
        {
            LogWriter.AddMessage(string.Format("SERVICE CALLBACK: OKResponse: device {0} ({1}) request {2}"
                , ulDeviceAddress.ToString(), ulDeviceAddress.ToString("X"), request));

            // Payload order is device address, then request name.
            Manager.Queue.Enqueue(new Task(null, TaskType.TransmitterOkCallback, new object[] { ulDeviceAddress, request }));
        }

        /// <summary>
        /// DLL v1.2
        /// </summary>
        /// <param name="ulDeviceAddress"></param>
        /// <param name="status"></param>
        /// <param name="iLength"></param>
        /// <param name="iData"></param>
        public void OnlineData(ulong ulDeviceAddress, int status, int iLength, int[][] iData)
        {
            // The only callback here that writes no log line. It appends DateTime.Now as a fifth
            // element, which is the local time when the callback ran, not when the queue processes
            // the task. Payload order is address, status, iLength, iData, timestamp.
            Manager.Queue.Enqueue(new Task(null, TaskType.TransmitterOnlineDataCallback, new object[] { ulDeviceAddress, status, iLength, iData, DateTime.Now }));
        }


        /// <summary>
        /// DLL v1.2.
        /// </summary>
        /// <param name="ulDeviceAddress"></param>
        /// <param name="header"></param>
        public void OnlineHeader(ulong ulDeviceAddress, OnlineHeader header)
        {
            // Logs the header's DateTime, TXid and User_id; the whole header object is queued.
            LogWriter.AddMessage(string.Format("SERVICE CALLBACK: OnlineHeader: device {0} ({1})" + "\n" +
                "\tDateTime {2}\n\tTXid {3}\n\tUser_id {4}"
                , ulDeviceAddress.ToString(), ulDeviceAddress.ToString("X"), header.DateTime.ToString(), header.TXid.ToString(), header.User_id.ToString()));

            Manager.Queue.Enqueue(new Task(null, TaskType.TransmitterOnlineHeaderCallback, new object[] { ulDeviceAddress, header }));
        }

        /// <summary>
        /// DLL v1.5
        /// :NonSpec
        /// </summary>
        /// <param name="ulDeviceAddress"></param>
        /// <param name="messageid"></param>
        /// <param name="iLength"></param>
        /// <param name="bData"></param>
        /// <param name="bLast"></param>
        public void ReceiveResponse(ulong ulDeviceAddress, int messageid, int iLength, byte[] bData, bool bLast)
        {
            // bData and bLast are not logged; messageid is the only thing in the log identifying
            // the message.
            LogWriter.AddMessage(string.Format("SERVICE CALLBACK: ReceiveResponse: device {0} ({1}) messageid {2}"
                , ulDeviceAddress, ulDeviceAddress.ToString("X"), messageid));

            // Payload order is address, messageid, iLength, bData, bLast.
            Manager.Queue.Enqueue(new Task(null, TaskType.TransmitterReceiveCallback, new object[] { ulDeviceAddress, messageid, iLength, bData, bLast }));
        }

        /// <summary>
        /// Basestation - Renridor.Team2.Communication.Interface.ITeam2InnerServiceCallback interface method
        /// Called when the connection to Team2InnerService is initiated.
        /// Default settings of Dongle or BS.
        /// Connection status is changed to Opened
        /// </summary>
        /// <param name="success"></param>
        public void Team2InnerServiceResponse(bool success)
        {
            LogWriter.AddMessage(string.Format("SERVICE CALLBACK: Team2InnerServiceResponse Success {0}", success));

            // The success flag is the only payload for ServiceDoInitializationCallback.
            Manager.Queue.Enqueue(new Task(null, TaskType.ServiceDoInitializationCallback, new object[] { success }));
        }

        /// <summary>
        /// DLL v1.0.
        /// </summary>
        /// <param name="macAddresses"></param>
        /// <param name="timeInBS"></param>
        /// <param name="TimeStamp"></param>
        /// <param name="BTTime"></param>
        public void TimeSyncResponse(ulong macAddresses, DateTime timeInBS, int TimeStamp, DateTime BTTime) 
        {
            // Only logs. No task is enqueued, so nothing reading the manager queue learns of a
            // time sync from this callback.
            LogWriter.AddMessage(string.Format("SERVICE CALLBACK: TimeSyncResponse MacAddresses {0} ({1}) timeInBS {2} TimeStamp {3} BTTime {4}",
                macAddresses, macAddresses.ToString("X"), timeInBS, TimeStamp, BTTime));
        }

        /// <summary>
        /// DLL v1.5
        /// </summary>
        public void TXConnectionClosed(ulong ulDeviceAddress, ulong ulRadioAddress) 
        {
            // Both the device and the radio address are logged in decimal and hex.
            LogWriter.AddMessage(string.Format("SERVICE CALLBACK: TXConnectionClosed: device {0} ({1}) radioAddress {2} ({3})"
                , ulDeviceAddress.ToString(), ulDeviceAddress.ToString("X"), ulRadioAddress.ToString(), ulRadioAddress.ToString("X")));

            // Payload order is device address, then radio address; TXConnectionOpened uses the
            // same order.
            Manager.Queue.Enqueue(new Task(null, TaskType.TransmitterConnectionClosedCallback, new object[] { ulDeviceAddress, ulRadioAddress }));
        }

        /// <summary>
        /// DLL v1.5
        /// NonSpec: This is spec for Master implementations but can be confirmation for BS and Dongle opening BT connection (needed for DLL v1.8)
        /// </summary>
        public void TXConnectionOpened(ulong ulDeviceAddress, ulong ulRadioAddress) 
        {
            LogWriter.AddMessage(string.Format("SERVICE CALLBACK: TXConnectionOpened: device {0} ({1}) radioAddress {2} ({3})"
                , ulDeviceAddress.ToString(), ulDeviceAddress.ToString("X"), ulRadioAddress.ToString(), ulRadioAddress.ToString("X")));

            // Mirrors TXConnectionClosed, differing only in the task type.
            Manager.Queue.Enqueue(new Task(null, TaskType.TransmitterConnectionOpenedCallback, new object[] { ulDeviceAddress, ulRadioAddress }));
        }

        /// <summary>
        /// DLL v1.2.
        /// Use this interface to get performed actions for device availability/reachability and device connection.
        /// Used to show Tx info and to show available or not label. (event notification)
        /// </summary>
        /// <param name="ulDeviceAddress"></param>
        /// <param name="status"></param>
        public void TXStatusResponse(ulong ulDeviceAddress, TXStatus status)
        {
            // The status formats itself on one line with "; " separators.
            LogWriter.AddMessage("SERVICE CALLBACK: TXStatusResponse: Device " + ulDeviceAddress.ToString() + " (" + ulDeviceAddress.ToString("X") + ") " + status.ToString(1, "; "));
            
            Manager.Queue.Enqueue(new Task(null, TaskType.TransmitterGetStatusCallback, new object[] { ulDeviceAddress, status }));
        }

        /// <summary>
        /// DLL v1.2.
        /// Handler not implemented
        /// AdvancedUnit
        /// </summary>
        /// <param name="ulDeviceAddress"></param>
        /// <param name="TeamList"></param> 
        public void TXTeamListResponse(ulong ulDeviceAddress, ulong[][] TeamList)
        {
            // The header gives the device address and the number of rows in TeamList.
            string text = "SERVICE CALLBACK: TXTeamListResponse, Device " + ulDeviceAddress.ToString()
                    + " (" + ulDeviceAddress.ToString("X") + "), Length=" + TeamList.Length;

            // As in BasestationTeamList, a row length is read only when that row exists.
            if (TeamList.Length > 0)
                text += string.Format(", [0]={0}", TeamList[0].Length);

            // With two or more rows, the whole array is also appended through
            // ArrayConverter.Array2DToString.
            if (TeamList.Length > 1)
                text += ", [1]=" + TeamList[1].Length + ":\n"
                    + ArrayConverter.Array2DToString<ulong>(TeamList);
            LogWriter.AddMessage(text);

            // The full TeamList is queued unchanged, after the device address.
            Manager.Queue.Enqueue(new Task(null, TaskType.TransmitterGetTeamListCallback, new object[] { ulDeviceAddress, TeamList }));
        }


        /// <summary>
        /// Enqueues every Bluetooth connection state change, and on Opened also queues the start of
        /// dongle authentication.
        /// </summary>
        public void BluetoothConnectionStatus(ulong ulDeviceAddress, CommunicationState communicationState)
        {
            LogWriter.AddMessage("SERVICE CALLBACK: BluetoothConnectionStatus:  Device " + ulDeviceAddress.ToString() + " (" + ulDeviceAddress.ToString("X") + ") state " + communicationState);

            // Queued first, so the status task is always ahead of any authentication start this
            // call adds.
            Manager.Queue.Enqueue(new Task(null, TaskType.DongleConnectionStatus, new object[] { ulDeviceAddress, communicationState }));

            /* Checking of STATES */
            if(communicationState == CommunicationState.Opened)
            {
                // Only CommunicationState.Opened reaches this line, and the start task carries a
                // null payload. Every other state enqueues just the status task above.
                Manager.Queue.Enqueue(new Task(null, TaskType.DongleDoAuthenticationStart, null));
            }
        }

        #endregion
    }
}
