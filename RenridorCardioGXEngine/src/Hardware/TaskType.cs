/*
 * Defines the command and message codes exchanged with the service, base stations, transmitters,
 * dongles and the software layer. Each code is built from a direction bit (request or result), a
 * subject mask and a small offset, so callers can classify a code by masking its high bits. The
 * offset tells codes with the same high bits apart. Some names at the end are aliases that share
 * another member's value.
 */
using System;

namespace Renridor.CardioGX.Engine.Hardware
{
    /// <summary>
    /// Only the high mask bits act as flags. The low offsets are plain numbers such as 85 (0x55),
    /// which sets several bits at once, so OR-ing two command codes together gives a meaningless
    /// value.
    /// </summary>
    [Flags]
    public enum TaskType
    {
        /// <summary>
        /// Because None is zero, value.HasFlag(None) is true for every value; test masks with
        /// (value &amp; mask) == mask instead.
        /// </summary>
        None = 0,

        #region Base masks

        /// <summary>
        /// Direction occupies the two top bits: 0x40000000 marks a request and 0x80000000 marks a
        /// result.
        /// </summary>
        _directionRequest               = 0x40000000,
        /// <summary>
        /// 0x80000000 is a uint literal above int.MaxValue, so it needs an unchecked cast to fit
        /// the int-backed enum. As a result, every code built on _directionResult is a negative
        /// int.
        /// </summary>
        _directionResult                = unchecked((int)0x80000000),

        /// <summary>
        /// Action bits take bits 24 to 29 and do not overlap the direction or subject bits, so
        /// adding them would not change the classification by direction or subject.
        /// </summary>
        _actionGet                      = 0x01000000,
        _actionSet                      = 0x02000000,
        _actionStart                    = 0x04000000,
        _actionStop                     = 0x08000000,
        _actionDo                       = 0x10000000,
        _actionApply                    = 0x20000000,

        /// <summary>
        /// Subject bits sit between 0x00040000 and 0x00900000, well above the largest offset of 85,
        /// so adding an offset never carries into a mask bit.
        /// </summary>
        _subjectService                 = 0x00200000,
        _subjectSoftware                = 0x00400000,
        _subjectDevice                  = 0x00800000,
        /// <summary>
        /// Both the base-station and transmitter subjects include the 0x00800000 device bit. A
        /// check for the device bit therefore matches both, while the 0x00040000 or 0x00080000 bit
        /// tells them apart.
        /// </summary>
        _subjectBaseStation             = _subjectDevice | 0x00040000,
        _subjectTransmitter             = _subjectDevice | 0x00080000,
        /// <summary>
        /// 0x00900000 also contains the 0x00800000 device bit, so a device-bit test matches dongle
        /// codes too; only the 0x00100000 bit separates them.
        /// </summary>
        _subjectDongle                  = 0x00900000,

        /// <summary>
        /// Each request composite is the request direction bit OR-ed with one subject mask.
        /// </summary>
        _requestToService               = _directionRequest | _subjectService,
        _requestToDevice                = _directionRequest | _subjectDevice,
        /// <summary>
        /// _subjectBaseStation already carries the device bit, so this equals _directionRequest |
        /// _subjectBaseStation, which is 0x40840000.
        /// </summary>
        _requestToBaseSatation          = _requestToDevice | _subjectBaseStation,
        _requestToTransmitter           = _requestToDevice | _subjectTransmitter,
        _requestToDongle                = _directionRequest | _subjectDongle,
        _requestToSoftware              = _directionRequest | _subjectSoftware,

        /// <summary>
        /// Result composites mirror the request ones, using the sign bit in place of 0x40000000.
        /// </summary>
        _resultFromService              = _directionResult | _subjectService,
        _resultFromDevice               = _directionResult | _subjectDevice,
        _resultFromBaseStation          = _resultFromDevice | _subjectBaseStation,
        _resultFromTransmitter          = _resultFromDevice | _subjectTransmitter,
        _resultFromDongle               = _directionResult | _subjectDongle,
        _resultFromSoftware             = _directionResult | _subjectSoftware,

        #endregion

        #region Base station commands

        // client requests (initiators)
        BaseStationGetAddresses             = _requestToBaseSatation + 1,
        /// <summary>
        /// Offsets rise through the whole enum instead of restarting per subject, so most offsets
        /// alone are unique. The exception is FindBaseStations and its callback, which both use 85
        /// and differ only by direction. For example, this member is 0x40840000 + 2 = 0x40840002.
        /// </summary>
        BaseStationGetConfiguration         = _requestToBaseSatation + 2,
        BaseStationGetSettings              = _requestToBaseSatation + 3,
        BaseStationGetStatus                = _requestToBaseSatation + 4,
        BaseStationGetTeamList              = _requestToBaseSatation + 5,
        BaseStationSetTeamList              = _requestToBaseSatation + 6,
        BaseStationSetSettings              = _requestToBaseSatation + 7,
        BaseStationDoApplySettings          = _requestToBaseSatation + 8,
        BaseStationDoReceivingOnlineData    = _requestToBaseSatation + 9,

