using System;
using Renridor.Team2.Communication.Interface;

namespace Renridor.CardioGX.Engine.Hardware
{
    /// <summary>
    /// Read only interface of a Hardware manager's base station collection
    /// </summary>
    public interface IHardwareManagerReadOnlyBaseStations
    {
        /// <summary>
        /// Gets the base stations.
        /// </summary>
        /// <value>The base stations.</value>
        IBaseStationCollection BaseStations { get; }

        /// <summary>
        /// Gets or sets the on base station reset.
        /// </summary>
        /// <value>The on base station reset.</value>
        Event<System.EventArgs> OnBaseStationReset{ get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [enable base station status event].
        /// </summary>
        /// <value><c>true</c> if [enable base station status event]; otherwise, <c>false</c>.</value>
        bool EnableBaseStationUpdates{ get; set; }
        /// <summary>
        /// Applies name, ESS id, wireless password and the master role to the given station in one
        /// call.
        /// </summary>
        void BaseStationSetSettings(IBaseStation baseStation, string name, string essId, string wLanPassword, bool isMaster);

        /// <summary>
        /// Call this method to request base station's teamlist
        /// </summary>
        void BaseStationRequestTeamlist();

        /// <summary>
        /// Call this method to return base station's teamlist back to the base station
        /// </summary>
        void BaseStationReturnTeamlist();

        /// <summary>
        /// Adds TXs to base station's teamlist
        /// </summary>
        /// <param name="team_list">TX teamlist</param>
        void BaseStationSetTeamList(Teamlist team_list);

        /// <summary>
        /// Occurs when base station`s settings status has changed.
        /// </summary>
        event EventHandler<DeviceStatusEventArgs> OnBaseStationStatusChanged;

        /// <summary>
        /// Called when [base station status duplicates].
        /// </summary>
        event EventHandler<EventArgs> OnBaseStationStatusDuplicates;

        /// <summary>
        /// Starts base station teach
        /// </summary>
        void TeachBaseStation();

        /// <summary>
        /// Gets a value indicating whether this instance is base station can be teached.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance can be teached; otherwise, <c>false</c>.
        /// </value>
        bool IsBaseStationCanBeTeached { get; }
    }
}
