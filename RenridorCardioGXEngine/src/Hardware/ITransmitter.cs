using System;
using Renridor.Team2.Communication.Interface;

namespace Renridor.CardioGX.Engine.Hardware
{
    /// <summary>
    /// Interface for transmitter
    /// </summary>
    public interface ITransmitter : DAL.IStoredEntity, ISynchronizable
    {
        /// <summary>
        /// Gets or sets the address.
        /// </summary>
        /// <value>The address.</value>
        UInt64 Address { get; set; }

        /// <summary>
        /// Gets or sets the friendly name.
        /// </summary>
        /// <value>The name of the friendly.</value>
        int FriendlyName { get; set; }

        /// <summary>
        /// Gets the circular memory.
        /// </summary>
        /// <value>The circular memory.</value>
        int CircularMemory { get; }

        /// <summary>
        /// Gets the sampling rate.
        /// </summary>
        /// <value>The sampling rate.</value>
        int SamplingRate { get; }

        /// <summary>
        /// Gets a value indicating whether this <see cref="ITransmitter"/> is online.
        /// </summary>
        /// <value><c>true</c> if online; otherwise, <c>false</c>.</value>
        Boolean Online { get; }

        /// <summary>
        /// Gets the strap's user Id.
        /// </summary>
        /// <value>The user Id.</value>
        Byte[] UserId { get; }

        /// <summary>
        /// Gets or sets the date time.
        /// </summary>
        /// <value>The date time.</value>
        DateTime DateTime { get; set; }

         /// <summary>
        /// Gets or sets the teamlist.
        /// </summary>
        /// <value>The teamlist.</value>
        UInt64[][] TeamList { get; set; }

        /// <summary>
        /// Whether the transmitter has been reset.
        /// </summary>
        bool IsReset { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is online.
        /// </summary>
        /// <value><c>true</c> if this instance is online; otherwise, <c>false</c>.</value>
        bool IsOnline { get; set; }

        /// <summary>
        /// Whether the transmitter takes part in the running online session, which is separate from
        /// IsOnline.
        /// </summary>
        bool IsInOnlineSession { get; set; }

        /// <summary>
        /// Whether the transmitter sits in the charger; the connections snapshot keeps charger
        /// transmitters in their own lists.
        /// </summary>
        bool IsInCharger { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance is registered.
        /// </summary>
        /// <value><c>true</c> if this instance is registered; otherwise, <c>false</c>.</value>
        bool IsRegistered { get; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is in activation process.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is in activation process; otherwise, <c>false</c>.
        /// </value>
        bool IsInActivationProcess { get; set; }

        /// <summary>
        /// Gets or sets the indication_type.
        /// </summary>
        /// <value>The indication_type.</value>
        Int32 Indication_type { get; set; }

        /// <summary>
        /// Gets or sets the apply settings count.
        /// </summary>
        /// <value>The apply settings count.</value>
        Int32 ApplySettingsCount { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is applying TX settings.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is applying TX settings; otherwise, <c>false</c>.
        /// </value>
        Boolean ApplyingTxSettings { get; set; }
       
        /// <summary>
        /// Last status reported by the transmitter.
        /// </summary>
        TXStatus Status { get; set; }

        /// <summary>
        /// MCU settings read from or written to the transmitter.
        /// </summary>
        MCUSettings Settings { get; set; }

        /// <summary>
        /// Online header last received for this transmitter.
        /// </summary>
        OnlineHeader OnlineHeader { get; set; }

        /// <summary>
        /// Memory status last reported by the transmitter.
        /// </summary>
        MemoryStatus MemoryStatus { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is battery level critical.
        /// </summary>
        /// <value><c>true</c> if this instance is battery critical; otherwise, <c>false</c>.</value>
        bool IsBatteryCritical { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is battery level low.
        /// </summary>
        /// <value><c>true</c> if this instance is battery low; otherwise, <c>false</c>.</value>
        bool IsBatteryLow { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance has no pulse.
        /// </summary>
        /// <value><c>true</c> if this instance is pulse; otherwise, <c>false</c>.</value>
        bool IsNoPulse { get; set; }

        /// <summary>
        /// Gets or sets the battery left percent.
        /// </summary>
        /// <value>The battery left percent.</value>
        int BatteryLeftPercent { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [team list synchronized].
        /// </summary>
        /// <value><c>true</c> if [team list synchronized]; otherwise, <c>false</c>.</value>
        bool TeamListSynchronized { get; set; }

        /// <summary>
        /// Gets the team list updated count.
        /// </summary>
        /// <value>The team list updated count.</value>
        int TeamListUpdatedCount { get; set; }
    }
}
