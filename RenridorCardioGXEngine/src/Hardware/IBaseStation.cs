using System;
using Renridor.Team2.Communication.Interface;

namespace Renridor.CardioGX.Engine.Hardware
{
    /// <summary>
    /// Flags for actions that we should do after base station settings are received
    /// </summary>
    [Flags]
    public enum BaseStationSettingsReceivedAction
    {
        /// <summary>
        /// Each bit asks for one setting after the base station settings arrive. The flags combine,
        /// for example GetName | GetEssId = 0x14, and GetAllSettings = 0xFF sets all eight bits.
        /// </summary>
        None = 0x0,
        GetAreacode = 0x01,
        GetChannel = 0x02,
        GetEssId = 0x04,
        GetMode = 0x08,
        GetName = 0x10,
        GetNickName = 0x20,
        GetWLanState = 0x40,
        GetWLanPassword = 0x80,
        GetAllSettings = 0xFF
    }


    /// <summary>
    /// Base station connection status
    /// </summary>
    public enum BaseStationConnectedStatus
    {
        /// <summary>
        /// A station moves from Disconnected through Connecting to Connected; code that tests for
        /// Connected must treat Connecting as not yet usable.
        /// </summary>
        Disconnected,
        Connecting,
        Connected
    }

    /// <summary>
    /// Interface for base station
    /// </summary>
    public interface IBaseStation : DAL.IStoredEntity, IDevice
    {
        /// <summary>
        /// Gets or sets the addresses.
        /// </summary>
        /// <value>The addresses.</value>
        UInt64[] Addresses { get; set; }

        /// <summary>
        /// Gets or sets the serial number.
        /// </summary>
        /// <value>The serial number.</value>
        String SerialNumber { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        String Name { get; set; }

        /// <summary>
        /// Gets or sets the ess id.
        /// </summary>
        /// <value>The ess id.</value>
        String EssId { get; set; }

        /// <summary>
        /// Gets or sets the nick name.
        /// </summary>
        /// <value>The nick name.</value>
        String NickName { get; set; }

        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        /// <value>The password.</value>
        String Password { get; set; }

        /// <summary>
        /// Gets or sets the channel.
        /// </summary>
        /// <value>The channel.</value>
        Int32 Channel { get; set; }

        /// <summary>
        /// Gets or sets the status flags.
        /// </summary>
        /// <value>The status flags.</value>
        Byte[] StatusFlags { get; set; }

        /// <summary>
        /// Gets or sets the team list.
        /// </summary>
        /// <value>The team list.</value>
        UInt64[][] TeamList { get; set; }

        /// <summary>
        /// The number of the team list last requested from the base station, matching
        /// TeamListOpened in IBaseStationReadOnly.
        /// </summary>
        Int32 TeamListOpened { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is master.
        /// </summary>
        /// <value><c>true</c> if this instance is master; otherwise, <c>false</c>.</value>
        Boolean IsMaster { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance have slaves.
        /// </summary>
        /// <value><c>true</c> if this instance have slaves; otherwise, <c>false</c>.</value>
        Boolean HaveSlaves { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is connected.
        /// </summary>
        /// <value><c>true</c> if this instance is connected; otherwise, <c>false</c>.</value>
        BaseStationConnectedStatus ConnectedStatus { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is registered.
        /// </summary>
        /// <value><c>true</c> if this instance is registered; otherwise, <c>false</c>.</value>
        Boolean IsRegistered { get; }

        /// <summary>
        /// Determines whether [is transmitter in list] [the specified address].
        /// </summary>
        /// <param name="Address">The address.</param>
        /// <returns>
        /// 	<c>true</c> if [is transmitter in list] [the specified address]; otherwise, <c>false</c>.
        /// </returns>
        Boolean IsTransmitterInList(UInt64 Address);

        /// <summary>
        /// Checks of slave is connected
        /// </summary>
        /// <param name="slaveSerial">Slave serial</param>
        /// <returns>Is slave connected</returns>
        Boolean SlaveConnected(String slaveSerial);


        /// <summary>
        /// Parsed base station settings, held alongside their XML form in SettingsXml.
        /// </summary>
        BsSettings Settings { get; set; }

        /// <summary>
        /// Gets or sets the settings XML.
        /// </summary>
        /// <value>The settings XML.</value>
        String SettingsXml { get; set; }

        /// <summary>
        /// Whether the station has been given its settings.
        /// </summary>
        Boolean IsConfigured { get; set; }

        /// <summary>
        /// Role string looked up through IBaseStationCollection.FindByRole.
        /// </summary>
        String Role { get; set; }

        /// <summary>
        /// Wireless encryption mode used together with EssId and Password.
        /// </summary>
        Wifi_encryption Encryption { get; set; }

        /// <summary>
        /// The settings that are still to be fetched; bits are read as
        /// BaseStationSettingsReceivedAction flags.
        /// </summary>
        BaseStationSettingsReceivedAction SettingsBaseReceivedAction { get; set; }

        /// <summary>
        /// Whether the transmitter team lists agree with this station's list.
        /// </summary>
        Boolean TXTeamListsSynchronized { get; set; }
    }
}
