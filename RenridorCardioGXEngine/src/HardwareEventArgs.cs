/*
 * Carries base-station and transmitter answers as small event-data objects whose properties have
 * private setters and are set only in their constructors. Every per-transmitter type derives from
 * TransmitterAddressEventArgs, so a handler can read Address from any of them. Base-station types
 * derive straight from EventArgs, while the connection-state results extend the CommunicationState
 * event types with an address and, in one case, a serial number. Arrays and objects passed in are
 * kept by reference, so later changes by the sender show through. Team2TransmitterException
 * bundles a failed transmitter request with the transmitter and its error code.
 */
using System;
using System.ServiceModel;
using Renridor.CardioGX.Engine.Hardware;
using Renridor.Team2.Communication.Interface;

namespace Renridor.CardioGX.Engine
{
    // Event data of the base-station driver's answers, as the task queue hands them to the
    // hardware manager; they sit beside those in BaseStationResponseMessages.cs.

    public class AddressEventArgs : EventArgs
    {
        public UInt64 Address { get; private set; }

        public AddressEventArgs( UInt64 address )
        {
            Address = address;
        }
    }

    public class CommunicationStateAddressEventArgs : CommunicationStateEventArgs
    {
        public UInt64 Address { get; private set; }

        /// <summary>
        /// The communication state goes up to the base class. Only the address is stored here.
        /// </summary>
        public CommunicationStateAddressEventArgs( CommunicationState state, UInt64 address )
            : base( state )
        {
            Address = address;
        }
    }

    public class CommunicationStateExceptionExtAddressEventArgs : CommunicationStateExceptionExtEventArgs
    {
        public UInt64 Address { get; private set; }

        /// <summary>
        /// State, message, code and exception are passed up unchanged, so this type adds nothing
        /// but the address to the base error result.
        /// </summary>
        public CommunicationStateExceptionExtAddressEventArgs( CommunicationState state, UInt64 address, String errorMessage, Int32 errorCode, Exception exception )
            : base( state, errorMessage, errorCode, exception )
        {
            Address = address;
        }
    }

    /// <summary>
    /// Result of starting the base-station client: the station's address and serial number.
    /// </summary>
    public class CommunicationStateAddressSNExtEventArgs : CommunicationStateExceptionExtAddressEventArgs
    {
        public UInt64 Serial_number { get; private set; }

        /// <summary>
        /// Passes everything except the serial number up the chain, so Address and the error
        /// details come from CommunicationStateExceptionExtAddressEventArgs.
        /// </summary>
        public CommunicationStateAddressSNExtEventArgs( CommunicationState state, UInt64 address, UInt64 serialNumber, String errorMessage, Int32 errorCode, Exception exception )
            : base( state, address, errorMessage, errorCode, exception )
        {
            Serial_number = serialNumber;
        }
    }

    public class BaseStationAddressesEventArgs : EventArgs
    {
        public BasestationAddress[] Addresses { get; private set; }

        /// <summary>
        /// Stores the array reference as given. A null or empty array is passed through without
        /// checks.
        /// </summary>
        public BaseStationAddressesEventArgs( BasestationAddress[] addresses )
        {
            Addresses = addresses;
        }
    }

    public class BaseStationSettingsEventArgs : EventArgs
    {
        public BsSettings Settings { get; private set; }

        public BaseStationSettingsEventArgs( BsSettings settings )
        {
            Settings = settings;
        }
    }

    public class BaseStationStatusEventArgs : EventArgs
    {
        public BasestationStatus Status { get; private set; }

        public BaseStationStatusEventArgs( BasestationStatus status )
        {
            Status = status;
        }
    }

    public class BaseStationTeamlistEventArgs : EventArgs
    {
        public int Parameter { get; private set; }
        /// <summary>
        /// Same jagged shape as ITransmitterCollection.GenerateTeamlistForBaseStation returns, with
        /// one address list per inner array.
        /// </summary>
        public UInt64[][] Teamlist { get; private set; }

