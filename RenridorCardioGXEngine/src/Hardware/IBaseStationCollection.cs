using System;
using System.Collections.Generic;
using System.Collections;


namespace Renridor.CardioGX.Engine.Hardware
{
    /// <summary>
    /// Interface for base station collection
    /// </summary>
    public interface IBaseStationCollection : DAL.IEntity, IEnumerable<IBaseStation>, ISynchronizable
    {
        /// <summary>
        /// Gets or sets the connected.
        /// </summary>
        /// <value>The connected.</value>
        IBaseStation Connected { get; set; }

        /// <summary>
        /// Determines index of each basestation
        /// </summary>
        /// <param name="index"></param>
        /// <returns>Index</returns>
        IBaseStation this[Int32 index] { get; }

        /// <summary>
        /// Gets element by serial number.
        /// </summary>
        IBaseStation this[String serialNumber] { get; }

        /// <summary>
        /// Gets a number of elements in the list.
        /// </summary>
        Int32 Count { get; }

        /// <summary>
        /// Adds new basestation based on existing templae basestation
        /// </summary>
        IBaseStation Add(IBaseStation basestation);

        /// <summary>
        /// Adds new basestation based on new deviceAddresses
        /// </summary>
        IBaseStation AddBaseStation(UInt64[] deviceAddresses);

        /// <summary>
        /// Creates basestation on new deviceAddresses
        /// </summary>
        IBaseStation MakeBaseStation(UInt64[] deviceAddresses);

        /// <summary>
        /// Gets the master base station.
        /// </summary>
        /// <value>The master base station.</value>
        IBaseStation MasterBaseStation { get; }

        /// <summary>
        /// Finds the by role.
        /// </summary>
        /// <param name="role">The role.</param>
        /// <returns>IBaseStation</returns>
        IBaseStation FindByRole(String role);

        /// <summary>
        /// Remove. Base station reference must be 
        /// obtained from the collection
        /// </summary>
        /// <param name="basestation">Base station to remove</param>
        /// <returns>True if item is contained</returns>
        Boolean Remove(IBaseStation basestation);

        /// <summary>
        /// Contains.
        /// </summary>
        /// <param name="basestation">Base station to search for</param>
        /// <returns>True or false.</returns>
        Boolean Contains(IBaseStation basestation);

        /// <summary>
        /// Remove
        /// </summary>
        /// <param name="index">Element</param>
        /// <returns>True if item is contained</returns>
        Boolean RemoveAt(Int32 index);

        /// <summary>
        /// Clear
        /// </summary>
        void Clear();
    }
}