        // device callbacks (responses)
        // _directionResult | _subjectDevice | _subjectBaseStation ...
        BaseStationGetAddressesCallback         = _resultFromBaseStation  + 10,
        /// <summary>
        /// Traced: 0x80000000 | 0x00840000 gives 0x80840000, plus 11 gives 0x80840011; as an int
        /// this is negative.
        /// </summary>
        BaseStationGetSettingsCallback          = _resultFromBaseStation  + 11,
        BaseStationErrorCallback                = _resultFromBaseStation  + 12,
        BaseStationOkCallback                   = _resultFromBaseStation  + 13,
        BaseStationGetStatusCallback            = _resultFromBaseStation  + 14,
        BaseStationGetTeamListCallback          = _resultFromBaseStation  + 15,

        // device notifications (actively called both sides)
        // _directionResult | _subjectDevice | _subjectBaseStation ...
        BaseStationClientCallback               = _resultFromBaseStation  + 16, // this subject describes only packages, no specific action.
        /// <summary>
        /// These notification codes carry the same result direction as the callbacks above, so only
        /// the offset distinguishes a notification from a reply.
        /// </summary>
        BaseStationConnectionStatusCallback     = _resultFromBaseStation  + 17, // this subject describes only connections, no specific action. 
        BaseStationInfoCallback                 = _resultFromBaseStation  + 18, // device contacts service and wants some code to be called.
        #endregion

        #region transmitter commands

        // client requests (initiators)
        TransmitterDoFilesDelete            = _requestToTransmitter + 19,
        /// <summary>
        /// Traced: 0x40000000 | 0x00880000 gives 0x40880000, plus 20 gives 0x40880014.
        /// </summary>
        TransmitterDoFilesReading           = _requestToTransmitter + 20,
        TransmitterGetFiles                 = _requestToTransmitter + 21,
        TransmitterGetFileHeader            = _requestToTransmitter + 22,
        TransmitterGetSettings              = _requestToTransmitter + 23,
        TransmitterGetModuleInfo            = _requestToTransmitter + 24,
        TransmitterGetTeamList              = _requestToTransmitter + 25,
        TransmitterGetStatus                = _requestToTransmitter + 26,
        TransmitterGetOnlineHeader          = _requestToTransmitter + 27,

        TransmitterSetIndication            = _requestToTransmitter + 28,
        TransmitterSetDefaults              = _requestToTransmitter + 29,
        TransmitterSetSettings              = _requestToTransmitter + 30,
        TransmitterSetTeamList              = _requestToTransmitter + 31,
        TransmitterSetFilesDone             = _requestToTransmitter + 32,

        // device callbacks (responses)
        // _directionResult | _subjectDevice | _subjectTransmitter ...
        TransmitterGetSettingsCallback           = _resultFromTransmitter + 33,// == 33;
        TransmitterDiscardCallback               = _resultFromTransmitter + 34,// == 34;
        TransmitterErrorCallback                 = _resultFromTransmitter + 35,// == 35;
        TransmitterGetFileHeaderCallback         = _resultFromTransmitter + 36,// == 36;
        TransmitterFileNotificationCallback      = _resultFromTransmitter + 37,// == 37;
        TransmitterFileReadingProgressCallback   = _resultFromTransmitter + 38,// == 38;
        TransmitterGetFilesCallback              = _resultFromTransmitter + 39,// == 39;
        TransmitterFileUnpackErrorResponse       = _resultFromTransmitter + 40,// == 40;
        TransmitterNotification                  = _resultFromTransmitter + 41,// == 41;
        TransmitterOkCallback                    = _resultFromTransmitter + 42,// == 42;
        TransmitterOnlineDataCallback            = _resultFromTransmitter + 43,// == 43;
        TransmitterOnlineHeaderCallback          = _resultFromTransmitter + 44,// == 44;
        TransmitterReceiveCallback               = _resultFromTransmitter + 45,// == 45;
        TransmitterConnectionClosedCallback      = _resultFromTransmitter + 46,// == 46;
        TransmitterConnectionOpenedCallback      = _resultFromTransmitter + 47,// == 47;
        TransmitterGetStatusCallback             = _resultFromTransmitter + 48,// == 48;
        TransmitterGetTeamListCallback           = _resultFromTransmitter + 49,// == 49;

        // device notifications (actively called both sides)
        TransmitterTimeSyncCallback              = _resultFromTransmitter + 50,// == 50;
        #endregion

        #region Dongle commands

