/*
 * Declares a WCF duplex pair of contracts for talking to a base station and, through it, to
 * individual devices identified by a 64-bit device_address. Every operation in both interfaces is
 * one-way, so a call on IBaseStationService returns once it is sent, and any answer arrives later
 * as a call on IBaseStationServiceCallback. Each interface names the other as its callback
 * contract. Operations carry raw packet_bytes payloads and a BlueTransMsgID attribute with one or
 * two numbers. Per-device operations pair a group value (0x4000 for requests, 0x3000 for
 * callbacks) with a sub-id, while most base station operations carry a single id.
 */
using System;
using System.ServiceModel;
using BlueTransFormatter;

namespace Renridor.Team2.Communication
{
    /// <summary>
    /// Because a CallbackContract is declared, WCF requires a duplex-capable binding for any
    /// endpoint exposing this contract. A service implementation reaches the client through
    /// IBaseStationServiceCallback on that same channel.
    /// </summary>
    [ServiceContract(CallbackContract = typeof(IBaseStationServiceCallback))]
    public interface IBaseStationService
    {
        /// <summary>
        /// Requests aimed at one device take its device_address first. The contract puts no
        /// structure on packet_bytes; it is passed along as an opaque byte array.
        /// </summary>
        [OperationContract(IsOneWay = true, Action = "OK")]
        [BlueTransMsgID(0x4000, 0x1000)]
        void OK(UInt64 device_address, byte[] packet_bytes);

        [OperationContract(IsOneWay = true, Action = "ERROR")]
        [BlueTransMsgID(0x4000, 0x1002)]
        void ERROR(UInt64 device_address, byte[] packet_bytes);

        [OperationContract(IsOneWay = true, Action = "READ_FILES")]
        [BlueTransMsgID(0x4000, 0x2003)]
        void READ_FILES(UInt64 device_address, byte[] packet_bytes);

        /// <summary>
        /// Some device requests, like this one, take no packet_bytes at all, only the device
        /// address. Their message id alone identifies the request.
        /// </summary>
        [OperationContract(IsOneWay = true, Action = "READ_TX_TEAM_LIST")]
        [BlueTransMsgID(0x4000, 0x2004)]
        void READ_TX_TEAM_LIST(UInt64 device_address);

        [OperationContract(IsOneWay = true, Action = "WRITE_TX_TEAM_LIST")]
        [BlueTransMsgID(0x4000, 0x2005)]
        void WRITE_TX_TEAM_LIST(UInt64 device_address, byte[] packet_bytes);

        [OperationContract(IsOneWay = true, Action = "DELETE_FILES")]
        [BlueTransMsgID(0x4000, 0x2006)]
        void DELETE_FILES(UInt64 device_address);

        [OperationContract(IsOneWay = true, Action = "USE_FACTORY_DEFAULTS")]
        [BlueTransMsgID(0x4000, 0x2007)]
        void USE_FACTORY_DEFAULTS(UInt64 device_address);

        [OperationContract(IsOneWay = true, Action = "WRITE_MEMORY")]
        [BlueTransMsgID(0x4000, 0x2008)]
        void WRITE_MEMORY(UInt64 device_address, byte[] packet_bytes);

        [OperationContract(IsOneWay = true, Action = "READ_MEMORY")]
        [BlueTransMsgID(0x4000, 0x2009)]
        void READ_MEMORY(UInt64 device_address, byte[] packet_bytes);

        [OperationContract(IsOneWay = true, Action = "SHOW_INDICATION")]
        [BlueTransMsgID(0x4000, 0x200A)]
        void SHOW_INDICATION(UInt64 device_address, byte[] packet_bytes);

        [OperationContract(IsOneWay = true, Action = "READ_MCU_SETTINGS")]
        [BlueTransMsgID(0x4000, 0x200B)]
        void READ_MCU_SETTINGS(UInt64 device_address);

        [OperationContract(IsOneWay = true, Action = "WRITE_MCU_SETTINGS")]
        [BlueTransMsgID(0x4000, 0x200C)]
        void WRITE_MCU_SETTINGS(UInt64 device_address, byte[] packet_bytes);

        [OperationContract(IsOneWay = true, Action = "SEND_DEBUG_INFO")]
        [BlueTransMsgID(0x4000, 0x200E)]
        void SEND_DEBUG_INFO(UInt64 device_address, byte[] packet_bytes);

        [OperationContract(IsOneWay = true, Action = "READ_MODULE_INFO")]
        [BlueTransMsgID(0x4000, 0x2010)]
        void READ_MODULE_INFO(UInt64 device_address);

        [OperationContract(IsOneWay = true, Action = "READ_TX_STATUS")]
        [BlueTransMsgID(0x4000, 0x2011)]
        void READ_TX_STATUS(UInt64 device_address);

        [OperationContract(IsOneWay = true, Action = "SEND_RR_HEADER")]
        [BlueTransMsgID(0x4000, 0x2012)]
        void SEND_RR_HEADER(UInt64 device_address);