        public BaseStationTeamlistEventArgs( int parameter, UInt64[][] teamlist )
        {
            Parameter = parameter;
            Teamlist = teamlist;
        }
    }

    /// <summary>
    /// A base station's OK answer to a request; ErrorCode stays 0.
    /// </summary>
    public class BaseStationResponseEventArgs : EventArgs
    {
        public string Request { get; private set; }
        public int ErrorCode { get; private set; }

        public BaseStationResponseEventArgs( string request )
        {
            Request = request;
        }
    }

    /// <summary>
    /// Status of the connected device (base station or dongle).
    /// </summary>
    public class DeviceStatusEventArgs : EventArgs
    {
        public IDevice Device { get; private set; }
        public BasestationStatus Status { get; private set; }

        /// <summary>
        /// Only the Status is copied out of the base-station event, not the event itself. A null e
        /// throws NullReferenceException here.
        /// </summary>
        public DeviceStatusEventArgs( IDevice device, BaseStationStatusEventArgs e )
        {
            Device = device;
            Status = e.Status;
        }
    }

    public class TransmitterAddressEventArgs : EventArgs
    {
        public UInt64 Address { get; private set; }

        public TransmitterAddressEventArgs( UInt64 address )
        {
            Address = address;
        }
    }

    /// <summary>
    /// Adds no members, so only the address is carried.
    /// </summary>
    public class TransmitterEventArgs : TransmitterAddressEventArgs
    {
        public TransmitterEventArgs( UInt64 address )
            : base( address )
        {
        }
    }

    public class TransmitterStatusEventArgs : TransmitterAddressEventArgs
    {
        public TXStatus Status { get; private set; }

        public TransmitterStatusEventArgs( UInt64 address, TXStatus status )
            : base( address )
        {
            Status = status;
        }
    }

    public class TransmitterSettingsEventArgs : TransmitterAddressEventArgs
    {
        public MCUSettings Settings { get; private set; }

        public TransmitterSettingsEventArgs( UInt64 address, MCUSettings settings )
            : base( address )
        {
            Settings = settings;
        }
    }

    public class TransmitterTeamlistEventArgs : TransmitterAddressEventArgs
    {
        /// <summary>
        /// Kept as the same reference the caller built, so the inner address arrays are shared with
        /// it.
        /// </summary>
        public UInt64[][] Teamlist { get; private set; }

        public TransmitterTeamlistEventArgs( UInt64 address, UInt64[][] teamlist )
            : base( address )
        {
            Teamlist = teamlist;
        }
    }

    public class TransmitterResponseEventArgs : TransmitterAddressEventArgs
    {
        public string Request { get; private set; }

        public TransmitterResponseEventArgs( UInt64 address, string request )
            : base( address )
        {
            Request = request;
        }
    }

    public class TransmitterOnlineHeaderEventArgs : TransmitterAddressEventArgs
    {
        public OnlineHeader OnlineHeader { get; private set; }

        public TransmitterOnlineHeaderEventArgs( UInt64 address, OnlineHeader onlineHeader )
            : base( address )
        {
            OnlineHeader = onlineHeader;
        }
    }

    /// <summary>
    /// A packet of online data: Data[0] the beat time stamps since the stream start, Data[1] the
    /// RR intervals, both in 1/1024 s; Count samples in each row.
    /// </summary>
    public class TransmitterOnlineDataEventArgs : TransmitterAddressEventArgs
    {
        public int Status { get; private set; }
        public int Count { get; private set; }
        /// <summary>
        /// OnlineExercise reads Data[0][Count - 1] and Data[1][Count - 1], so both rows must hold
        /// at least Count entries. For example, Count = 3 needs at least three entries in each row.
        /// </summary>
        public int[][] Data { get; private set; }
        /// <summary>
        /// OnlineExercise subtracts the transmitter time of the frame's last sample from this value
        /// to estimate the PC–transmitter clock offset, so it should be taken as close to arrival
        /// as possible.
        /// </summary>
        public DateTime ReceiveTime { get; private set; }

