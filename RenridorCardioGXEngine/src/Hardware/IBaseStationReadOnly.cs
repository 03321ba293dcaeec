using System;
using Renridor.Team2.Communication.Interface;

namespace Renridor.CardioGX.Engine.Hardware
{
    /// <summary>
    /// Read Only Base Station interface
    /// </summary>
    public interface IBaseStationReadOnly : DAL.IStoredEntity
    {
        /// <summary>
        /// Gets the addresses.
        /// </summary>
        /// <value>The addresses.</value>
        UInt64[] Addresses { get; }

        /// <summary>
        /// Gets the serial number.
        /// </summary>
        /// <value>The serial number.</value>
        String SerialNumber { get; }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>The name.</value>
        String Name { get; }

        /// <summary>
        /// Gets the ess id.
        /// </summary>
        /// <value>The ess id.</value>
        String EssId { get; }

        /// <summary>
        /// Gets the nick name.
        /// </summary>
        /// <value>The nick name.</value>
        String NickName { get; }

        /// <summary>
        /// Gets the password.
        /// </summary>
        /// <value>The password.</value>
        String Password { get; }

        /// <summary>
        /// Gets the channel.
        /// </summary>
        /// <value>The channel.</value>
        Int32 Channel { get; }

        /// <summary>
        /// Gets the status flags.
        /// </summary>
        /// <value>The status flags.</value>
        Byte[] StatusFlags { get; }

        /// <summary>
        /// Gets the team list.
        /// </summary>
        /// <value>The team list.</value>
        UInt64[][] TeamList { get; }

        /// <summary>
        /// Returns the team list number as requested from a base station
        /// </summary>
        Int32 TeamListOpened { get; }

        /// <summary>
        /// Gets a value indicating whether this instance have slaves.
        /// </summary>
        /// <value><c>true</c> if this instance have slaves; otherwise, <c>false</c>.</value>
        Boolean HaveSlaves { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is master.
        /// </summary>
        /// <value><c>true</c> if this instance is master; otherwise, <c>false</c>.</value>
        Boolean IsMaster { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is connected.
        /// </summary>
        /// <value><c>true</c> if this instance is connected; otherwise, <c>false</c>.</value>
        BaseStationConnectedStatus ConnectedStatus { get; }

        /// <summary>
        /// Gets the status.
        /// </summary>
        /// <value>The status.</value>
        BasestationStatus Status { get; }

        /// <summary>
        /// Gets the encryption.
        /// </summary>
        /// <value>The encryption.</value>
        Wifi_encryption Encryption { get; }

        /// <summary>
        /// Determines whether [is transmitter in list] [the specified address].
        /// </summary>
        /// <param name="Address">The address.</param>
        /// <returns>
        /// 	<c>true</c> if [is transmitter in list] [the specified address]; otherwise, <c>false</c>.
        /// </returns>
        Boolean IsTransmitterInList(UInt64 Address);

        /// <summary>
        /// Gets the TX list state
        /// </summary>
        /// <value>The is TX team lists synchronized.</value>
        Boolean TXTeamListsSynchronized { get; }
    }
}