        // client requests (initiators)
        DongleDoAuthenticationStart     = _requestToDongle   + 51,
        /// <summary>
        /// Dongle requests use 0x40900000 plus the offset; here 0x40900000 + 52 gives 0x40900034.
        /// </summary>
        DongleDoAuthenticationStop      = _requestToDongle   + 52,
        DongleDoAuthenticationRemove    = _requestToDongle   + 53,
        DongleDoInitialization          = _requestToDongle   + 54,
        DongleGetStatus                 = _requestToDongle   + 55,

        // device callbacks (responses)
        // _directionResult | _subjectDevice | _subjectDongle ...
        DongleAcceptCallback            = _resultFromDongle  + 56,
        DongleDoAuthenticationCallback  = _resultFromDongle  + 57,

        // device notifications (actively called both sides)
        // _directionResult | _subjectDevice | _subjectDongle ...
        DongleConnectionStatus          = _resultFromDongle  + 58,

        #endregion

        #region Renridor service commands

        // client requests (initiators)      
        ServiceDoReinitialization           = _requestToService + 59,
        /// <summary>
        /// Service codes carry no device bit: 0x40200000 + 60 gives 0x4020003C.
        /// </summary>
        ServiceDoInitialization             = _requestToService + 60,
        ServiceDoStartBaseStationClient     = _requestToService + 61,
        ServiceDoStopBaseStationClient      = _requestToService + 62,
        ServiceDoStartDongleServer          = _requestToService + 63,
        ServiceDoStopDongleServer           = _requestToService + 64,
        ServiceGetDongleAddress             = _requestToService + 65,
        ServiceGetBaseStationAddresses      = _requestToService + 66,
        ServiceIsBaseStationConnected       = _requestToService + 67,

        // service callbacks (responses)
        // _directionResult | _subjectService 
        ServiceDoInitializationCallback     = _resultFromService + 68,

        #endregion

        #region Software notification commands

        // client requests (initiators)
        NotifyRequest                               = _requestToSoftware  + 69,
        /// <summary>
        /// The software request and result pair differ in both direction bit and offset (69 versus
        /// 70).
        /// </summary>
        NotifyCallback                              = _resultFromSoftware + 70,

        // device notifications (actively called both sides)
        RefreshAllConnectionsRequest                = _requestToSoftware  + 71,
        RefreshAllConnectionsTransmittersInfoRequest= _requestToSoftware  + 72,
        RefreshAllConnectionsOk                     = _resultFromSoftware     + 73,
        RefreshAllConnectionsError                  = _resultFromSoftware     + 74,
        /// <summary>
        /// Offsets jump from 74 to 77 here, so the offset sequence is not contiguous.
        /// </summary>
        ConnectionToBaseStation                     = _resultFromSoftware     + 77,
        ConnectionToTransmitter                     = _resultFromSoftware     + 78,
        ConnectionToDongle                          = _resultFromSoftware     + 79,

        /// <summary>
        /// These background codes are software-subject requests, 0x40400000 plus 80 to 83.
        /// </summary>
        BackgroundTransmittersRequestTeamlists      = _requestToSoftware      + 80,
        BackgroundTransmittersRequestInfoForce      = _requestToSoftware      + 81,
        BackgroundTransmittersRequestInfo           = _requestToSoftware      + 82,
        BackgroundTransmittersRequestStatuses       = _requestToSoftware      + 83,

        /// <summary>
        /// ResetIsOnlineRequest uses offset 84, the last one before the FindBaseStations pair,
        /// which share 85.
        /// </summary>
        ResetIsOnlineRequest                        = _requestToSoftware      + 84,
        #endregion

        #region Inquiry command

        // client requests (initiators)
        FindBaseStations                    = _requestToBaseSatation + 85,

        //Callback messages from client

        FindBaseStationsCallback            = _resultFromBaseStation + 85,

        #endregion

        #region Other names of the commands above

        /// <summary>
        /// Every name in this region shares its value with an earlier member. A switch cannot have
        /// case labels for both names, and Enum.ToString may print either name for such a value.
        /// </summary>
        empty                                   = None,
        ServiceDoStart                          = ServiceDoInitialization,
        ServiceIsStarted                        = ServiceDoInitializationCallback,
        /// <summary>
        /// This alias carries the base-station result subject, not the service subject, so masking
        /// it for _subjectService does not match.
        /// </summary>
        ServiceIsBaseStationConnectedCallback   = BaseStationConnectionStatusCallback,
        TransmitterWriteSettings                = TransmitterSetSettings,
        TransmitterWriteSettingsCallback        = TransmitterOkCallback,
        /// <summary>
        /// At runtime this value cannot be told apart from TransmitterSetTeamList, a transmitter
        /// request code.
        /// </summary>
        TransmitterOnlineData                   = TransmitterSetTeamList,
        /// <summary>
        /// Shares NotifyCallback's software-result value, 0x80400000 + 70.
        /// </summary>
        BackgroundTransmittersRequestCallback   = NotifyCallback,

        #endregion
        }
}