        /// <summary>
        /// Request sub-ids in the 0x4000 group are not contiguous: 0x200D and 0x200F do not appear.
        /// An id therefore cannot be derived from an operation's position in this list.
        /// </summary>
        [OperationContract(IsOneWay = true, Action = "DONE")]
        [BlueTransMsgID(0x4000, 0x2013)]
        void DONE(UInt64 device_address, byte[] packet_bytes);

        /// <summary>
        /// From here on the requests target the base station itself. They take no device_address
        /// and carry a single-number id in the 0x6000 range.
        /// </summary>
        [OperationContract(IsOneWay = true, Action = "WRITE_SETTINGS")]
        [BlueTransMsgID(0x6004)]
        void WRITE_SETTINGS(byte[] packet_bytes);

        [OperationContract(IsOneWay = true, Action = "READ_SETTINGS")]
        [BlueTransMsgID(0x6005)]
        void READ_SETTINGS();

        [OperationContract(IsOneWay = true, Action = "READ_BS_TEAM_LIST")]
        [BlueTransMsgID(0x6006)]
        void READ_BS_TEAM_LIST();

        [OperationContract(IsOneWay = true, Action = "WRITE_BS_TEAM_LIST")]
        [BlueTransMsgID(0x6007)]
        void WRITE_BS_TEAM_LIST(byte[] packet_bytes);

        [OperationContract(IsOneWay = true, Action = "ASK_BS_STATUS")]
        [BlueTransMsgID(0x600C)]
        void ASK_BS_STATUS();

        [OperationContract(IsOneWay = true, Action = "READ_BS_ADDRESSES")]
        [BlueTransMsgID(0x600D)]
        void READ_BS_ADDRESSES(byte[] packet_bytes);

        [OperationContract(IsOneWay = true, Action = "START_INDICATION")]
        [BlueTransMsgID(0x600F)]
        void START_INDICATION(byte[] packet_bytes);
        
        /// <summary>
        /// This operation takes no arguments. Being one-way, the call itself gives the caller no
        /// confirmation; any reaction can only come back through a callback operation.
        /// </summary>
        [OperationContract(IsOneWay = true, Action = "APPLY_SETTINGS")]
        [BlueTransMsgID(0x6010)]
        void APPLY_SETTINGS();
    }

    /// <summary>
    /// This is the mirror contract for messages flowing back to the client. It declares
    /// IBaseStationService as its own callback, so the two interfaces together describe both
    /// directions of one channel. Its Action names OK and ERROR repeat those of the service
    /// contract but belong to a different contract.
    /// </summary>
    [ServiceContract(CallbackContract = typeof(IBaseStationService))]
    public interface IBaseStationServiceCallback
    {
        /// <summary>
        /// OP_ERROR and CRC_ERROR are the only operations in either interface without a
        /// BlueTransMsgID attribute. Instead, each carries a message id as an explicit UInt32
        /// parameter, placed between device_address and packet_bytes.
        /// </summary>
        [OperationContract(IsOneWay = true, Action = "OP_ERROR")]
        void OP_ERROR(UInt64 device_address, UInt32 msg_id, byte[] packet_bytes);

        [OperationContract(IsOneWay = true, Action = "CRC_ERROR")]
        void CRC_ERROR(UInt64 device_address, UInt32 msg_id, byte[] packet_bytes);

        /// <summary>
        /// Device-level callbacks take the device_address first, then packet_bytes, then a via Uri.
        /// Implementations must keep this three-parameter order.
        /// </summary>
        [OperationContract(IsOneWay = true, Action = "OK")]
        [BlueTransMsgID(0x3000, 0x1000)]
        void OK(UInt64 device_address, byte[] packet_bytes, Uri via);

        [OperationContract(IsOneWay = true, Action = "ERROR")]
        [BlueTransMsgID(0x3000, 0x1002)]
        void ERROR(UInt64 device_address, byte[] packet_bytes, Uri via);

        /// <summary>
        /// FILE_BLOCK and FILE_LAST_BLOCK are separate operations with adjacent sub-ids, 0x1003 and
        /// 0x1004. A handler therefore distinguishes them by which method is invoked, not by
        /// anything in packet_bytes.
        /// </summary>
        [OperationContract(IsOneWay = true, Action = "FILE_BLOCK")]
        [BlueTransMsgID(0x3000, 0x1003)]
        void FILE_BLOCK(UInt64 device_address, byte[] packet_bytes, Uri via);

        [OperationContract(IsOneWay = true, Action = "FILE_LAST_BLOCK")]
        [BlueTransMsgID(0x3000, 0x1004)]
        void FILE_LAST_BLOCK(UInt64 device_address, byte[] packet_bytes, Uri via);

        [OperationContract(IsOneWay = true, Action = "RR_HEADER")]
        [BlueTransMsgID(0x3000, 0x1005)]
        void RR_HEADER(UInt64 device_address, byte[] packet_bytes, Uri via);

