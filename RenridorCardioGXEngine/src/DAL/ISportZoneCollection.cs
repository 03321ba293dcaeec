using System.Drawing;

namespace Renridor.CardioGX.Engine.DAL
{
    /// <summary>
    /// This interface represents sport intensity zone collection
    /// </summary>
    public interface ISportZoneCollection : IStoredEntityCollection<ISportZone>
    {
        /// <summary>
        /// Gets or sets the type of the zones.
        /// </summary>
        /// <value>The type of the zones.</value>
        SportZonesType SportZonesType { get; set; }

        /// <summary>
        /// Creates new IIntensityZone and adds it to the session intensity zone collection
        /// </summary>
        /// <returns>ISportZone</returns>
        ISportZone AddSportZone();

        /// <summary>
        /// Creates new IIntensityZone and adds it to the session intensity zone collection. 
        /// </summary>
        /// <param name="name">Name to set</param>
        /// <param name="colour">Colour to set</param>
        /// <param name="lowerLimitType">Lower limit type to set</param>
        /// <param name="lowerLimitValue">Lower limit value to set</param>
        /// <returns>ISportZone</returns>
        ISportZone AddSportZone(string name, Color colour, SportZoneValueType lowerLimitType, int lowerLimitValue);

        /// <summary>
        /// Creates new IIntensityZone and adds it to the session intensity zone collection. 
        /// </summary>
        /// <param name="name">Name to set</param>
        /// <param name="colour">Colour to set</param>
        /// <param name="upperLimitType">Upper limit type to set</param>
        /// <param name="upperLimitValue">Upper limit value to set</param>
        /// <param name="lowerLimitType">Lower limit type to set</param>
        /// <param name="lowerLimitValue">Lower limit value to set</param>
        /// <returns>ISportZone</returns>
        ISportZone AddSportZone(string name, Color colour, SportZoneValueType upperLimitType, int upperLimitValue, SportZoneValueType lowerLimitType, int lowerLimitValue);

        /// <summary>
        /// Inserts a specified sport zone at a position.
        /// </summary>
        /// <param name="position">The position.</param>
        /// <param name="sportZone">The sport zone.</param>
        /// <returns>ISportZone</returns>
        ISportZone Insert(int position, ISportZone sportZone);

        /// <summary>
        /// Creates a new IIntensityZone for the collection
        /// </summary>
        /// <returns>ISportZone</returns>
        ISportZone CreateSportZone();

        /// <summary>
        /// Creates a new IntensityZone for the collection with a provided data
        /// </summary>
        /// <param name="name">Name</param>
        /// <param name="colour">Colour</param>
        /// <param name="lowerLimitType">Lower limit type</param>
        /// <param name="lowerLimitValue">Lower limit value</param>
        /// <returns>ISportZone</returns>
        ISportZone CreateSportZone(string name, Color colour, SportZoneValueType lowerLimitType, int lowerLimitValue);

        /// <summary>
        /// Creates a new IntensityZone for the collection with a provided data
        /// </summary>
        /// <param name="name">Name</param>
        /// <param name="colour">Colour</param>
        /// <param name="upperLimitType">Upper limit type</param>
        /// <param name="upperLimitValue">Upper limit value</param>
        /// <param name="lowerLimitType">Lower limit type</param>
        /// <param name="lowerLimitValue">Lower limit value</param>
        /// <returns>ISportZone</returns>
        ISportZone CreateSportZone(string name, Color colour, SportZoneValueType upperLimitType, int upperLimitValue, SportZoneValueType lowerLimitType, int lowerLimitValue);

        /// <summary>
        /// Recalculates the percents.
        /// </summary>
        void RecalculatePercents();

        /// <summary>
        /// Gets the in use zones count.
        /// </summary>
        /// <value>The in use zones count.</value>
        int InUseZonesCount { get; }
    }
}