        public TransmitterOnlineDataEventArgs( UInt64 address, int status, int count, int[][] data, DateTime receiveTime )
            : base( address )
        {
            Status = status;
            Count = count;
            Data = data;
            ReceiveTime = receiveTime;
        }

        /// <summary>
        /// Stamps the receive time with the local DateTime.Now at construction, not when the packet
        /// arrived. A frame built late therefore shifts the clock-offset estimate by that delay.
        /// </summary>
        public TransmitterOnlineDataEventArgs( UInt64 address, int status, int count, int[][] data )
            : this( address, status, count, data, DateTime.Now )
        {
        }
    }

    public class TransmitterFilePackageEventArgs : TransmitterAddressEventArgs
    {
        public int FileNumber { get; private set; }
        public int PackageNumber { get; private set; }
        /// <summary>
        /// Sent together with PackageNumber so a receiver can tell when the last package of
        /// FileNumber has arrived. The code does not say whether package numbers count from 0 or
        /// from 1.
        /// </summary>
        public int NumberOfAllPackages { get; private set; }
        public FileHeader Header { get; private set; }
        public int[] Data { get; private set; }

        public TransmitterFilePackageEventArgs( UInt64 address, int fileNumber, int packageNumber, int numberOfAllPackages, FileHeader header, int[] data )
            : base( address )
        {
            FileNumber = fileNumber;
            PackageNumber = packageNumber;
            NumberOfAllPackages = numberOfAllPackages;
            Header = header;
            Data = data;
        }
    }

    public class TransmitterFilesCountEventArgs : TransmitterAddressEventArgs
    {
        public int Count { get; private set; }

        public TransmitterFilesCountEventArgs( UInt64 address, int count )
            : base( address )
        {
            Count = count;
        }
    }

    public class TransmitterFileReadingProgressEventArgs : TransmitterAddressEventArgs
    {
        /// <summary>
        /// Reports a running byte count for one transmitter; nothing here limits or checks it.
        /// </summary>
        public int BytesRead { get; private set; }

        public TransmitterFileReadingProgressEventArgs( UInt64 address, int bytesRead )
            : base( address )
        {
            BytesRead = bytesRead;
        }
    }

    public class TransmittersAddressesEventArgs : EventArgs
    {
        public ulong[] Addresses { get; private set; }

        public TransmittersAddressesEventArgs( ulong[] addresses )
        {
            Addresses = addresses;
        }
    }

    public class TransmittersSearchResultEventArgs : TransmittersAddressesEventArgs
    {
        /// <summary>
        /// Kind of device that ran the search, independent of the address list.
        /// </summary>
        public DeviceType Device { get; private set; }
        public bool Completed { get; private set; }

        /// <summary>
        /// Defaults Completed to false. Only the three-argument constructor can mark a result as
        /// the final one.
        /// </summary>
        public TransmittersSearchResultEventArgs( ulong[] addresses, DeviceType device )
            : this( addresses, device, false )
        {
        }

        public TransmittersSearchResultEventArgs( ulong[] addresses, DeviceType device, bool completed )
            : base( addresses )
        {
            Device = device;
            Completed = completed;
        }
    }

    /// <summary>
    /// A transmitter answered a request with an error.
    /// </summary>
    public class Team2TransmitterException : Team2EngineException
    {
        public string Request { get; private set; }
        public ITransmitterReadOnly Transmitter { get; private set; }

        /// <summary>
        /// The message is formatted from the request and error code before the base constructor
        /// runs. For example, request "X" with code 5 gives "Transmitter request X failed with
        /// error 5".
        /// </summary>
        public Team2TransmitterException( string request, ITransmitterReadOnly transmitter, int errorCode )
            : base( string.Format( "Transmitter request {0} failed with error {1}", request, errorCode ) )
        {
            Request = request;
            Transmitter = transmitter;
            // ErrorCode is a member of the base exception and is set after construction, so it
            // matches the code shown in the message.
            ErrorCode = errorCode;
        }
    }
}