        [OperationContract(IsOneWay = true, Action = "RR_DATA")]
        [BlueTransMsgID(0x3000, 0x1006)]
        void RR_DATA(UInt64 device_address, byte[] packet_bytes, Uri via);

        [OperationContract(IsOneWay = true, Action = "ECG_DATA")]
        [BlueTransMsgID(0x3000, 0x1007)]
        void ECG_DATA(UInt64 device_address, byte[] packet_bytes, Uri via);

        [OperationContract(IsOneWay = true, Action = "MODULE_INFO")]
        [BlueTransMsgID(0x3000, 0x1008)]
        void MODULE_INFO(UInt64 device_address, byte[] packet_bytes, Uri via);

        [OperationContract(IsOneWay = true, Action = "OTHER_MEMORY_BLOCK")]
        [BlueTransMsgID(0x3000, 0x1009)]
        void OTHER_MEMORY_BLOCK(UInt64 device_address, byte[] packet_bytes, Uri via);

        [OperationContract(IsOneWay = true, Action = "CURRENT_MCU_SETTINGS")]
        [BlueTransMsgID(0x3000, 0x100A)]
        void CURRENT_MCU_SETTINGS(UInt64 device_address, byte[] packet_bytes, Uri via);

        [OperationContract(IsOneWay = true, Action = "TX_STATUS")]
        [BlueTransMsgID(0x3000, 0x100B)]
        void TX_STATUS(UInt64 device_address, byte[] packet_bytes, Uri via);

        [OperationContract(IsOneWay = true, Action = "DEBUG_INFO")]
        [BlueTransMsgID(0x3000, 0x100C)]
        void DEBUG_INFO(UInt64 device_address, byte[] packet_bytes, Uri via);

        [OperationContract(IsOneWay = true, Action = "BT_TIME")]
        [BlueTransMsgID(0x3000, 0x100D)]
        void BT_TIME(UInt64 device_address, byte[] packet_bytes, Uri via);

        [OperationContract(IsOneWay = true, Action = "TX_TEAM_LIST")]
        [BlueTransMsgID(0x3000, 0x100E)]
        void TX_TEAM_LIST(UInt64 device_address, byte[] packet_bytes, Uri via);

        /// <summary>
        /// Base station callbacks use single ids in the 0x5000 range. Most of them carry only
        /// packet_bytes.
        /// </summary>
        [OperationContract(IsOneWay = true, Action = "BSC_OK")]
        [BlueTransMsgID(0x5000)]
        void BSC_OK(byte[] packet_bytes);

        [OperationContract(IsOneWay = true, Action = "BSC_ERROR")]
        [BlueTransMsgID(0x5002)]
        void BSC_ERROR(byte[] packet_bytes);

        /// <summary>
        /// CONNECTION_LOST and CONNECTION_OPENED are the exceptions: they carry device_address and
        /// via while keeping a single 0x5000-range id. They also reverse the device callbacks'
        /// order by putting packet_bytes first, so an implementation must match this signature
        /// exactly.
        /// </summary>
        [OperationContract(IsOneWay = true, Action = "CONNECTION_LOST")]
        [BlueTransMsgID(0x5003)]
        void CONNECTION_LOST(byte[] packet_bytes, UInt64 device_address, Uri via);

        [OperationContract(IsOneWay = true, Action = "BS_STATUS")]
        [BlueTransMsgID(0x5004)]
        void BS_STATUS(byte[] packet_bytes);

        [OperationContract(IsOneWay = true, Action = "CONNECTION_OPENED")]
        [BlueTransMsgID(0x5005)]
        void CONNECTION_OPENED(byte[] packet_bytes, UInt64 device_address, Uri via);

        [OperationContract(IsOneWay = true, Action = "CURRENT_SETTINGS")]
        [BlueTransMsgID(0x5006)]
        void CURRENT_SETTINGS(byte[] packet_bytes);

        [OperationContract(IsOneWay = true, Action = "BS_TEAM_LIST")]
        [BlueTransMsgID(0x5007)]
        void BS_TEAM_LIST(byte[] packet_bytes);

        /// <summary>
        /// TIME_SYNC takes only packet_bytes and is declared one-way like everything else, so the
        /// client gets no way to reply to it within this operation.
        /// </summary>
        [OperationContract(IsOneWay = true, Action = "TIME_SYNC")]
        [BlueTransMsgID(0x5008)]
        void TIME_SYNC(byte[] packet_bytes);

        [OperationContract(IsOneWay = true, Action = "BS_ADDRESSES")]
        [BlueTransMsgID(0x5009)]
        void BS_ADDRESSES(byte[] packet_bytes);

        [OperationContract(IsOneWay = true, Action = "BS_SW_INFO")]
        [BlueTransMsgID(0x500A)]
        void BS_SW_INFO(byte[] packet_bytes);
    }
}
